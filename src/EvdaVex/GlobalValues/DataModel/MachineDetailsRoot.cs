/*
 * Shared holder for one machine's details, created on first read of Instance. MachineDetail holds
 * the parsed Device, the base class adds the status code, and ImportData can swap in the whole
 * holder.
 */
using EvdaVex.GlobalValues.JSONModels;
using Newtonsoft.Json;

namespace EvdaVex.GlobalValues.DataModel
{
    public class MachineDetailsRoot : RootStatusBase<MachineDetailsRoot>
    {
        private MachineDetailsRoot() { }

        public static MachineDetailsRoot Instance
        {
            get
            {
                if (instance == null)
                    instance = new MachineDetailsRoot();
                return instance;
            }
        }

        public Device MachineDetail { get; set; }
    }
}
