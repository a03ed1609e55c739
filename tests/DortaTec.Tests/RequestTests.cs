/*
 * Tests the service requests: the list of all requests, the form for a new request, attachments,
 * comments and finishing, each checked against what the backend then holds. The helpers build on
 * each other. CreateOnServer logs in to the backend directly and creates a request for Press B.
 * OpenRequestTab logs the phone in and swipes to the device's request tab. OpenServerRequest joins
 * the two and opens the new request by its contact name. ServerRequest reads the backend's dump,
 * so the checks see what the app sent and not only what it shows.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using SkiaSharp;
using Xunit;

namespace DortaTec.Tests
{
    public class RequestTests
    {
        /// <summary>
        /// Collects the machines of every facility, keeps those with the given machine id and
        /// returns the last of their requests that matches the predicate, or null if none does.
        /// </summary>
        private static JsonObject ServerRequest(Func<JsonObject, bool> which, string machine = "203457") => JsonNode.Parse(Phone.Backend.Dump())["facilities"].AsArray()
            .SelectMany(f => f["machineList"].AsArray()).Where(m => (string)m["machineId"] == machine)
            .SelectMany(d => d["requests"].AsArray()).Cast<JsonObject>().LastOrDefault(which);

        /// <summary>Creates an open request for Press B on the server, as another user of the backend would.</summary>
        private static string CreateOnServer(string contact)
        {
            Phone.StartServer();
            // The login parameters are the test user, the password and 'en' for every other name;
            // the session in the answer authorizes the newrequest call that follows.
            string session = (string)JsonNode.Parse(Phone.Backend.Handle("login", n => n == "user" ? "anna" : n == "password" ? "Anna-2026" : "en"))["session"];
            string answer = Phone.Backend.Handle("newrequest", name => name switch
            {
                "session" => session,
                "machine" => "203457",
                "requester_name" => contact,
                "requester_telephone" => "1",
                "machine_state" => "4",
                "error_symptoms" => "Test",
                _ => null,
            });
            // The backend's answer carries the new request's id, which the tests use to find the
            // request again in the dump.
            return (string)JsonNode.Parse(answer)["id"];
        }

        /// <summary>A 1200 x 900 picture for the phone's camera and gallery.</summary>
        internal static string Picture()
        {
            // A GUID in the name keeps tests from sharing one file, and the dortatec-picture-
            // prefix is the text the profile test waits for on screen.
            string path = Path.Combine(Path.GetTempPath(), "dortatec-picture-" + Guid.NewGuid().ToString("N") + ".png");
            // The bitmap's pixels are never set; only its 1200 x 900 size counts, for the scaling
            // check in the attachment test.
            using (var bitmap = new SKBitmap(1200, 900))
            using (var image = SKImage.FromBitmap(bitmap))
            using (var data = image.Encode(SKEncodedImageFormat.Png, 100))
            using (var file = File.Create(path))
            {
                data.SaveTo(file);
            }
            return path;
        }

        private static void OpenRequestTab(PhoneProcess phone, string machine = "Press B")
        {
            phone.LogIn();
            phone.Tap(machine, "Cycle time");
            phone.Do("swipe left");
            phone.Do("swipe left");
            // The tab reads the requests again when it is shown; the end of that read closes any dialog.
            phone.WaitForAnswers("requests", 2);
            // The request that was already on the backend for Press B shows that the list has
            // loaded.
            phone.WaitFor("Max Mustermann");
        }

        /// <summary>Creates an open request on the server and opens it from the device's request tab.</summary>
        private static string OpenServerRequest(PhoneProcess phone, string contact)
        {
            string id = CreateOnServer(contact);
            OpenRequestTab(phone);
            // The contact name is the row's text, so each test passes a name of its own and
            // selects only its own request.
            phone.Do("select", contact);
            phone.WaitFor("<Finish>");
            return id;
        }

        /// <summary>Finishes the opened request with a note.</summary>
        private static void SendFinish(PhoneProcess phone, double seconds)
        {
            phone.Do("tap", "<Finish>");
            // Find locates the empty editor by its placeholder text, and the note is typed into
            // it.
            phone.Do("type " + phone.Find("editor: <Please enter a text>") + " Dichtung getauscht", 0);
            // The caller sets the wait after Send: 0 so that a failure message is caught while it
            // shows, 4 so that the tab can reload.
            phone.Do("tap", "Send", seconds);
        }

        private static void OpenNewRequest(PhoneProcess phone)
        {
            OpenRequestTab(phone);
            // The Add attachment button shows that the form is open.
            phone.Tap("<New request>", "Add attachment");
        }

        [Fact]
        public void AllRequestsListsTheOpenRequestsOfEveryMachineWithCustomerAndServer()
        {
            using var phone = new PhoneProcess();
            phone.LogIn();
            phone.Do("menu");
            phone.Do("select", "Requests ·");

            string list = phone.WaitFor("Press E");
            Assert.Contains("Beispiel AG - ANTBOX-2002 · Press C · E-MAC 100 · 310001", list);
            Assert.Contains("Beispiel AG - ANTBOX-2002 · Press E · DUO 3000 · 310002", list);
            Assert.Contains("Musterkunde GmbH - KBOX-1001 · Press B · DUO 5000 · 203457", list);
        }

        [Fact]
        public void ARequestOpensFromTheListOnlyWithContractAndAllReleases()
        {
            using var phone = new PhoneProcess();
            phone.LogIn();
            phone.Do("menu");
            phone.Do("select", "Requests ·");
            phone.WaitFor("Press E");

            // Press C has no service contract and Press E lacks releases, so each one shows its
            // message instead of the form; the 5.5 s waits let each message pass before the next
            // row is selected.
            phone.Do("select", "Press C", 0);
            phone.WaitFor("There is no service contract for this device.");
            phone.Do("wait 5.5", 0);
            phone.Do("select", "Press E", 0);
            phone.WaitFor("Not all releases are given for this device.");
            phone.Do("wait 5.5", 0);

            phone.Do("select", "Press B");
            string form = phone.WaitFor("<Comment>");
            Assert.Contains("<Finish>", form);
        }

        [Fact]
        public void ANewRequestIsSentWithTheFormAndShowsInTheDeviceList()
        {
            using var phone = new PhoneProcess();
            OpenNewRequest(phone);

            phone.Do("type", "<Contact*>");
            phone.Do("type " + phone.Find("<Contact*>") + " Jörg Müller", 0);
            phone.Do("type " + phone.Find("<Phone*>") + " +49 170 1", 0);
            // Picker entry 1 is sent to the backend as stateDescr "2" and shown in the list as
            // Impaired production.
            phone.Do("pick " + phone.Find("picker:") + " 1", 0);
            // The description mixes &, +, =, / and % with umlauts, so the form encoding must keep
            // every character; the app adds ' *sent from App' at the end.
            phone.Do("type " + phone.Find("<Error description*>") + " Hydraulik leckt & Öl: 5+5=10 / 100% sicher", 0);
            phone.Do("type " + phone.Find("<Actions taken>") + " Maschine gestoppt", 0);
            phone.Tap("<Send>", "Your request has been sent.");

            var sent = ServerRequest(r => (string)r["contactName"] == "Jörg Müller");
            Assert.Equal("+49 170 1", (string)sent["contactData"]);
            Assert.Equal("2", (string)sent["stateDescr"]);
            Assert.Equal("Hydraulik leckt & Öl: 5+5=10 / 100% sicher *sent from App", (string)sent["errorDescr"]);
            Assert.Equal("Maschine gestoppt", (string)sent["actionDescr"]);
            // OK closes the confirmation, and the request tab then shows the new row.
            phone.Do("tap", "(OK)", 2);
            Assert.Contains("Impaired production · Jörg Müller", phone.WaitFor("Jörg Müller"));
        }

        [Fact]
        public void AnIncompleteRequestIsNotSentAndShowsTheMistake()
        {
            using var phone = new PhoneProcess();
            OpenNewRequest(phone);
            // The dump taken before the tap is compared with one taken after, so any change on the
            // backend fails the test.
            string before = Phone.Backend.Dump();

            // The mistake shows for 3 s, so the screen right after the tap is looked at first.
            phone.Do("tap", "<Send>", 0);

            phone.WaitFor("Please fill in all required fields.");
            Assert.Equal(before, Phone.Backend.Dump());
        }

        [Fact]
        public void TheFormsValidationBordersAreDrawnByTheCustomRenderers()
        {
            Phone.Start();

            // GetHandlerType gives the renderer registered for each custom view, which must be the
            // Android renderer that draws its border.
            Assert.Equal(typeof(DortaTec.Renderer.Droid.CustomEditorRenderer), Xamarin.Forms.Internals.Registrar.Registered.GetHandlerType(typeof(DortaTec.Views.CustomEditor)));
            Assert.Equal(typeof(DortaTec.Renderer.Droid.CustomPickerRenderer), Xamarin.Forms.Internals.Registrar.Registered.GetHandlerType(typeof(DortaTec.Views.CustomPicker)));
        }

        [Fact]
        public void APhotoIsAttachedScaledToJpegAndKeptWithTheRequest()
        {
            using var phone = new PhoneProcess("--picture", Picture());
            OpenNewRequest(phone);

            phone.Tap("Add attachment", "Take photo");
            string attached = phone.Tap("Take photo", ".jpg · ");
            // A taken photo is listed by name, date and size in KB, and the camera placeholder
            // icon is gone.
            Assert.Matches(@"EC\d+_\d+\.jpg · \d+/\d+/\d+ · \d+ KB", attached);
            Assert.DoesNotContain("(tap si_action_image_camera.png)", attached);
            // A second picture from the gallery does not keep the request from being sent.
            phone.Tap("Only one attachment", "Choose photo");
            phone.Tap("Choose photo", ".png · ");

            phone.Do("type " + phone.Find("<Contact*>") + " Photo Sender", 0);
            phone.Do("type " + phone.Find("<Phone*>") + " 1", 0);
            phone.Do("pick " + phone.Find("picker:") + " 3", 0);
            phone.Do("type " + phone.Find("<Error description*>") + " See photo", 0);
            phone.Tap("<Send>", "Your request has been sent.");

            // Single fails unless exactly one attachment reached the backend, although a second
            // picture was chosen.
            var attachment = ServerRequest(r => (string)r["contactName"] == "Photo Sender")["attachments"].AsArray().Single();
            Assert.EndsWith(".jpg", (string)attachment["name"]);
            byte[] jpeg = Convert.FromBase64String((string)attachment["data"]);
            // 0xFF 0xD8 is the start marker of every JPEG, so the camera's PNG was sent converted.
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, jpeg.Take(2));
            using var sent = SKBitmap.Decode(jpeg);
            // The 1200 x 900 picture is sent scaled down so that its longer side is 700 pixels.
            Assert.Equal(700, Math.Max(sent.Width, sent.Height));
        }

        [Fact]
        public void ARemovedAttachmentStaysRemoved()
        {
            using var phone = new PhoneProcess("--picture", Picture());
            OpenNewRequest(phone);
            phone.Tap("Add attachment", "Take photo");
            phone.Tap("Take photo", ".jpg · ");

            string row = phone.Do("select", ".jpg · ", 1).Split('\n').Single(l => l.Contains(".jpg · "));
            // The text between the row's last '[' and last ']' is the reference of its remove
            // button; for a row ending in 'x [12]' it gives '12'.
            string bin = row.Substring(row.LastIndexOf('[') + 1, row.LastIndexOf(']') - row.LastIndexOf('[') - 1);
            string removed = phone.Do("tap " + bin, 1);
            Assert.DoesNotContain(".jpg · ", removed);
            Assert.Contains("Add attachment", removed);

            phone.Tap("Add attachment", "Take photo");
            // Cancelling the picker after a removal adds nothing back.
            Assert.DoesNotContain(".jpg · ", phone.Do("tap", "(Cancel)", 1));
        }

        [Fact]
        public void AnOpenedRequestShowsItsDataAndCommentsReadOnly()
        {
            using var phone = new PhoneProcess();
            OpenRequestTab(phone);

            phone.Do("select", "Max Mustermann");
            string form = phone.WaitFor("editor: Max Mustermann");

            Assert.Contains("editor: Max Mustermann", form);
            Assert.Contains("editor: +49 170 1234567", form);
            Assert.Contains("editor: Machine down", form);
            // The ' *sent from App' suffix belongs to the stored description and is shown as it
            // stands.
            Assert.Contains("editor: Machine stops during injection *sent from App", form);
            Assert.Contains("Service Hotline · Technician informed", form);
            Assert.Contains("<Comment>", form);
            // An opened request has no Send button, so its data cannot be edited; it can only be
            // commented on or finished.
            Assert.DoesNotContain("<Send>", form);
        }

        [Fact]
        public void ACommentIsAddedToTheHistoryAndAnEmptyOneIsNotSent()
        {
            using var phone = new PhoneProcess();
            string id = OpenServerRequest(phone, "Carl Comment");

            phone.Do("tap", "<Comment>");
            phone.Do("tap", "Send", 2);
            // Sending an empty comment leaves the backend's comment list empty.
            Assert.Empty(ServerRequest(r => (string)r["id"] == id)["comments"].AsArray());

            phone.Do("tap", "<Comment>");
            phone.Do("type " + phone.Find("editor: <Comment>") + " Teil bestellt, IGNORE nicht", 0);
            // The history line shows the logged-in user's name followed by the comment text.
            phone.Tap("Send", "Anna Berger · Teil bestellt, IGNORE nicht");
            Assert.Equal("Teil bestellt, IGNORE nicht", (string)ServerRequest(r => (string)r["id"] == id)["comments"][0]["data"]);
        }

        [Fact]
        public void AFinishTheServerRefusesKeepsTheRequestOpenAndShowsTheFailure()
        {
            using var phone = new PhoneProcess();
            string id = OpenServerRequest(phone, "Rita Refused");

            // The backend restarted: the app's session is gone.
            Phone.Backend.EndSessions();
            // A wait of 0 lets the failure message be read while it is still shown.
            SendFinish(phone, 0);

            Assert.Contains("<Finish>", phone.WaitFor("could not be sent"));
            // A missing finished flag counts as not finished, so the request stays open on the
            // server.
            Assert.False((bool?)ServerRequest(r => (string)r["id"] == id)["finished"] ?? false);
        }

        [Fact]
        public void AFinishedRequestLeavesTheDeviceListAndAllRequests()
        {
            using var phone = new PhoneProcess();
            string id = OpenServerRequest(phone, "Fiona Finish");
            SendFinish(phone, 4);

            Assert.DoesNotContain("Fiona Finish", phone.WaitFor("Max Mustermann"));
            Assert.True((bool)ServerRequest(r => (string)r["id"] == id)["finished"]);
            Assert.Equal("Dichtung getauscht", (string)ServerRequest(r => (string)r["id"] == id)["finishNotes"]);

            phone.Do("menu");
            phone.Do("select", "Requests ·");
            // The all-requests list must show as many Press B rows as the backend has open
            // requests for that machine, so the finished request is gone from this list too.
            Assert.Equal(JsonNode.Parse(Phone.Backend.Dump())["facilities"][0]["machineList"][1]["requests"].AsArray().Count(r => !((bool?)r["finished"] ?? false)),
                phone.WaitFor("Press E").Split('\n').Count(l => l.Contains("· Press B ·")));
        }
    }
}
