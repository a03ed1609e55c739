/*
 * Checks the app's JSON models and helpers directly, without the phone's screen. Each test runs
 * its code through Phone.Run, deserializes a server answer with Newtonsoft.Json and asserts on the
 * properties that the models compute from it. The filter setting the first test changes is global,
 * so that test sets it back to false before it ends.
 */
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
        /// <summary>
        /// Two boxes, with Zeta listed before Alpha and serverState 0 and 1; the test expects the
        /// online filter to keep only KBOX-1, the box with state 1.
        /// </summary>
        private const string FacilitiesAnswer = "{\"status\":0,\"facilities\":[" +
            "{\"serverName\":\"KBOX-2\",\"serverState\":0,\"customerName\":\"Zeta\",\"machineList\":[]}," +
            "{\"serverName\":\"KBOX-1\",\"serverState\":1,\"customerName\":\"Alpha\",\"machineList\":[]}]}";

        [Fact]
        public void FacilitiesAnswerIsSortedByCustomerAndTheOnlineFilterHidesOfflineBoxes()
        {
            Phone.Run(() =>
            {
                // ImportData loads the parsed answer into FacilitiesRoot.Instance, and
                // FilteredFacilities is read from that instance.
                RootStatusBase<FacilitiesRoot>.ImportData(JsonConvert.DeserializeObject<FacilitiesRoot>(FacilitiesAnswer));

                Settings.Instance.SetValue("Filter.IsFilterOnlineBox", false);
                Assert.Equal(StatusCode.Ok, FacilitiesRoot.Instance.Status);
                // Alpha comes first although the answer lists Zeta first, because the filtered
                // list is ordered by customer name.
                Assert.Equal(new[] { "Alpha", "Zeta" }, FacilitiesRoot.Instance.FilteredFacilities.Select(f => f.CustomerName));

                Settings.Instance.SetValue("Filter.IsFilterOnlineBox", true);
                Assert.Equal(new[] { "KBOX-1" }, FacilitiesRoot.Instance.FilteredFacilities.Select(f => f.ServerName));
                // Setting the filter back keeps this global setting from changing the results of
                // the tests that run later.
                Settings.Instance.SetValue("Filter.IsFilterOnlineBox", false);
            });
        }

        [Fact]
        public void ARequestGetsItsIconLayoutAndItsCommentsWithoutTimeTheirText()
        {
            Phone.Run(() =>
            {
                var request = JsonConvert.DeserializeObject<Request>("{\"id\":\"7\",\"state\":0,\"starttime\":1717920000000," +
                    "\"comments\":[{\"user\":\"Hotline\",\"data\":\"Called back\"}]}");

                Assert.Equal(60, request.IconStackHeight);
                // The comment has no time, so its shown date is DateTime.MinValue formatted with
                // the current culture.
                Assert.Equal(System.DateTime.MinValue.ToString(string.Empty, System.Globalization.CultureInfo.CurrentCulture), request.Comments[0].DateTimeValue);
            });
        }

        [Fact]
        public void AFlexsealGetsItsOwnPicturesAndAMachineWithoutProductionNoStatePicture()
        {
            Phone.Run(() =>
            {
                var device = JsonConvert.DeserializeObject<EvdaVex.GlobalValues.JSONModels.Device>("{\"templateId\":\"MACHINE_F\",\"machineId\":\"500\",\"machineName\":\"Press F\"," +
                    "\"machineType\":\"FLEXSEAL 50\",\"complianceState\":3,\"contractState\":1}");

                // Image and ProductionStateImage are FileImageSource objects here, so the cast
                // gives their file names.
                Assert.Equal("flexseal.png", ((Xamarin.Forms.FileImageSource)device.Image).File);
                Assert.Equal("zenvarel_flexseal.png", device.DetailImage);
                // A machine without production data gets an empty file name for its state picture.
                Assert.Equal(string.Empty, ((Xamarin.Forms.FileImageSource)device.ProductionStateImage).File);
            });
        }

        [Fact]
        public void ServerUriJoinsTheParametersInTheirOrder()
        {
            Phone.Run(() =>
            {
                string body = WebRequesterFactory.DefaultWebRequester.CreateServerUri(new Dictionary<string, string> { { "user", "anna" }, { "password", "x" }, { "language", "de" } });

                // The pairs are joined as name=value with '&' in the order they were added to the
                // dictionary.
                Assert.Equal("user=anna&password=x&language=de", body);
            });
        }
    }
}
