using System.Collections.Generic;
using System.Linq;
using EvdaVex.GlobalValues;
using EvdaVex.GlobalValues.DataModel;
using EvdaVex.GlobalValues.JSONModels;
using EvdaVex.TorleLixBase;
using Newtonsoft.Json;
using Xunit;
using static EvdaVex.GlobalValues.Enumerations;

namespace DortaTec.Tests
{
    public class JsonModelTests
    {
        private const string FacilitiesAnswer = "{\"status\":0,\"facilities\":[" +
            "{\"serverName\":\"KBOX-2\",\"serverState\":0,\"customerName\":\"Zeta\",\"machineList\":[]}," +
            "{\"serverName\":\"KBOX-1\",\"serverState\":1,\"customerName\":\"Alpha\",\"machineList\":[]}]}";

        [Fact]
        public void FacilitiesAnswerIsSortedByCustomerAndTheOnlineFilterHidesOfflineBoxes()
        {
            Phone.Run(() =>
            {
                RootStatusBase<FacilitiesRoot>.ImportData(JsonConvert.DeserializeObject<FacilitiesRoot>(FacilitiesAnswer));

                Settings.Instance.SetValue("Filter.IsFilterOnlineBox", false);
                Assert.Equal(StatusCode.Ok, FacilitiesRoot.Instance.Status);
                Assert.Equal(new[] { "Alpha", "Zeta" }, FacilitiesRoot.Instance.FilteredFacilities.Select(f => f.CustomerName));

                Settings.Instance.SetValue("Filter.IsFilterOnlineBox", true);
                Assert.Equal(new[] { "KBOX-1" }, FacilitiesRoot.Instance.FilteredFacilities.Select(f => f.ServerName));
                Settings.Instance.SetValue("Filter.IsFilterOnlineBox", false);
            });
        }

        [Fact]
        public void ServerUriJoinsTheParametersInTheirOrder()
        {
            Phone.Run(() =>
            {
                string body = WebRequesterFactory.DefaultWebRequester.CreateServerUri(new Dictionary<string, string> { { "user", "anna" }, { "password", "x" }, { "language", "de" } });

                Assert.Equal("user=anna&password=x&language=de", body);
            });
        }
    }
}
