/*
 * Shared logout response that carries only the inherited status code; Instance creates it on first
 * read unless ImportData has stored one.
 */
using EvdaVex.GlobalValues.JSONModels;
using Newtonsoft.Json;

namespace EvdaVex.GlobalValues.DataModel
{
    public class LogoutRoot : RootStatusBase<LogoutRoot>
    {
        private LogoutRoot() { }

        public static LogoutRoot Instance
        {
            get
            {
                if (instance == null)
                    instance = new LogoutRoot();
                return instance;
            }
        }
    }
}
