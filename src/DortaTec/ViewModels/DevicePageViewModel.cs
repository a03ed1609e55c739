/*
 * Backs a device detail page: it holds one Device, copies its fields into display properties
 * inherited from the base view model, and refreshes all bound properties by reflection. A device
 * is either handed over by another page through ReadData(Device) or fetched from the server by the
 * parameterless ReadData, which retries, applies the constructor's customer name and rebuilds the
 * request and alarm lists. Assigning DeviceDetail fills the display properties, then
 * StartTranslate builds localized labels and starts a background alarm read that updates counters
 * and progress later. A static flag lets one parameterless read run at a time.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Timers;
using DortaTec.GlobalResources;
using DortaTec.Services;
using EvdaVex.TorleLixBase;
using EvdaVex.GlobalValues;
using EvdaVex.GlobalValues.DataModel;
using static EvdaVex.GlobalValues.Enumerations;
using EvdaVex.GlobalValues.JSONModels;

namespace DortaTec.ViewModels
{
    public class DevicePageViewModel : DeviceBaseViewModel
    {
        /// <summary>
        /// 
        /// </summary>
        private static bool isReading;

        /// <summary>
        /// 
        /// </summary>
        private Device device;

        /// <summary>
        /// 
        /// </summary>
        private Timer startTimer;

        /// <summary>
        /// 
        /// </summary>
        private readonly DeviceType deviceType;

        /// <summary>
        /// 
        /// </summary>
        private readonly string customerName = string.Empty;

        /// <summary>
        /// 
        /// </summary>
        /// <param name="server"></param>
        /// <param name="deviceNumber"></param>
        /// <param name="deviceType"></param>
        /// <param name="customerName"></param>
        public DevicePageViewModel(string server, string deviceNumber, DeviceType deviceType, string customerName)
        {
            this.customerName = customerName;

            ServerName = server;
            DeviceNumber = deviceNumber;
            this.deviceType = deviceType;
        }

        /// <summary>
        /// 
        /// </summary>
        public event EventHandler Loaded;

        /// <summary>
        /// 
        /// </summary>
        public string ServerName { get; private set; }

        /// <summary>
        /// 
        /// </summary>
        public string DeviceNumber { get; private set; }

        /// <summary>
        /// 
        /// </summary>
        public string DeviceTypeName { get; private set; }

        /// <summary>
        /// 
        /// </summary>
        public DeviceType DeviceType
        {
            get
            {
                return deviceType;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public Device DeviceDetail
        {
            get { return device; }
            protected set
            {
                // A null device resets every display property to an empty state, with compliance
                // marked as incomplete.
                if (value == null)
                {
                    Title = "Empty";
                    HasNoContract = false;
                    HasNotAllCompliance = true;
                    HasRequests = false;
                    AlarmCounter = 0;
                    RequestCounter = 0;
                    DeviceStateImageSource = string.Empty;
                    MachineImage = string.Empty;
                    ProductionStateImageSource = string.Empty;
                    TechnicanConnected = false;
                    Line1 = string.Empty;
                    Line2 = string.Empty;
                    Line3 = string.Empty;
                    Label1 = string.Empty;
                    Label3 = string.Empty;
                    Label4 = string.Empty;
                    Label5 = string.Empty;
                    Label6 = string.Empty;
                    Label7 = string.Empty;
                    Label8 = string.Empty;
                    Label9 = string.Empty;
                }
                else
                {
                    Title = value.CustomerName;
                    HasNoContract = !value.HasContract;
                    HasNotAllCompliance = !(value.ComplianceState == ComplianceState.AllReleases);
                    HasRequests = value.HasRequests;
                    // The counters take the list sizes, so the device's Alarms and Requests lists
                    // must not be null here.
                    AlarmCounter = value.Alarms.Count;
                    RequestCounter = value.Requests.Count;
                    DeviceStateImageSource = value.ProductionStateImage;
                    MachineImage = value.Image;
                    ProductionStateImageSource = value.ProductionStateImage;
                    TechnicanConnected = value.TechnicianConnected;

                    Line1 = value.CustomerName;
                    Line2 = value.BaseType;
                    Line3 = value.BaseID;

                    Line2 = string.Empty;
                    Line3 = string.Empty;

                    Label1 = string.Empty;
                    Label3 = string.Empty;
                    Label4 = string.Empty;
                    Label5 = string.Empty;
                    Label6 = string.Empty;
                    Label7 = string.Empty;
                    Label8 = string.Empty;
                    Label9 = string.Empty;
                }

                // Visibility depends only on the constructor's device type, not on the assigned
                // device.
                IsVisibleRejects = this.deviceType == DeviceType.Machine;
                IsVisibleGoods = this.deviceType == DeviceType.Machine;
                IsProgressVisible = this.deviceType == DeviceType.Machine;

                // The lists are filled from the device only while they are empty, so assigning
                // another device here keeps the entries already shown; SplitTabData clears and
                // rebuilds them.
                if (value != null && value.Alarms != null && Alarms.Count == 0)
                {
                    foreach (Alarm alarm in value.Alarms)
                    {
                        Alarms.Add(alarm);
                    }
                }

                if (value != null && value.Requests != null && Requests.Count == 0)
                {
                    foreach (Request request in value.Requests)
                    {
                        Requests.Add(request);
                    }
                }

                // StartTranslate reads the device field, so the new value goes to SetProperty
                // first; the last call then refreshes all bindings at once.
                SetProperty(ref device, value);

                StartTranslate();
                RaiseOnPropertyChanged();
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public override void StartTranslate()
        {
            base.StartTranslate();

            // With no device, only the base class translation runs.
            if (device == null)
            {
                return;
            }

            // The cycle time stays 0 when there is no production data or the value is NaN, and is
            // then shown as 0 followed by the time unit.
            double cycleTime = 0;
            string currentProductionState = string.Empty;
            if (device.Production != null)
            {
                if (!double.IsNaN(device.Production.CycleTime))
                {
                    // For these two control types the raw value is in microseconds: it is rounded to
                    // hundredths and shown in seconds, e.g. 45500000 gives 45.5; other types are
                    // shown unchanged.
                    if (device.ControlType == "CC200" || device.ControlType == "RC200")
                    {
                        cycleTime = (long)(device.Production.CycleTime / 10000.0 + 0.5) / 100.0;
                    }
                    else
                    {
                        cycleTime = device.Production.CycleTime;
                    }
                }

                currentProductionState = device.Production.State.ToString();
            }

            // The device type is part of a resource key, so each type needs a matching entry in
            // the app resources.
            DeviceTypeName = (ResourceContainer.AppResources["DeviceTypeName." + device.DeviceType]).ToString();

            // Setze den Vertragsstatus
            HasNoContract = device.ContractState == ContractState.No;

            // Setze, ob es noch offene Wartungen gibt.
            HasNotAllCompliance = !(device.ComplianceState == ComplianceState.AllReleases);

            // Setze, ob es noch offene Anfragen gibt und wieviel.
            HasRequests = device.HasRequests;
            if (device.HasRequests)
            {
                RequestCounter = device.Requests.Count;
            }

            TechnicanConnected = device.TechnicianConnected;
            DeviceStateImageSource = device.ProductionStateImage;
            MachineImage = device.Image;
            ProductionStateImageSource = device.ProductionStateImage;

            Line1 = device.CustomerName;
            Line2 = device.BaseType;
            Line3 = device.BaseID;
            CustomerName = device.CustomerName;
            DeviceCounter = device.DeviceList.Count.ToString(System.Threading.Thread.CurrentThread.CurrentCulture);
            // Additional devices are shown when the offline filter setting is on or the device has
            // sub-devices.
            AdditionalDevices = Settings.Instance.GetBoolean("Filter.ShowOffline") || device.DeviceList.Count > 0;
            // The title falls back to the customer name when the device has no base name.
            Title = device.BaseName == null ? CustomerName : device.BaseName;
            Label1 = (ResourceContainer.AppResources["DeviceTypeName." + device.DeviceType]).ToString();
            Label2 = string.Empty;
            Label3 = (ResourceContainer.AppResources["DevicePage.GoodParts.Label"]).ToString();
            Label4 = string.Empty;
            Label5 = string.Empty;
            Label6 = string.Empty;
            Label7 = (ResourceContainer.AppResources["DevicePage.Rejects.Label"]).ToString();
            Label8 = (ResourceContainer.AppResources["DevicePage.Zykluszeit.Label"]).ToString();
            Label9 = cycleTime.ToString(System.Threading.Thread.CurrentThread.CurrentCulture) + " " + (ResourceContainer.AppResources["DevicePage.Zeitbezeichnung.Text"]).ToString();

            // Label2 holds the production state line; with no production data it only says whether
            // a technician is connected.
            if (device.Production == null)
            {
                if (device.TechnicianConnected)
                {
                    Label2 = (ResourceContainer.AppResources["DevicePage.State.Technican"]).ToString();
                }
                else
                {
                    Label2 = string.Empty;
                }
            }
            else
            {
                // The change time is formatted and parsed back with the current culture; if
                // parsing fails, Label2 keeps the empty value set above.
                if (double.TryParse(device.Production.ChangeTime.ToString(System.Threading.Thread.CurrentThread.CurrentCulture), out double change))
                {
                    var time = new DateTime(1970, 1, 1, 0, 0, 0);
                    var tech = string.Empty;

                    if (device.TechnicianConnected)
                    {
                        tech = " - " + (ResourceContainer.AppResources["DevicePage.State.Technican"]).ToString();
                    }

                    // Values above 100000 are read as milliseconds after the base time above: for
                    // example 120000 becomes 120 seconds, and the local UTC offset for that
                    // instant is then added. Smaller values, zero included, select the state text
                    // ending in "Only", which carries no time.
                    if (change > 100000)
                    {
                        time = time.AddSeconds(change / 1000);
                        time = time.Add(TimeZoneInfo.Local.GetUtcOffset(time));

                        // The local zone's standard name is appended in parentheses, followed by
                        // the technician note when one applies.
                        string timeZoneName = " (" + TimeZoneInfo.Local.StandardName + ") ";

                        var culture = DortaTec.TorleLixBase.LocalizedStrings.GetCurrentCultureInfo();

                        // The state resource serves as a format string, with the local time
                        // formatted for the app's current culture as its argument.
                        Label2 = string.Format(culture, (ResourceContainer.AppResources["DevicePage.State." + currentProductionState]).ToString(), time.ToString(culture)) + timeZoneName + tech;
                    }
                    else
                    {
                        Label2 = (ResourceContainer.AppResources["DevicePage.State." + currentProductionState + "Only"]).ToString() + tech;
                    }
                }
            }

            // The progress bar and text stay hidden until the background alarm read below has
            // finished.
            ProcessValue = CalculateProgress(device.Production);
            ProgressTextIsVisible = false;
            ProgressBarIsVisible = false;

            // Not awaited, so StartTranslate returns before the alarms are read; the task reads
            // the device field when it runs, then sets the alarm, progress and production labels
            // and refreshes every binding from a worker thread.
            Task.Run(() =>
            {
                WebRequesterFactory.DefaultWebRequester.ReadAlarms(device.Servername, device.BaseID, true);
                if (device.Production != null)
                {
                    // These values are set only when production data exists; otherwise Label4 to
                    // Label6 keep the empty values set above.
                    AlarmCounter = device.Alarms.Count;
                    HasAlarms = device.Alarms.Count > 0;
                    ProgressBarIsVisible = true;
                    ProgressTextIsVisible = device.Production.MaxShots > 0;
                    ProgressText = device.Production.MaxShots.ToString(System.Threading.Thread.CurrentThread.CurrentCulture);
                    Label4 = (ResourceContainer.AppResources["DevicePage.Produktion.Label"]).ToString();
                    Label5 = device.Production.RejectCounter.ToString(System.Threading.Thread.CurrentThread.CurrentCulture);
                    Label6 = device.Production.ShotCounter.ToString(System.Threading.Thread.CurrentThread.CurrentCulture);
                }

                RaiseOnPropertyChanged();
            });
        }

        /// <summary>
        /// Lese die Gerätedaten über eine Übergabe von einer
        /// anderen Seite.
        /// Speziell die Seite mit den Angeschlossener Geräten.
        /// </summary>
        public void ReadData(Device device)
        {
            // Without a device, the current device is fetched from the server instead.
            if (device == null)
            {
                this.ReadData();
                return;
            }

            // The handed-over device takes this page's server name.
            device.Servername = ServerName;

            // First hand-over: the device is shown, the base is initialized, and Loaded comes 125
            // ms later from the start timer instead of directly.
            if (DeviceDetail == null)
            {
                DeviceDetail = device;

                this.InitBase();

                startTimer = new Timer() { Interval = 125 };
                startTimer.Elapsed += StartTimerElapsed;
                startTimer.Start();
            }
            else
            {
                // Setze den Kundenname auf den
                // Ursprünglichen wert. Da die
                // Unter- geräte keinen eigenen
                // Kundennamen besitzen.
                device.CustomerName = DeviceDetail.CustomerName;

                DeviceDetail = device;
            }
        }

        /// <summary>
        /// Lese die Gerätedaten vom Gerät.
        /// </summary>
        public async void ReadData()
        {
            // A call made while another read is running returns at once and raises no Loaded.
            if (isReading)
            {
                return;
            }

            await Task.Run(async () =>
            {
                try
                {
                    // The busy indicator is shown before the flag is set; the finally block hides
                    // it and clears the flag on every exit path.
                    SetBusyState(this, true, (ResourceContainer.AppResources["ActivityText.LoadDetail"]).ToString(), 30);

                    isReading = true;

                    // Expects DeviceDetail to be set already, since its InternalKey identifies the
                    // device to fetch from ServerName.
                    Device newDevice = await FacilitiesRoot.Instance.GetSelectedDevice(DeviceDetail.InternalKey, ServerName);

                    // A null result is retried up to three more times, with a 150 ms pause after
                    // each failed try, so at most four requests are made before giving up.
                    if (newDevice == null)
                    {
                        // Pôrobiere es zu wiederholen.
                        for (int i = 0; i < 3; i++)
                        {
                            newDevice = await FacilitiesRoot.Instance.GetSelectedDevice(DeviceDetail.InternalKey, ServerName);

                            if (newDevice != null)
                            {
                                break;
                            }
                            else
                            {
                                await Task.Delay(150).ConfigureAwait(false);
                            }
                        }
                    }

                    if (newDevice == null)
                    {
                        // Giving up still runs the finally block, so Loaded is raised and the busy
                        // state cleared, with the previous device left in place.
                        return;
                    }

                    // Setze den Kundenname auf den
                    // Ursprünglichen wert. Da die
                    // Unter- geräte keinen eigenen
                    // Kundennamen besitzen.
                    newDevice.CustomerName = this.customerName;

                    // This runs the full DeviceDetail setter; SplitTabData then clears and
                    // rebuilds the request and alarm lists from this device.
                    DeviceDetail = newDevice;

                    if (DeviceDetail != null)
                    {
                        SplitTabData(DeviceDetail);
                        DeviceDetail.Servername = ServerName;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from fetching or splitting is shown to the user and not
                    // rethrown.
                    Services.InfoBox.DefaultBox.ShowMessage(ex);
                }
                finally
                {
                    this.OnDataLoaded();

                    Loaded?.Invoke(this, EventArgs.Empty);

                    isReading = false;

                    SetBusyState(this, false, string.Empty, 0);
                }
            });
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StartTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Stopping first makes the timer fire once; Elapsed runs on a thread-pool thread.
            startTimer.Stop();

            this.OnDataLoaded();

            Loaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="device"></param>
        private void SplitTabData(Device device)
        {
            if (Requests != null)
            {
                Requests.Clear();
            }
            else
            {
                Requests = new ObservableCollection<Request>();
            }

            if (device.Requests.Count > 0)
            {
                // The comparer reverses string order, so the newest request comes first. Keys are
                // the start time as yyyyMMddHHmmss followed by the Id as text; two requests with
                // the same key make Add throw, which the caller's catch reports.
                SortedList<string, Request> list = new SortedList<string, Request>(Comparer<string>.Create((x, y) => y.CompareTo(x)));

                foreach (Request request in device.Requests)
                {
                    list.Add(request.StartDateTime.ToString("yyyyMMddHHmmss") + request.Id, request);
                }

                foreach (Request request in list.Values)
                {
                    Requests.Add(request);
                }
            }

            if (Alarms != null)
            {
                Alarms.Clear();
            }
            else
            {
                Alarms = new ObservableCollection<Alarm>();
            }

            // Alarms are copied in the order the device lists them, without sorting.
            if (device.Alarms.Count > 0)
            {
                foreach (Alarm alarm in device.Alarms)
                {
                    Alarms.Add(alarm);
                }
            }

            RaiseOnPropertyChanged();
        }

        /// <summary>
        /// Löse das OnPropertyChanged-Ereignis für
        /// fast alle Properties aus.
        /// </summary>
        public void RaiseOnPropertyChanged()
        {
            // Raises a change notification for each public property of the runtime type, base
            // class properties included, except the two named below.
            foreach (var property in GetType().GetProperties())
            {
                if (property.Name == "DeviceTypeName" || property.Name == "DeviceDetail")
                {
                    continue;
                }

                OnPropertyChanged(property.Name);
            }
        }

        #region Funktions

        /// <summary>
        /// 
        /// </summary>
        /// <param name="production"></param>
        private double CalculateProgress(Production production)
        {
            double calculateProgress = 0;
            if (production != null)
            {
                // A cavity of zero counts as one. Both counts are multiplied by the same cavity,
                // so the ratio equals ShotCounter over MaxShots: for example 50 of 200 shots with
                // cavity 4 gives 200 / 800 = 0.25.
                long cavity = production.Cavity;
                if (cavity == 0)
                {
                    cavity = 1;
                }

                long max = production.MaxShots * cavity;
                long shot = production.ShotCounter * cavity;

                // No shots, or no MaxShots configured, gives zero progress.
                if (shot == 0 || max == 0)
                {
                    calculateProgress = 0;
                }
                else
                {
                    // The result is not clamped, so more shots than MaxShots gives a value above
                    // 1.
                    calculateProgress = shot / (double)max;
                }
            }

            return calculateProgress;
        }
        #endregion
    }
}
