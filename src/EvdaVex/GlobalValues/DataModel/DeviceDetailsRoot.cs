/*
 * Shared holder for one device's details, created on first read of Instance. DeviceDetail holds
 * the parsed Device, the base class adds the status code, and ImportData can swap in a whole new
 * holder.
 */
using EvdaVex.GlobalValues.JSONModels;
using Newtonsoft.Json;

namespace EvdaVex.GlobalValues.DataModel
{
    public class DeviceDetailsRoot : RootStatusBase<DeviceDetailsRoot>
    {
        private DeviceDetailsRoot() { }

        public static DeviceDetailsRoot Instance
        {
            get
            {
                if (instance == null)
                    instance = new DeviceDetailsRoot();
                return instance;
            }
        }

        public Device DeviceDetail { get; set; }
    }
}
