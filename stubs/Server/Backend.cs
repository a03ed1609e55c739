// Stand-in for the app's backend: keeps users, sessions, facilities with their machines and
// sub-devices, alarms, service requests with comments and attachments, and push registrations,
// seeded from data.json and changed by the calls. Answers each request key as the client reads it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Server
{
    public class Backend
    {
        private class Session
        {
            public string User;
            public string Language;
            public DateTime LastSeen;
        }

        private readonly object sync = new object();
        private readonly JsonObject data;
        private readonly TimeSpan sessionLifetime;
        private readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();

        public Backend(string json, TimeSpan sessionLifetime)
        {
            data = JsonNode.Parse(json).AsObject();
            data.TryAdd("registrations", new JsonArray());
            this.sessionLifetime = sessionLifetime;
        }

        /// <summary>Ends every session, as the backend does when it restarts.</summary>
        public void EndSessions()
        {
            lock (sync)
            {
                sessions.Clear();
            }
        }

        /// <summary>The backend's data as it stands now.</summary>
        public string Dump()
        {
            lock (sync)
            {
                return data.ToJsonString();
            }
        }

        public string Handle(string key, Func<string, string> form)
        {
            lock (sync)
            {
                string answer = HandleLocked(key, form);
                // The client throws away any answer holding these words, so user text keeps them escaped.
                return answer.Replace("IGNORE", "IGNOR\\u0045")
                    .Replace("(500) Server Error", "(500)\\u0020Server Error")
                    .Replace("(400) Bad Request", "(400)\\u0020Bad Request")
                    .Replace("Error: SecureChannelFailure", "Error:\\u0020SecureChannelFailure");
            }
        }

        private string HandleLocked(string key, Func<string, string> form)
        {
            switch (key)
            {
                case "version":
                    return "{\"status\":0,\"version\":\"1\"}";
                case "login":
                    return Login(form("user"), form("password"), form("language"));
                case "logout":
                    sessions.Remove(form("session") ?? string.Empty);
                    return "{\"status\":0}";
            }
            Session session = Find(form("session"));
            string user = session?.User;
            switch (key)
            {
                case "facilities":
                    if (session == null)
                    {
                        return "{\"status\":3}";
                    }
                    var facilities = new JsonArray();
                    foreach (JsonObject facility in Facilities(user))
                    {
                        var copy = new JsonObject();
                        foreach (var property in facility)
                        {
                            copy[property.Key] = property.Key == "machineList"
                                ? new JsonArray(property.Value.AsArray().Select(m => (JsonNode)Shown((JsonObject)m)).ToArray())
                                : property.Value.DeepClone();
                        }
                        facilities.Add(copy);
                    }
                    return new JsonObject { ["status"] = 0, ["facilities"] = facilities }.ToJsonString();
                case "machine":
                case "device":
                    if (session == null)
                    {
                        return "{\"status\":3}";
                    }
                    var device = FindDevice(user, form(key));
                    if (device == null)
                    {
                        return "{\"status\":4}";
                    }
                    var answer = new JsonObject { ["status"] = 0 };
                    foreach (var property in Shown(device))
                    {
                        answer[property.Key] = property.Value.DeepClone();
                    }
                    return answer.ToJsonString();
                case "alarms":
                case "requests":
                    // The client cuts the list out between a fixed head and a tail of exactly 14 characters.
                    var owner = session == null ? null : FindDevice(user, form("machine"));
                    int status = session == null ? 3 : owner == null ? 4 : 0;
                    JsonArray list = owner == null ? new JsonArray() : key == "alarms" ? (JsonArray)owner["alarms"]?.DeepClone() ?? new JsonArray() : OpenRequests(owner);
                    return "{\"" + key + "\":" + list.ToJsonString() + ",\"status\":" + status + "}\r\n";
                case "newrequest":
                    return session == null ? "{\"status\":3,\"sent\":false}" : NewRequest(user, form);
                case "addcomment":
                    return session == null ? "{\"status\":3,\"sent\":false}" : AddComment(user, form("requestid"), form("comment"));
                case "finishrequest":
                    return session == null ? "{\"status\":3,\"sent\":false}" : Finish(user, form("requestid"), form("notes"));
                case "installation":
                    return session == null ? "{\"status\":3,\"sent\":false}" : Install(user, form("oldregid") ?? string.Empty, form("newregid") ?? string.Empty, form("platform"));
                case "updatepn":
                    return session == null ? "{\"status\":3,\"sent\":false}" : UpdatePush(user, form("regid") ?? string.Empty, form("breakdown"), form("alarms"), form("sr"));
                default:
                    return "{\"status\":2}";
            }
        }

        private string Login(string user, string password, string language)
        {
            var account = Users().FirstOrDefault(u => (string)u["user"] == user && (string)u["password"] == password);
            if (account == null)
            {
                return "{\"status\":2,\"session\":\"\"}";
            }
            string id = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
            sessions[id] = new Session { User = user, Language = language, LastSeen = DateTime.UtcNow };
            return new JsonObject { ["status"] = 0, ["session"] = id }.ToJsonString();
        }

        private Session Find(string id)
        {
            if (id == null || !sessions.TryGetValue(id, out Session session))
            {
                return null;
            }
            if (DateTime.UtcNow - session.LastSeen > sessionLifetime)
            {
                sessions.Remove(id);
                return null;
            }
            session.LastSeen = DateTime.UtcNow;
            return session;
        }

        private IEnumerable<JsonObject> Users() => data["users"].AsArray().Cast<JsonObject>();

        private string DisplayName(string user) => (string)Users().First(u => (string)u["user"] == user)["name"];

        private IEnumerable<JsonObject> Facilities(string user)
        {
            var allowed = Users().First(u => (string)u["user"] == user)["facilities"].AsArray().Select(f => (string)f).ToList();
            return data["facilities"].AsArray().Cast<JsonObject>().Where(f => allowed.Contains((string)f["serverName"]));
        }

        private static IEnumerable<JsonObject> WithSubDevices(JsonObject device)
        {
            yield return device;
            foreach (JsonObject sub in device["deviceList"]?.AsArray() ?? new JsonArray())
            {
                foreach (var inner in WithSubDevices(sub))
                {
                    yield return inner;
                }
            }
        }

        private IEnumerable<(JsonObject Facility, JsonObject Device)> Devices(string user) =>
            Facilities(user).SelectMany(f => f["machineList"].AsArray().Cast<JsonObject>().SelectMany(WithSubDevices).Select(d => (f, d)));

        private static string Id(JsonObject device) => (string)(device["machineId"] ?? device["deviceId"]);

        private JsonObject FindDevice(string user, string id) => Devices(user).FirstOrDefault(d => Id(d.Device) == id).Device;

        private static bool IsOpen(JsonNode request) => !(bool?)request["finished"] ?? true;

        /// <summary>A request as the client reads it: no attachments, nothing of the finish.</summary>
        private static JsonObject ShownRequest(JsonObject request)
        {
            var copy = new JsonObject();
            foreach (var property in request.Where(p => p.Key != "attachments" && p.Key != "finished"))
            {
                copy[property.Key] = property.Value?.DeepClone();
            }
            return copy;
        }

        private static JsonArray OpenRequests(JsonObject device) =>
            new JsonArray(device["requests"].AsArray().Where(IsOpen).Select(r => (JsonNode)ShownRequest((JsonObject)r)).ToArray());

        /// <summary>A device as the client reads it: templateId first, only open requests.</summary>
        private static JsonObject Shown(JsonObject device)
        {
            var copy = new JsonObject();
            foreach (var property in device)
            {
                switch (property.Key)
                {
                    case "requests":
                        copy["requests"] = OpenRequests(device);
                        break;
                    case "deviceList":
                        copy["deviceList"] = new JsonArray(property.Value.AsArray().Select(d => (JsonNode)Shown((JsonObject)d)).ToArray());
                        break;
                    default:
                        copy[property.Key] = property.Value?.DeepClone();
                        break;
                }
            }
            return copy;
        }

        private JsonObject FindRequest(string user, string id) =>
            Devices(user).SelectMany(d => d.Device["requests"].AsArray().Cast<JsonObject>()).FirstOrDefault(r => (string)r["id"] == id);

        private static long Now() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        private string NewRequest(string user, Func<string, string> form)
        {
            var found = Devices(user).FirstOrDefault(d => Id(d.Device) == form("machine"));
            if (found.Device == null)
            {
                return "{\"status\":2,\"sent\":false}";
            }
            long next = 100001 + data["facilities"].AsArray().Cast<JsonObject>()
                .SelectMany(f => f["machineList"].AsArray().Cast<JsonObject>().SelectMany(WithSubDevices))
                .SelectMany(d => d["requests"].AsArray()).Count();
            var request = new JsonObject
            {
                ["id"] = next.ToString(),
                ["state"] = (int?)found.Facility["serverState"] == 1 ? 1 : 3,
                ["starttime"] = Now(),
                ["contactName"] = form("requester_name") ?? string.Empty,
                ["contactData"] = form("requester_telephone") ?? string.Empty,
                ["stateDescr"] = form("machine_state") ?? string.Empty,
                ["errorDescr"] = form("error_symptoms") ?? string.Empty,
                ["actionDescr"] = form("counteractive_measures") ?? string.Empty,
                ["comments"] = new JsonArray(),
                ["attachments"] = new JsonArray(),
            };
            if (!string.IsNullOrEmpty(form("attach_name")))
            {
                request["attachments"].AsArray().Add(new JsonObject { ["name"] = form("attach_name"), ["data"] = form("attach_data") ?? string.Empty });
            }
            found.Device["requests"].AsArray().Add(request);
            return new JsonObject { ["status"] = 0, ["sent"] = true, ["id"] = next.ToString() }.ToJsonString();
        }

        private string AddComment(string user, string requestId, string text)
        {
            var request = FindRequest(user, requestId);
            if (request == null || string.IsNullOrEmpty(text))
            {
                return "{\"status\":2,\"sent\":false}";
            }
            var comments = request["comments"].AsArray();
            string name = DisplayName(user);
            // The client sends a comment a second time after an error; the same words within seconds are one comment.
            var last = comments.LastOrDefault();
            if (last == null || (string)last["data"] != text || (string)last["user"] != name || Now() - (long)last["time"] > 10000)
            {
                comments.Add(new JsonObject { ["time"] = Now(), ["user"] = name, ["data"] = text });
            }
            int state = (int)request["state"];
            if (state >= 1 && state <= 3)
            {
                request["state"] = state + 3;
            }
            return "{\"status\":0,\"sent\":true}";
        }

        private string Finish(string user, string requestId, string notes)
        {
            var request = FindRequest(user, requestId);
            if (request == null)
            {
                return "{\"status\":2,\"sent\":false}";
            }
            request["finished"] = true;
            request["finishNotes"] = notes ?? string.Empty;
            request["finishedBy"] = DisplayName(user);
            request["finishTime"] = Now();
            return "{\"status\":0,\"sent\":true}";
        }

        private string Install(string user, string oldId, string newId, string platform)
        {
            var registrations = data["registrations"].AsArray();
            var old = registrations.Cast<JsonObject>().FirstOrDefault(r => (string)r["regid"] == oldId);
            if (oldId.Length > 0 && old == null)
            {
                return "{\"status\":2,\"sent\":false}";
            }
            if (newId.Length == 0)
            {
                return "{\"status\":0,\"sent\":false}";
            }
            var registration = old ?? registrations.Cast<JsonObject>().FirstOrDefault(r => (string)r["regid"] == newId);
            if (registration == null)
            {
                registration = new JsonObject { ["breakdown"] = false, ["alarms"] = false, ["sr"] = false };
                registrations.Add(registration);
            }
            registration["regid"] = newId;
            registration["platform"] = platform;
            registration["user"] = user;
            return "{\"status\":0,\"sent\":true}";
        }

        private string UpdatePush(string user, string regId, string breakdown, string alarms, string serviceRequests)
        {
            if (regId.Length == 0)
            {
                return "{\"status\":4,\"sent\":false}";
            }
            var registrations = data["registrations"].AsArray();
            var registration = registrations.Cast<JsonObject>().FirstOrDefault(r => (string)r["regid"] == regId);
            if (registration == null)
            {
                registration = new JsonObject { ["regid"] = regId };
                registrations.Add(registration);
            }
            registration["user"] = user;
            registration["breakdown"] = bool.TryParse(breakdown, out bool b) && b;
            registration["alarms"] = bool.TryParse(alarms, out bool a) && a;
            registration["sr"] = bool.TryParse(serviceRequests, out bool s) && s;
            return "{\"status\":0,\"sent\":true}";
        }
    }
}
