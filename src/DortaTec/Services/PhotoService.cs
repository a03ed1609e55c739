using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions.Abstractions;
namespace DortaTec.Services
{
    /// <summary>
    /// Foto service.
    /// </summary>
    public class PhotoService
    {
        private static bool runningGetPhoto = false;

        #region Picture
        /// <summary>
        /// Makes the photo.
        /// </summary>
        /// <returns>The photo.</returns>
        public static async Task<MediaFile> MakePhoto()
        {
            if (CrossMedia.Current.IsCameraAvailable)
            {
                if (await CheckPermission(Permission.Camera))
                {
                    CultureInfo tempCultureInfo = Thread.CurrentThread.CurrentCulture;
                    string fileName = string.Format(tempCultureInfo, "EC{0}.jpg", DateTime.Now.ToOADate().ToString(tempCultureInfo).Replace(".", "_").Replace(",", "_"));
                    StoreCameraMediaOptions photoOptions = new StoreCameraMediaOptions
                    {
                        Directory = "TorleLix",
                        Name = fileName,
                        CustomPhotoSize = 25,
                        PhotoSize = PhotoSize.Custom,
                        SaveToAlbum = true,
                        ModalPresentationStyle = MediaPickerModalPresentationStyle.OverFullScreen
                    };
                    await Task.Delay(100);
                    return await CrossMedia.Current.TakePhotoAsync(photoOptions).ConfigureAwait(false);
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the photo.
        /// </summary>
        /// <returns>The photo.</returns>
        public static async Task<string> GetPhoto()
        {
            string returnValue = string.Empty;
            if (runningGetPhoto)
                return returnValue;
            runningGetPhoto = true;
            try
            {
                if (await CheckPermission(Permission.Camera))
                {
                    if (await CheckPermission(Permission.Photos))
                    {
                        if (await CheckPermission(Permission.MediaLibrary))
                        {
                            PickMediaOptions photoOptions = new PickMediaOptions()
                            {
                                ModalPresentationStyle = MediaPickerModalPresentationStyle.OverFullScreen
                            };
                            Plugin.Media.Abstractions.MediaFile photo = null;
                            try
                            {
                                await Task.Delay(100);
                                await CrossMedia.Current.PickPhotoAsync(photoOptions).ContinueWith(t =>
                                {
                                    if (t.IsCompleted)
                                        photo = t.Result;
                                    t.Dispose();
                                }, TaskScheduler.FromCurrentSynchronizationContext());
                                if (photo == null)
                                    InfoBox.DefaultBox.ShowMessage("Photo is null !!!", "PHOTO");
                            }
                            catch (Exception exp)
                            {
                                InfoBox.DefaultBox.ShowMessage(exp);
                            }
                            finally
                            {
                                if (photo != null)
                                {
                                    returnValue = photo.Path;
                                }
                            }
                        }
                        else
                            InfoBox.DefaultBox.ShowMessage("Missing Permission.MediaLibrary", "PERMISSION");
                    }
                    else
                        InfoBox.DefaultBox.ShowMessage("Missing Permission.Photos", "PERMISSION");
                }
                else
                    InfoBox.DefaultBox.ShowMessage("Missing Permission.Camera", "PERMISSION");
            }
            finally
            {
                runningGetPhoto = false;
            }
            return returnValue;
        }
        #endregion

        #region Videos

        public static async Task<MediaFile> MakeVideo()
        {
            if (CrossMedia.Current.IsCameraAvailable)
            {
                if (await CheckPermission(Permission.Camera))
                {
                    CultureInfo tempCultureInfo = Thread.CurrentThread.CurrentCulture;
                    string fileName = string.Format(tempCultureInfo, "EC{0}.mp4", DateTime.Now.ToOADate().ToString(tempCultureInfo).Replace(".", "_").Replace(",", "_"));
                    StoreVideoOptions videoOptions = new StoreVideoOptions
                    {
                        Directory = "TorleLix", 
                        Name = fileName, 
                        CustomPhotoSize = 25, 
                        SaveToAlbum = true, 
                        ModalPresentationStyle = MediaPickerModalPresentationStyle.OverFullScreen,
                        DesiredSize = 5000000,
                        DefaultCamera = CameraDevice.Rear,
                        Quality = VideoQuality.Low,
                        CompressionQuality = 40,
                    };
                    return await CrossMedia.Current.TakeVideoAsync(videoOptions).ConfigureAwait(false);
                }
            }
            return null;
        }

        public static async Task<bool> CheckPermission(Permission permission)
        {
            PermissionStatus status = await CheckPermissionStatus(permission);
            if (status != PermissionStatus.Granted)
                status = await RequestPermission(permission);
            return status == PermissionStatus.Granted;
        }

        private static async Task<PermissionStatus> RequestPermission(Permission permission)
        {
            PermissionStatus status = PermissionStatus.Unknown;
            switch (permission)
            {
                case Permission.Camera:
                    status = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionAsync<Plugin.Permissions.CameraPermission>();
                    break;
                case Permission.Photos:
                    status = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionAsync<Plugin.Permissions.PhotosPermission>();
                    break;
                case Permission.MediaLibrary:
                    status = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionAsync<Plugin.Permissions.MediaLibraryPermission>();
                    break;
                case Permission.Microphone:
                    status = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionAsync<Plugin.Permissions.MicrophonePermission>();
                    break;
            }
            return status;
        }

        private static async Task<PermissionStatus> CheckPermissionStatus(Permission permission)
        {
            PermissionStatus status = PermissionStatus.Unknown;
            switch (permission)
            {
                case Permission.Camera:
                    status = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync<Plugin.Permissions.CameraPermission>();
                    break;
                case Permission.Photos:
                    status = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync<Plugin.Permissions.PhotosPermission>();
                    break;
                case Permission.MediaLibrary:
                    status = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync<Plugin.Permissions.MediaLibraryPermission>();
                    break;
                case Permission.Microphone:
                    status = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync<Plugin.Permissions.MicrophonePermission>();
                    break;
            }
            return status;
        }

        public static async Task<MediaFile> GetVideo()
        {
            if (await CheckPermission(Permission.MediaLibrary))
            {
                return await CrossMedia.Current.PickVideoAsync().ConfigureAwait(false);
            }
            return null;
        }
        #endregion

        #region FilePath
        public static string GetPathOf(DocumentFolder folder)
        {
            string path = string.Empty;
#if __ANDROID__
            var contex = Android.App.Application.Context;
#endif
            switch (folder)
            {
                case DocumentFolder.Audio:
#if __ANDROID__
                    path = contex.GetExternalFilesDir(Android.OS.Environment.DirectoryMusic).AbsolutePath;
#endif
                    break;
                case DocumentFolder.Picture:
#if __ANDROID__
                    path = contex.GetExternalFilesDir(Android.OS.Environment.DirectoryPictures).AbsolutePath;
#endif
                    break;
                case DocumentFolder.Video:
#if __ANDROID__
                    path = contex.GetExternalFilesDir(Android.OS.Environment.DirectoryMovies).AbsolutePath;
#endif
                    break;
            }
            return path;
        }
        #endregion
    }
}
