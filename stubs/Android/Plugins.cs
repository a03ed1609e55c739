// Stand-in for the plug-ins the app calls: WindowsAzure.Messaging (notification hub registrations kept
// in memory), Plugin.Media (camera and gallery hand back the picture file the phone stand-in was given),
// Plugin.Permissions (granted when asked), Plugin.CurrentActivity and the called Xamarin.Essentials members.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Android.Stubs;

namespace WindowsAzure.Messaging
{
    public class Registration : Java.Lang.Object
    {
        public string PNSHandle { get; set; }
        public string RegistrationId { get; set; }
        public string[] Tags { get; set; }
    }

    public class NotificationHub : Java.Lang.Object
    {
        private readonly string hubName;
        private readonly string connectionString;

        public NotificationHub(string notificationHubPath, string connectionString, Android.Content.Context context)
        {
            hubName = notificationHubPath;
            this.connectionString = connectionString;
        }

        /// <summary>Registrations per hub name.</summary>
        public static Dictionary<string, List<Registration>> Registrations { get; } = new Dictionary<string, List<Registration>>();

        public Registration Register(string pnsHandle, params string[] tags)
        {
            // A hub is reached through its connection string; without an endpoint there is none.
            if (string.IsNullOrEmpty(connectionString) || !connectionString.Contains("Endpoint="))
            {
                throw new ArgumentException("Invalid connection string: " + connectionString);
            }
            // The registration is made and kept in the static list without contacting any hub,
            // unlike the Azure SDK, which registers with the service over the network.
            var registration = new Registration { PNSHandle = pnsHandle, RegistrationId = Guid.NewGuid().ToString("N"), Tags = tags };
            lock (Registrations)
            {
                if (!Registrations.TryGetValue(hubName, out var list))
                {
                    Registrations[hubName] = list = new List<Registration>();
                }
                list.Add(registration);
            }
            return registration;
        }

        public void UnregisterAll(string pnsHandle)
        {
            lock (Registrations)
            {
                if (Registrations.TryGetValue(hubName, out var list))
                {
                    // Only the in-memory list changes, whereas the Azure SDK removes the
                    // registrations from the hub itself.
                    list.RemoveAll(r => r.PNSHandle == pnsHandle);
                }
            }
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public enum CameraDevice
    {
        Rear,
        Front,
    }

    public enum MediaPickerModalPresentationStyle
    {
        FullScreen,
        OverFullScreen,
    }

    public enum PhotoSize
    {
        Small,
        Medium,
        Large,
        Full,
        Custom,
        MaxWidthHeight,
    }

    public enum VideoQuality
    {
        Low,
        Medium,
        High,
    }

    public class PickMediaOptions
    {
        public MediaPickerModalPresentationStyle ModalPresentationStyle { get; set; }
    }

    public class StoreMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
    }

    public class StoreCameraMediaOptions : StoreMediaOptions
    {
        public int CompressionQuality { get; set; } = 100;
        public int CustomPhotoSize { get; set; } = 100;
        public CameraDevice DefaultCamera { get; set; }
        public MediaPickerModalPresentationStyle ModalPresentationStyle { get; set; }
        public PhotoSize PhotoSize { get; set; }
        public bool SaveToAlbum { get; set; }
    }

    public class StoreVideoOptions : StoreCameraMediaOptions
    {
        public long DesiredSize { get; set; }
        public VideoQuality Quality { get; set; }
    }

    public class MediaFile : IDisposable
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Stream GetStream() => File.OpenRead(Path);

        public void Dispose()
        {
        }
    }

    public interface IMedia
    {
        bool IsCameraAvailable { get; }
        Task<bool> Initialize();
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null, CancellationToken token = default);
        Task<MediaFile> PickVideoAsync(CancellationToken token = default);
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options, CancellationToken token = default);
        Task<MediaFile> TakeVideoAsync(StoreVideoOptions options, CancellationToken token = default);
    }
}

namespace Plugin.Media
{
    using Plugin.Media.Abstractions;

    public static class CrossMedia
    {
        private class Media : IMedia
        {
            /// <summary>
            /// Always true here, whereas the plug-in reports whether the device has a camera.
            /// </summary>
            public bool IsCameraAvailable => true;

            public Task<bool> Initialize() => Task.FromResult(true);

            // The picker hands back a copy of the chosen file; no file given means the user cancelled.
            public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null, CancellationToken token = default) => Task.FromResult(Copy("temp", null));

            public Task<MediaFile> PickVideoAsync(CancellationToken token = default) => Task.FromResult(Copy("temp", null));

