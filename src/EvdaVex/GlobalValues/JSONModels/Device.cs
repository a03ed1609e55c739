using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using DortaTec.TorleLixBase;
using DortaTec.Extensions;
using DortaTec.GlobalResources;
using EvdaVex.GlobalValues.DataModel;
using DortaTec.GlobalValues;
using Xamarin.Forms;
using System.Linq;

namespace EvdaVex.GlobalValues.JSONModels
{
    /// <summary>
    /// Device.
    /// </summary>
    public class Device : RootStatusBase<Device>, IParentRegisterable, ISelectable, IDisposable
    {
        #region fields
        /// <summary>
        /// The base I.
        /// </summary>
        string baseID = string.Empty;

        /// <summary>
        /// The base name.
        /// </summary>
        string baseName = string.Empty;

        /// <summary>
        /// The base type.
        /// </summary>
        string baseType = string.Empty;

        /// <summary>
        /// The image.
        /// </summary>
        string image = string.Empty;

        /// <summary>
        /// The detail image.
        /// </summary>
        string detailImage = string.Empty;

        private bool disposed = false;    
        #endregion

        public event EventHandler CollectionListChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="Device"/> class.
        /// </summary>
        public Device()
        {
            // Defaults for payloads that omit these keys. The lists start empty so the count and
            // query properties work before or without deserialization.
            ComplianceState = Enumerations.ComplianceState.Nothing;
            ContractState = Enumerations.ContractState.No;
            DeviceList = new List<Device>();
            Requests = new List<Request>();
        }

        #region public
        /// <summary>
        /// Gets the internal key.
        /// </summary>
        /// <value>The internal key.</value>
        [JsonIgnore]
        public string InternalKey {
            get {
                // BaseID serves as the key, and it is filled from either "deviceId" or
                // "machineId".
                return BaseID;
            }
        }

