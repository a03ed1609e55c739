/*
 * Shared part-number update result with the inherited status and sent flag, reached through
 * Instance or replaced with ImportData.
 */
using EvdaVex.GlobalValues.JSONModels;
using Newtonsoft.Json;

namespace EvdaVex.GlobalValues.DataModel
{
    public class UpdatePnRoot : RootSentBase<UpdatePnRoot>
    {
        private UpdatePnRoot() { }

        public static UpdatePnRoot Instance
        {
            get
            {
                if (instance == null)
                    instance = new UpdatePnRoot();
                return instance;
            }
        }
    }
}