            /// <summary>
            /// Only Directory and Name are used and the camera never opens, whereas the plug-in
            /// opens the camera and applies size, quality and camera choice. The token is never
            /// checked.
            /// </summary>
            public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options, CancellationToken token = default) => Task.FromResult(Copy(options?.Directory, options?.Name));

            public Task<MediaFile> TakeVideoAsync(StoreVideoOptions options, CancellationToken token = default) => Task.FromResult(Copy(options?.Directory, options?.Name));

            private static MediaFile Copy(string directory, string name)
            {
                string source = Phone.PictureFile;
                if (string.IsNullOrEmpty(source) || !File.Exists(source))
                {
                    return null;
                }
                string folder = Path.Combine(Phone.DataFolder, "Pictures", directory ?? string.Empty);
                Directory.CreateDirectory(folder);
                string target = Path.Combine(folder, string.IsNullOrEmpty(name) ? Path.GetFileName(source) : name);
                File.Copy(source, target, true);
                return new MediaFile(target);
            }
        }

        public static IMedia Current { get; } = new Media();
    }
}

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Unknown,
        Calendar,
        Camera,
        Contacts,
        Location,
        LocationAlways,
        LocationWhenInUse,
        MediaLibrary,
        Microphone,
        Phone,
        Photos,
        Reminders,
        Sensors,
        Sms,
        Storage,
        Speech,
    }

    public enum PermissionStatus
    {
        Denied,
        Disabled,
        Granted,
        Restricted,
        Unknown,
    }
}

namespace Plugin.Permissions
{
    using Plugin.Permissions.Abstractions;

    public abstract class BasePermission
    {
        protected BasePermission(Permission permission)
        {
            Permission = permission;
        }

        public Permission Permission { get; }
    }

    public class CalendarPermission : BasePermission { public CalendarPermission() : base(Permission.Calendar) { } }
    public class CameraPermission : BasePermission { public CameraPermission() : base(Permission.Camera) { } }
    public class LocationPermission : BasePermission { public LocationPermission() : base(Permission.Location) { } }
    public class LocationAlwaysPermission : BasePermission { public LocationAlwaysPermission() : base(Permission.LocationAlways) { } }
    public class LocationWhenInUsePermission : BasePermission { public LocationWhenInUsePermission() : base(Permission.LocationWhenInUse) { } }
    public class MediaLibraryPermission : BasePermission { public MediaLibraryPermission() : base(Permission.MediaLibrary) { } }
    public class MicrophonePermission : BasePermission { public MicrophonePermission() : base(Permission.Microphone) { } }
    public class PhotosPermission : BasePermission { public PhotosPermission() : base(Permission.Photos) { } }
    public class StoragePermission : BasePermission { public StoragePermission() : base(Permission.Storage) { } }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new();
        Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new();
    }

    public class PermissionsImplementation : IPermissions
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        public Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new()
        {
            lock (Phone.GrantedPermissions)
            {
                return Task.FromResult(Phone.GrantedPermissions.Contains(new T().Permission.ToString()) ? PermissionStatus.Granted : PermissionStatus.Unknown);
            }
        }

        /// <summary>The phone stand-in grants every permission that is asked for.</summary>
        public Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new()
        {
            lock (Phone.GrantedPermissions)
            {
                Phone.GrantedPermissions.Add(new T().Permission.ToString());
            }
            return Task.FromResult(PermissionStatus.Granted);
        }

        /// <summary>
        /// Empty, whereas in the plug-in this call hands Android's answer back to a waiting
        /// request. Requests here are granted at once, so none is left waiting.
        /// </summary>
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
        }
    }

    public static class CrossPermissions
    {
        public static IPermissions Current => PermissionsImplementation.Current;
    }
}

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Android.App.Activity Activity { get; set; }
        Android.Content.Context AppContext { get; }
        void Init(Android.App.Activity activity, Android.OS.Bundle bundle);
    }

    public static class CrossCurrentActivity
    {
        private class CurrentActivity : ICurrentActivity
        {
            public Android.App.Activity Activity { get; set; }

            public Android.Content.Context AppContext => Android.App.Application.Context;

            public void Init(Android.App.Activity activity, Android.OS.Bundle bundle)
            {
                Activity = activity;
            }
        }

        public static ICurrentActivity Current { get; } = new CurrentActivity();
    }
}

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4,
    }

    public static class Connectivity
    {
        /// <summary>The phone stand-in is online.</summary>
        public static NetworkAccess NetworkAccess => NetworkAccess.Internet;
    }

    public static class Launcher
    {
        /// <summary>
        /// Completes at once without opening anything, whereas Xamarin.Essentials hands the URI to
        /// the system to open.
        /// </summary>
        public static Task OpenAsync(Uri uri) => Task.CompletedTask;
    }
}