        /// <summary>
        /// Gets or sets the name of the server.
        /// </summary>
        /// <value>The name of the server.</value>
        [JsonIgnore]
        public string Servername {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the name of the customer.
        /// </summary>
        /// <value>The name of the customer.</value>
        [JsonIgnore]
        public string CustomerName {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the template id.
        /// </summary>
        /// <value>The template id.</value>
        [JsonProperty("templateId")]
        public string TemplateId { get; set; }

        /// <summary>
        /// Gets or sets the type of the control.
        /// </summary>
        /// <value>The type of the control.</value>
        [JsonProperty("controlType")]
        public string ControlType { get; set; }

        /// <summary>
        /// Gets or sets the device.
        /// </summary>
        /// <value>The device.</value>
        [JsonIgnore]
        [DefaultValue(Enumerations.DeviceType.Unknown)]
        public Enumerations.DeviceType DeviceType { get; set; }

        /// <summary>
        /// Gets or sets the type of the base.
        /// </summary>
        /// <value>The type of the base.</value>
        [JsonProperty("deviceType")]
        public virtual string BaseType {
            get {
                return baseType;
            }
            // Runs SetImage on every assignment, so DeviceType and both image names are derived
            // from TemplateId as it stands at that moment. Newtonsoft assigns properties in the
            // order the JSON keys arrive, so "templateId" must come before "deviceType" or
            // "machineType". A later change of TemplateId does not redo the derivation.
            set {
                baseType = value;
                SetImage();
            }
        }

        /// <summary>
        /// Gets or sets the base.
        /// </summary>
        /// <value>The base.</value>
        [JsonProperty("deviceId")]
        public virtual string BaseID {
            get {
                return baseID;
            }
            set {
                baseID = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of the base.
        /// </summary>
        /// <value>The name of the base.</value>
        [JsonProperty("deviceName")]
        public virtual string BaseName {
            get {
                return baseName ?? string.Empty;
            }
            set {
                baseName = value;
            }
        }     

        /// <summary>
        /// Gets or sets the state of the compliance.
        /// </summary>
        /// <value>The state of the compliance.</value>
        [JsonProperty("complianceState")]
        [DefaultValue(Enumerations.ComplianceState.Nothing)]
        public Enumerations.ComplianceState ComplianceState {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the state of the contract.
        /// </summary>
        /// <value>The state of the contract.</value>
        [JsonProperty("contractState")]
        [DefaultValue(Enumerations.ContractState.No)]
        public Enumerations.ContractState ContractState {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the state of the production.
        /// </summary>
        /// <value>The state of the production.</value>
        [JsonProperty("production")]
        public Production Production {
            get;
            set;
        }

        /// <summary>
        /// Gets the device list.
        /// </summary>
        /// <value>The device list.</value>
        [JsonProperty("deviceList")]
        public List<Device> DeviceList {
            get;
            private set;
        }

        /// <summary>
        /// Gets the requests.
        /// </summary>
        /// <value>The requests.</value>
        [JsonProperty("requests")]
        public List<Request> Requests {
            get;
            private set;
        }
        
        /// <summary>
        /// Gets or sets the json alarm.
        /// </summary>
        /// <value>The json alarm.</value>
        [JsonProperty("alarms")]
        public List<Alarm> JsonAlarm {
            get;
            set;
        }

        /// <summary>
        /// Gets the alarms.
        /// </summary>
        /// <value>The alarms.</value>
        [JsonIgnore]
        public List<Alarm> Alarms {
            get {
                // The device's own alarms: what the "alarms" key delivered, replaced by the
                // alarm page after it read this device's alarms.
                if (JsonAlarm == null) {
                    JsonAlarm = new List<Alarm>();
                }

                return JsonAlarm;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the device has sub devices.
        /// </summary>
        /// <value><c>true</c> if there are sub devices; otherwise, <c>false</c>.</value>
        [JsonIgnore]
        public bool DeviceUIVisibility {
            get {
                // With 0 sub devices all three visibility flags are false. With 1, this flag and
                // DeviceStateUIVisibility are true. With 2 or more, this flag and
                // NumOfDevicesUIVisibility are true.
                if (DeviceList.Count > 0) {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the device has exactly one sub device.
        /// </summary>
        /// <value><c>true</c> if there is one sub device; otherwise, <c>false</c>.</value>
        [JsonIgnore]
        public bool DeviceStateUIVisibility {
            get {
                if (DeviceList.Count == 1) {
                    return true;
                }
                return false;
            }
        }

        [JsonIgnore]
        public bool NumOfDevicesUIVisibility  {
            get {
                if (DeviceList.Count > 1) {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is robot.
        /// </summary>
        /// <value><c>true</c> if this instance is robot; otherwise, <c>false</c>.</value>
        [JsonIgnore]
        public bool IsRobot {
            get {
                // A null or empty TemplateId counts as not a robot. IsStandAloneRobot tests the
                // RC300 and RC200 ids separately, so a template can be stand-alone without being
                // IsRobot.
                if (string.IsNullOrEmpty(TemplateId)) {
                    return false;
                }
                return TemplateId.ContainsForAll("ROBOTER");
            }
        }

        [JsonIgnore]
        public bool IsStandAloneRobot {
            get {
                if (string.IsNullOrEmpty(TemplateId)) {
                    return false;
                }
                return TemplateId.ContainsForAll("RC300") || TemplateId.ContainsForAll("RC200");
            }
        }

        /// <summary>
        /// Gets or sets the parent devices for the JSON deserialization
        /// only set value.
        /// </summary>
        /// <value>The parent.</value>
        [JsonIgnore]
        public Facility Root {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the parent.
        /// </summary>
        [JsonIgnore]
        public Device Parent {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the technician connected.
        /// </summary>
        /// <value>The technician connected.</value>
        [JsonIgnore]
        public bool TechnicianConnected {
            get {
                // Without a contract this is false even if a technician request is present.
                // Otherwise it is true when any request is in either technician-connect state.
                if(ContractState != Enumerations.ContractState.No) {
                    return Requests.Where((arg) => {
                        return arg.State == Enumerations.RequestState.TechnicansConnect ||
                        arg.State == Enumerations.RequestState.TechnicansConnectComment;
                    }).Count() > 0;
                } else {
                    return false;
                }
            }
        }

        /// <summary>
        /// Gets the state of the device enabled.
        /// </summary>
        /// <value>The device enabled state.</value>
        [JsonIgnore]
        public string DeviceEnabled {
            get;
            private set;
        }

        /// <summary>
        /// Gets the state of the compliance description.
        /// </summary>
        /// <value>The state of the compliance description.</value>
        [JsonIgnore]
        public string ComplianceStateDescription {
            get {
                return GlobalHelper.GetEnumDescription(ComplianceState);
            }
        }

        /// <summary>
        /// Gets the state of the contract description.
        /// </summary>
        /// <value>The state of the contract description.</value>
        [JsonIgnore]
        public string ContractStateDescription {
            get {
                return GlobalHelper.GetEnumDescription(ContractState);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has contract.
        /// </summary>
        /// <value><c>true</c> if this instance has contract; otherwise, <c>false</c>.</value>
        [JsonIgnore]
        public bool HasContract {
            get {
                return ContractState == Enumerations.ContractState.Yes;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="T:EvdaVex.GlobalValues.JSONModels.Device"/> compliance released.
        /// </summary>
        /// <value><c>true</c> if compliance released; otherwise, <c>false</c>.</value>
        [JsonIgnore]
        public bool ComplianceReleased {
            get {
                return ComplianceState == Enumerations.ComplianceState.AllReleases;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="T:EvdaVex.GlobalValues.JSONModels.Device"/> has requests.
        /// </summary>
        /// <value><c>true</c> if has requests; otherwise, <c>false</c>.</value>
        [JsonIgnore]
        public bool HasRequests {
            get {
                // A request whose ActionDescription equals the localized "List.EmptyData" text is
                // not counted. ActionDescription must be non-null, since Equals is called on it.
                // RequestStateImage, by contrast, counts every request. A missing list has none.
                return Requests != null && Requests.Where(x => {
                    return !x.ActionDescription.Equals(ResourceContainer.AppResources["List.EmptyData"].ToString());
                }).Count() > 0;
            }
        }

        /// <summary>
        /// Gets the state of the production image show in GUI
        /// </summary>
        /// <value>The production state image.</value>
        [JsonIgnore]
        public ImageSource ProductionStateImage {
            get {
                // A picture is given only with a contract other than No and full compliance
                // release. Any other case, and a ProductionState outside the four listed, gives
                // the empty fallback, as does a device without production data.
                if (ContractState != Enumerations.ContractState.No) {
                    if (ComplianceState == Enumerations.ComplianceState.AllReleases) {
                        switch (Production?.State) {
                            case Enumerations.ProductionState.No:
                                return ImageSource.FromFile(ResourceContainer.AppResources["State.Unknown"].ToString());

                            case Enumerations.ProductionState.StandStill:
                                return ImageSource.FromFile(ResourceContainer.AppResources["State.Stop"].ToString());

                            case Enumerations.ProductionState.Running:
                                return ImageSource.FromFile(ResourceContainer.AppResources["State.Run"].ToString());

                            case Enumerations.ProductionState.Offline:
                                return ImageSource.FromFile(ResourceContainer.AppResources["State.Offline"].ToString());
                        }
                    }
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the state of the request image. Show in GUI
        /// </summary>
        /// <value>The request state image.</value>
        [JsonIgnore]
        public string RequestStateImage {
            get {
                if (ContractState != Enumerations.ContractState.No) {
                    if (ComplianceState == Enumerations.ComplianceState.AllReleases) {
                        if (Requests.Count > 0) {
                            return ResourceContainer.AppResources["State.Request.Unselected"].ToString();
                        }
                    }
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the image.
        /// </summary>
        /// <value>The image.</value>
        [JsonIgnore]
        public ImageSource Image {
            get {
                return ImageSource.FromFile(image);
            }
        }

        /// <summary>
        /// Gets the detail image.
        /// </summary>
        /// <value>The detail image.</value>
        [JsonIgnore]
        public string DetailImage {
            get {
                // Only ContractState Yes gives a picture here, whereas the other state images
                // accept any contract state but No. With Yes but compliance other than
                // AllReleases, the compliance picture shows instead of the device picture.
                if (ContractState == Enumerations.ContractState.Yes) {
                    if (ComplianceState == Enumerations.ComplianceState.AllReleases) {
                        return detailImage;
                    }
                    return ResourceContainer.AppResources["State.Compliance"].ToString();
                }
                return string.Empty;
            }
            private set {
                detailImage = value;
            }
        }

        /// <summary>
        /// Gets or sets the parent base identifier.
        /// </summary>
        /// <value>The parent base identifier.</value>
        [JsonIgnore]
        public string ParentBaseId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        /// <value><c>true</c> if this instance is selected; otherwise, <c>false</c>.</value>
        [JsonIgnore]
        public bool IsSelected {
            get; set;
        }

        [JsonIgnore]
        public Color StateForeColor {
            get {
                // Standstill shows red and running shows green. No data, offline, a missing
                // Production and any other state all show black.
                if (Production != null) {
                    switch (Production.State) {
                        case Enumerations.ProductionState.No:
                            return (Color)ResourceContainer.AppResources["ZENVARELBlack"];

                        case Enumerations.ProductionState.StandStill:
                            return (Color)ResourceContainer.AppResources["ZENVARELRed"];

                        case Enumerations.ProductionState.Running:
                            return (Color)ResourceContainer.AppResources["ZENVARELGreen"];

                        case Enumerations.ProductionState.Offline:
                            return (Color)ResourceContainer.AppResources["ZENVARELBlack"];
                    }
                }

                return (Color)ResourceContainer.AppResources["ZENVARELBlack"];
            }
        }

        [JsonIgnore]
        public string MachineStateString {
            get {
                // Empty when Production is null or the state is outside the four cases.
                // RobotStateString follows the same rule with robot texts.
                if (Production != null) {
                    switch (Production.State) {
                        case Enumerations.ProductionState.No:                            
                            return LocalizedStrings.Instance.GetStrings("MachineStateNoData");

                        case Enumerations.ProductionState.StandStill:                            
                            return LocalizedStrings.Instance.GetStrings("MachineStateDown");

                        case Enumerations.ProductionState.Running:                           
                            return LocalizedStrings.Instance.GetStrings("MachineStateRun");

                        case Enumerations.ProductionState.Offline:
                            return LocalizedStrings.Instance.GetStrings("MachineStateOffline");
                    }
                }

                return string.Empty;
            }
        }

        [JsonIgnore]
        public string RobotStateString {
            get {
                if (Production != null) {
                    switch (Production.State) {
                        case Enumerations.ProductionState.No:                            
                            return LocalizedStrings.Instance.GetStrings("RobotStateNoData");

                        case Enumerations.ProductionState.StandStill:                            
                            return LocalizedStrings.Instance.GetStrings("RobotStateDown");

                        case Enumerations.ProductionState.Running:                            
                            return LocalizedStrings.Instance.GetStrings("RobotStateRun");

                        case Enumerations.ProductionState.Offline:                            
                            return LocalizedStrings.Instance.GetStrings("RobotStateOffline");
                    }
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the robot mode string that will be displayed in the shell.
        /// </summary>
        /// <value>The robot mode string.</value>
        [JsonIgnore]
        public string RobotModeString {
            get {
                // Only standstill and running have a mode text. Every other state, and a missing
                // Production, gives an empty string.
                if (Production != null) {
                    switch (Production.State) {

                        case Enumerations.ProductionState.StandStill:
                            return LocalizedStrings.Instance.GetStrings("RobotModeDown");

                        case Enumerations.ProductionState.Running:
                            return LocalizedStrings.Instance.GetStrings("RobotModeRun");

                        default:
                            return string.Empty;
                    }
                }

                return string.Empty;
            }
        }

        #endregion

        #region private
        /// <summary>
        /// Gets or sets the type of the base2.
        /// </summary>
        /// <value>The type of the base2.</value>
        [JsonProperty("machineType")]
        string MachineType {
            // Setter-only alias, so payloads that say "machineType" instead of "deviceType" fill
            // the same field and run the same image derivation. Both keys write baseType, so if a
            // payload carries both, the one read last wins.
            set {
                baseType = value;
                SetImage();
            }
        }

        /// <summary>
        /// Gets or sets the base I d2.
        /// </summary>
        /// <value>The base I d2.</value>
        [JsonProperty("machineId")]
        string MachineId {
            // Alias of BaseID for the "machineId" key. It shares the baseID field, so the last of
            // "deviceId" and "machineId" read wins.
            set {
                baseID = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of the base name2.
        /// </summary>
        /// <value>The name of the base name2.</value>
        [JsonProperty("machineName")]
        string MachineName {
            // Alias of BaseName for the "machineName" key, sharing baseName in the same way.
            set {
                baseName = value;
            }
        }

        /// <summary>
        /// Gets the robot alarms.
        /// </summary>
        /// <returns>The robot alarms.</returns>
        public List<Alarm> GetRobotAlarms() {
            // Each call reads Alarms and so refills the list first. Robot alarms are those whose
            // Id contains "E_Robot", and GetMachineAlarms returns exactly the rest.
            List<Alarm> list = new List<Alarm>();
            foreach (Alarm item in Alarms.Where(x => {
                return x.Id.ContainsForAll("E_Robot");
            })) {
                list.Add(item);
            }

            return list;
        }

        /// <summary>
        /// Gets the machine alarms.
        /// </summary>
        /// <returns>The machine alarms.</returns>
        public List<Alarm> GetMachineAlarms() {
            List<Alarm> list = new List<Alarm>();
            foreach (Alarm item in Alarms.Where(x => {
                return x.Id.ContainsForAll("E_Robot") == false;
            })) {
                list.Add(item);
            }

            return list;
        }

        public void Dispose() {
            Dispose(true);
            // Suppress finalization.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) {
            // Repeated calls return here, so the clearing runs once.
            if (disposed)
                return;

            if (disposing) {

                // Dispose all child elements
                DeviceList?.Clear();

                if (DeviceList != null) {
                    DeviceList.Clear();
                }

                Requests?.Clear();

                if (Requests != null) {
                    Requests.Clear();
                }

                // Reading Alarms refills JsonAlarm from AlarmsRoot before this clear, so JsonAlarm
                // ends empty.
                Alarms.Clear();
            }
            disposed = true;
        }

        /// <summary>
        /// Gets the default image.
        /// </summary>
        /// <returns>The default image.</returns>
        /// <param name="isDetail">If set to <c>true</c> is detail.</param>
        static string GetDefaultImage(bool isDetail = false) {
            // Both defaults come from the "DetailImage." key family, and the key is indexed
            // without a ContainsKey check, so "DetailImage.DEFAULT" and "DetailImage.DEFAULTROBOT"
            // must be present. True selects DEFAULTROBOT and false selects DEFAULT.
            string image = isDetail ? "DEFAULTROBOT" : "DEFAULT";
            return ResourceContainer.AppResources["DetailImage." + image].ToString();
        }

        /// <summary>
        /// Gets the image.
        /// </summary>
        /// <returns>The image.</returns>
        /// <param name="type">Type.</param>
        /// <param name="isDetail">If set to <c>true</c> is detail.</param>
        static string GetImage(string type, bool isDetail = false) {
            string detail = isDetail ? "DetailImage." : "Image.";
            // Returns empty when the key is missing so SetImage can fall back to a default.
            if(ResourceContainer.AppResources.ContainsKey(detail + type)) {
                return ResourceContainer.AppResources[detail + type].ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Sets the image.
        /// </summary>
        void SetImage() {
            // Looks up "DetailImage.<type>" and "Image.<type>" and falls back to a default. For
            // example, type "VIPER" uses "Image.VIPER" if that key exists, otherwise the value of
            // "DetailImage.DEFAULT".
            string type = GetTypePart();

            DetailImage = GetImage(type, true);

            if(string.IsNullOrEmpty(detailImage)) {
                DetailImage = GetDefaultImage(true);
            }

            image = GetImage(type, false);

            if(string.IsNullOrEmpty(image)) {
                image = GetDefaultImage(false);
            }
        }

        void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            // The ids are set before CollectionListChanged fires, so handlers already see
            // ParentBaseId on new items.
            AddID(e);
            CollectionListChanged?.Invoke(this, EventArgs.Empty);
        }

        void AddID(NotifyCollectionChangedEventArgs e) {
            // Every action except Remove stamps this device's BaseID onto the new items that
            // implement IParentRegisterable.
            if (e.Action != NotifyCollectionChangedAction.Remove) {
                foreach (object item in e.NewItems) {
                    IParentRegisterable newItem = item as IParentRegisterable;
                    if (newItem != null) {
                        newItem.ParentBaseId = this.BaseID;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the type part.
        /// </summary>
        /// <returns>The type part.</returns>
        string GetTypePart() {
            // Each path below sets Robot or Machine, so Unknown never survives a call. The
            // returned text is the suffix of an image resource key.
            DeviceType = Enumerations.DeviceType.Unknown;
            // The robot test here uses "roboter" and the two RC controller ids, so the DeviceType
            // set here can differ from IsRobot, which looks for "ROBOTER" only.
            if (TemplateId.ContainsForAll("roboter") ||
                TemplateId.ContainsForAll("RC300") ||
                TemplateId.ContainsForAll("RC200")) {
                DeviceType = Enumerations.DeviceType.Robot;

                if (BaseType.ContainsForAll("E-PIC")) {
                    return "E-PIC";
                }
                else if (BaseType.ContainsForAll("VIPER") || BaseType.ContainsForAll("ERC")) {
                    return "VIPER";
                } else if(BaseType.ContainsForAll("EASIX")) {
                    return "EASIX";
                }

                return "DEFAULTROBOT";
            } else {
                DeviceType = Enumerations.DeviceType.Machine;
                // The branches are tested top to bottom and the first match wins, so a longer name
                // must come before any shorter name it contains. For example "E-DUO" and "V-DUO"
                // contain "DUO", "E-SPEED" contains "SPEED", and "E-WIN" and "T-WIN" both contain
                // "IN". FLEXSEAL contains "EA" and so precedes the DUO checks, the COMBI pairs
                // precede the plain VICTORY checks, and E-MOTION with TL precedes E-MOTION. Moving a branch changes which image such types get.
                if (BaseType.ContainsForAll("E-DUO")) {
                    return "E-DUO";
                } else if (BaseType.ContainsForAll("V-DUO")) {
                    return "V-DUO";
                } else if (BaseType.ContainsForAll("FLEXSEAL")) {
                        return "FLEXSEAL";
                } else if (BaseType.ContainsForAll("DUO") ||
                    BaseType.ContainsForAll("EA") ||
                    BaseType.ContainsForAll("CL")) {
                    return "DUO";
                } else if (BaseType.ContainsForAll("E-VICTORY") && 
                    BaseType.ContainsForAll("COMBI")) {
                    return "E-VICTORY_COMBI";
                } else if (BaseType.ContainsForAll("VICTORY") &&
                    BaseType.ContainsForAll("COMBI")) {
                    return "VICTORY_COMBI";
                } else if (BaseType.ContainsForAll("E-VC") || 
                    BaseType.ContainsForAll("E-VICTORY")) {
                        return "E-VICTORY";
                } else if (BaseType.ContainsForAll("VC") ||
                    BaseType.ContainsForAll("VICTORY")) {
                        return "VICTORY";
                } else if (BaseType.ContainsForAll("E-MAC") ||
                    BaseType.ContainsForAll("E-MAX") ||
                    BaseType.ContainsForAll("DRAGON") ||
                    BaseType.ContainsForAll("DRAGON_100")) {
                        return "E-MAC";
                } else if (BaseType.ContainsForAll("E-SPEED")) {
                    return "E-SPEED";
                }else if (BaseType.ContainsForAll("SPEED")) {
                    return "SPEED";
                } else if (BaseType.ContainsForAll("ES") ||
                    BaseType.ContainsForAll("ELAST")) {
                    return "ELAST";
                }  else if (BaseType.ContainsForAll("E-MOTION") && BaseType.ContainsForAll("TL")) {
                    return "E-MOTION_TL";
                } else if (BaseType.ContainsForAll("EM") ||
                    BaseType.ContainsForAll("E-MOTION")) {
                        return "E-MOTION";
                } else if (BaseType.ContainsForAll("E-WIN")) {
                    return "E-WIN";
                } else if (BaseType.ContainsForAll("T-WIN")) {
                        return "T-WIN";
                } else if (BaseType.ContainsForAll("IN")) {
                        return "INSERT";
                }

                return "DEFAULT";
            }
        }        

        #endregion
    }
}
