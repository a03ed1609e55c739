/*
 * Holds the facility tree (facilities, their machines and each machine's devices), read from a
 * "facilities" JSON property, as a singleton created on first use, and answers lookups over that
 * tree. FilteredFacilities gives a sorted copy, optionally without offline facilities.
 * GetSelectedDevice finds a key, leaves only the owning machine selected, loads details through
 * ReadDeviceData and passes the device's requests to the RequestsRoot singleton. ReadDeviceData
 * returns whatever MachineDetailsRoot or DeviceDetailsRoot holds once the default web requester's
 * read finishes. GetDeviceByDeviceNumber, GetServerName and GetAllDevices walk the same tree by
 * base ID, internal key or base name.
 */
using EvdaVex.TorleLixBase;
using EvdaVex.GlobalValues.JSONModels;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using static EvdaVex.GlobalValues.Enumerations;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

namespace EvdaVex.GlobalValues.DataModel
{
    public class FacilitiesRoot : RootStatusBase<FacilitiesRoot>, IDisposable
    {
        /// <summary>
        /// Set once by Dispose(bool); later calls see it and do nothing.
        /// </summary>
        bool disposedValue;

        /// <summary>
        /// Private, so Instance is the only way callers outside the class get an object.
        /// </summary>
        FacilitiesRoot()
        {
        }

        [JsonIgnore]
        public static FacilitiesRoot Instance
        {
            get
            {
                // The object is built on first access, and every later call returns that same one.
                if (instance == null)
                {
                    instance = new FacilitiesRoot();
                }

                return instance;
            }
        }

        [JsonIgnore]
        public WebRequesterBase Requester { get; set; }

        /// <summary>
        /// Builds a new list on each read, so callers can change it without touching Facilities,
        /// though the Facility objects are shared. Returns an empty list while Facilities is null.
        /// </summary>
        public List<Facility> FilteredFacilities
        {
            get
            {
                var filteredFacilities = new List<Facility>();
                if (Facilities != null)
                {
                    bool filterOffline = Settings.Instance.GetBoolean("Filter.IsFilterOnlineBox");
                    // ToList makes a copy, so RemoveAll below never removes anything from
                    // Facilities itself.
                    var filtered = Facilities.OrderBy(f => f.CustomerName).ToList();
                    if (filterOffline)
                        filtered.RemoveAll(box => box.ServerState == ServerState.Offline);

                    foreach (var item in filtered)
                    {
                        filteredFacilities.Add(item);
                    }
                }
                return filteredFacilities;
            }
        }

        [JsonProperty("facilities")]
        public List<Facility> Facilities { get; set; }

        /// <summary>
        /// Facilities must not be null here, or the loop throws. Returns null when no machine or
        /// device key matches, or when the read gives no result.
        /// </summary>
        public async Task<Device> GetSelectedDevice(string deviceId, string serverName)
        {
            Device device = null;
            bool found = false;

            // GetServerName looks only at machine keys, so a key held only by a nested device
            // still gives an empty name here, which the match below treats as any facility.
            if (string.IsNullOrEmpty(serverName))
            {
                serverName = GetServerName(deviceId);
            }

            foreach (var facilityItem in Facilities)
            {
                foreach (var machineItem in facilityItem.MachineList)
                {
                    // Every machine is unselected first, so only the machine that is found stays
                    // selected, also when a selected one comes after it.
                    machineItem.IsSelected = false;

                    // An empty server name matches every facility, so the search then covers all
                    // sites by key alone. After a match the remaining machines are only unselected.
                    if (!found && (serverName == facilityItem.ServerName || string.IsNullOrEmpty(serverName)))
                    {
                        if (machineItem.InternalKey == deviceId)
                        {
                            device = await ReadDeviceData(serverName, deviceId, machineItem.DeviceType);
                            if (device != null)
                            {
                                device.CustomerName = facilityItem.CustomerName;
                                device.Servername = facilityItem.ServerName;
                                machineItem.IsSelected = true;
                            }
                            // Set even when the read returned null, so the search ends after the
                            // first key match either way.
                            found = true;
                            // Skips this machine's device list, since its own key already matched.
                            continue;
                        }

                        foreach (var item in machineItem.DeviceList)
                        {
                            if (item.InternalKey == deviceId)
                            {
                                // The facility's own server, as GetServerName finds machines only.
                                device = await ReadDeviceData(facilityItem.ServerName, deviceId, item.DeviceType);
                                if (device != null)
                                {
                                    device.CustomerName = facilityItem.CustomerName;
                                    device.Servername = facilityItem.ServerName;
                                    machineItem.IsSelected = true;
                                }
                                found = true;
                                // Ends only this machine's device list; the outer loops go on so
                                // later machines are still unselected.
                                break;
                            }
                        }
                    }
                }
            }

            if (device == null)
            {
                // No key matched, or the device could not be read: the request list is left
                // empty.
                RequestsRoot.Instance.Requests = new List<Request>();
            }
            else
            {
                // The device's own list object is assigned, not copied.
                RequestsRoot.Instance.Requests = device.Requests;
            }

            return device;
        }

