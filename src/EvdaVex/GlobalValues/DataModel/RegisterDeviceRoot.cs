/*
 * Shared device-registration result with the inherited status and sent flag, reached through
 * Instance or replaced with ImportData.
 */
using EvdaVex.GlobalValues.JSONModels;
using Newtonsoft.Json;

namespace EvdaVex.GlobalValues.DataModel
{
    public class RegisterDeviceRoot : RootSentBase<RegisterDeviceRoot>
    {
        private RegisterDeviceRoot() { }

        public static RegisterDeviceRoot Instance
        {
            get
            {
                if (instance == null)
                    instance = new RegisterDeviceRoot();
                return instance;
            }
        }
    }
}
