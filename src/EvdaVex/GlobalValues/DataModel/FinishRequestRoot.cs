/*
 * Finish-request result with status and sent flag, built through its public constructor.
 */
using EvdaVex.GlobalValues.JSONModels;
using Newtonsoft.Json;

namespace EvdaVex.GlobalValues.DataModel
{
    public class FinishRequestRoot : RootSentBase<FinishRequestRoot>
    {
        public FinishRequestRoot() { }
    }
}