        /// <summary>
        /// DeviceType.Machine reads through ReadMachine and MachineDetailsRoot; every other type
        /// goes through ReadDevice and DeviceDetailsRoot. After ConfigureAwait(false) the rest may
        /// run off the caller's context.
        /// </summary>
        public async Task<Device> ReadDeviceData(string server, string id, DeviceType type)
        {

            if (type == DeviceType.Machine)
            {
                await WebRequesterFactory.DefaultWebRequester.ReadMachine(server, id, true).ConfigureAwait(false);
                return MachineDetailsRoot.Instance.MachineDetail;
            }
            else
            {
                await WebRequesterFactory.DefaultWebRequester.ReadDevice(server, id, true).ConfigureAwait(false);
                return DeviceDetailsRoot.Instance.DeviceDetail;
            }
        }

        /// <summary>
        /// Matches BaseID, not InternalKey. On a nested device match it returns the parent machine,
        /// not the device, after copying the customer name onto both. Returns null when nothing
        /// matches or Facilities is null.
        /// </summary>
        public Device GetDeviceByDeviceNumber(string deviceId)
        {
            Device device = null;

            if (Facilities != null)
            {
                foreach (var facilityItem in Facilities)
                {
                    foreach (var machineItem in facilityItem.MachineList)
                    {
                        if (machineItem.BaseID == deviceId)
                        {
                            machineItem.CustomerName = facilityItem.CustomerName;
                            device = machineItem;
                            return device;
                        }

                        foreach (var item in machineItem.DeviceList)
                        {
                            if (item.BaseID == deviceId)
                            {
                                item.CustomerName = facilityItem.CustomerName;
                                machineItem.CustomerName = facilityItem.CustomerName;
                                device = machineItem;
                                return device;
                            }
                        }
                    }
                }
            }
            return device;
        }

        /// <summary>
        /// Checks machine keys only, not their devices. Returns an empty string when none matches,
        /// and throws if Facilities is null.
        /// </summary>
        public string GetServerName(string deviceId)
        {
            foreach (var facilityItem in Facilities)
            {
                foreach (var machineItem in facilityItem.MachineList)
                {
                    if (machineItem.InternalKey == deviceId)
                    {
                        return facilityItem.ServerName;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds a display list of names in tree order: each machine, then its devices prefixed
        /// with " -&gt; ", for example "A", " -&gt; B". Machines and devices with null or empty
        /// names are skipped, but the devices of an unnamed machine are still listed.
        /// </summary>
        public IList GetAllDevices()
        {
            var deviceKeys = new List<string>();

            foreach (var facilityItem in Facilities)
            {
                foreach (var machineItem in facilityItem.MachineList)
                {
                    if (!string.IsNullOrEmpty(machineItem.BaseName))
                    {
                        deviceKeys.Add(machineItem.BaseName);
                    }

                    foreach (var item in machineItem.DeviceList)
                    {
                        if (!string.IsNullOrEmpty(item.BaseName))
                        {
                            deviceKeys.Add(" -> " + item.BaseName);
                        }
                    }
                }
            }

            return deviceKeys;
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only records that disposal happened; nothing else is released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }
    }
}
