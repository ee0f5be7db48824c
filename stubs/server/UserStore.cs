// Stand-in for the Fennelin device catalog server (README: stubs/server): its users, kept in
// users.json of the data folder. A registration or a password reset waits for the code written to
// the log ("confirmation code for <email>: <code>"); sign-in and both confirmations open a session
// whose key the answer sets as a cookie.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DalbeDex.StubServer
{
    public class UserStore
    {
        private readonly CatalogServer _server;
        private readonly string _cookie;
        private readonly Random _random = new Random();

        public UserStore(CatalogServer server, string cookie)
        {
            _server = server;
            _cookie = cookie;
        }

        public object Route(HttpListenerRequest request, HttpListenerResponse response, string route)
        {
            var users = Load();
            JObject user;
            switch (route)
            {
                case "GET users/current":
                    // An unknown session is answered with a user without id.
                    user = GetCurrent(request, users);
                    return user == null ? new JObject() : ToDto(user);

                case "GET users/current/devices":
                    RequireCurrent(request, users);
                    return new JObject { ["devices"] = new JArray(_server.GetDevices().Where(device => (bool?)device["default"] == true).Select(device => new JObject { ["id"] = device["id"] })) };

                case "PUT users/current":
                    user = RequireCurrent(request, users);
                    var settings = CatalogServer.ReadBody(request);
                    SetReference(user, settings, "locale_id", "locales.json");
                    SetReference(user, settings, "measurement_id", "measurements.json");
                    if (!string.IsNullOrEmpty((string)settings["password"]))
                        user["password"] = Hash((string)settings["password"]);
                    Save(users);
                    return new JObject { ["ok"] = true };

                case "PUT users/current/icon":
                    user = RequireCurrent(request, users);
                    var id = "user-" + user["id"] + "-icon-" + DateTime.UtcNow.Ticks;
                    File.WriteAllBytes(_server.GetPath("files", id), ReadMultipartFile(request));
                    if ((string)user["icon"] != null)
                        File.Delete(_server.GetPath("files", (string)user["icon"]));
                    user["icon"] = id;
                    Save(users);
                    return _server.GetFile(id);

                case "POST users/login":
                    var login = CatalogServer.ReadBody(request);
                    user = Registered(users).FirstOrDefault(item => Same(item["login"], login["login"]) || Same(item["email"], login["login"]));
                    if (user == null || (string)user["password"] != Hash((string)login["password"]))
                        throw new HttpError(401, "Wrong login or password");
                    return OpenSession(response, users, user);

                case "POST users/register":
                    var register = CatalogServer.ReadBody(request);
                    if (string.IsNullOrEmpty((string)register["login"]) || string.IsNullOrEmpty((string)register["email"]))
                        throw new HttpError(400, "Login and e-mail are required");
                    if (Registered(users).Any(item => Same(item["login"], register["login"])))
                        throw new HttpError(409, "The login is taken");
                    if (Registered(users).Any(item => Same(item["email"], register["email"])))
                        throw new HttpError(409, "The e-mail is already registered");
                    users.Where(item => item["id"] == null && Same(item["email"], register["email"])).ToList().ForEach(item => item.Remove());
                    var locale = _server.FindById("locales.json", request.Headers["locale-id"]) ?? (JObject)_server.ReadJson("locales.json")[0];
                    users.Add(new JObject
                    {
                        ["login"] = register["login"],
                        ["email"] = register["email"],
                        ["password"] = Hash((string)register["password"]),
                        ["locale_id"] = locale["id"],
                        ["measurement_id"] = _server.ReadJson("measurements.json")[0]["id"],
                        ["sessions"] = new JArray()
                    });
                    return SendCode(users, (JObject)users.Last);

                case "POST users/register/confirm":
                    var registerConfirm = CatalogServer.ReadBody(request);
                    user = FindByCode(users.Children<JObject>().Where(item => item["id"] == null), registerConfirm);
                    user["id"] = (users.Select(item => (int?)item["id"] ?? 0).Max() + 1).ToString();
                    return OpenSession(response, users, user);

                case "POST users/restore":
                    var restore = CatalogServer.ReadBody(request);
                    user = Registered(users).FirstOrDefault(item => Same(item["email"], restore["email"]));
                    if (user == null)
                        throw new HttpError(404, "No user with this e-mail");
                    return SendCode(users, user);

                case "POST users/restore/confirm":
                    var restoreConfirm = CatalogServer.ReadBody(request);
                    user = FindByCode(Registered(users), restoreConfirm);
                    user["password"] = Hash((string)restoreConfirm["password"]);
                    return OpenSession(response, users, user);
            }
            throw new HttpError(404, "Not found: " + route);
        }

        public JObject GetCurrent(HttpListenerRequest request, JArray users = null)
        {
            var session = request.Cookies[_cookie]?.Value;
            return session == null ? null : Registered(users ?? Load()).FirstOrDefault(user => user["sessions"].Any(item => (string)item == session));
        }

        private JObject RequireCurrent(HttpListenerRequest request, JArray users)
        {
            return GetCurrent(request, users) ?? throw new HttpError(401, "Not signed in");
        }

        private JObject ToDto(JObject user)
        {
            return new JObject
            {
                ["id"] = user["id"],
                ["login"] = user["login"],
                ["email"] = user["email"],
                ["locale"] = _server.FindById("locales.json", (string)user["locale_id"]),
                ["measurement"] = _server.FindById("measurements.json", (string)user["measurement_id"]),
                ["icon"] = _server.GetFile((string)user["icon"])
            };
        }

        private JObject OpenSession(HttpListenerResponse response, JArray users, JObject user)
        {
            var session = Guid.NewGuid().ToString("N");
            ((JArray)user["sessions"]).Add(session);
            user.Remove("code");
            Save(users);
            response.Headers.Add("Set-Cookie", _cookie + "=" + session + "; Path=/");
            return ToDto(user);
        }

        private JObject SendCode(JArray users, JObject user)
        {
            user["code"] = _random.Next(100000, 1000000).ToString();
            Save(users);
            _server.Log("confirmation code for " + user["email"] + ": " + user["code"]);
            return new JObject();
        }

        private static JObject FindByCode(System.Collections.Generic.IEnumerable<JObject> users, JObject confirm)
        {
            return users.FirstOrDefault(item => Same(item["email"], confirm["email"]) && item["code"] != null && (string)item["code"] == (string)confirm["code"])
                ?? throw new HttpError(400, "Wrong e-mail or code");
        }

        private void SetReference(JObject user, JObject settings, string name, string file)
        {
            var id = (string)settings[name];
            if (string.IsNullOrEmpty(id))
                return;
            if (_server.FindById(file, id) == null)
                throw new HttpError(400, "Unknown " + name + ": " + id);
            user[name] = id;
        }

        private static System.Collections.Generic.IEnumerable<JObject> Registered(JArray users)
        {
            return users.Children<JObject>().Where(user => user["id"] != null);
        }

        private static bool Same(JToken a, JToken b)
        {
            return string.Equals((string)a, (string)b, StringComparison.OrdinalIgnoreCase);
        }

        private static string Hash(string password)
        {
            using (var sha = SHA256.Create())
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(password ?? string.Empty)).Select(b => b.ToString("x2")));
        }

        private JArray Load()
        {
            var file = _server.GetPath("users.json");
            return File.Exists(file) ? JArray.Parse(File.ReadAllText(file)) : new JArray();
        }

        private void Save(JArray users)
        {
            File.WriteAllText(_server.GetPath("users.json"), users.ToString(Formatting.Indented));
        }

        /// <summary>
        /// The content of the form field "file" of a multipart/form-data body.
        /// </summary>
        private static byte[] ReadMultipartFile(HttpListenerRequest request)
        {
            var boundary = "--" + Regex.Match(request.ContentType ?? string.Empty, "boundary=\"?([^\"]+)\"?").Groups[1].Value;
            byte[] body;
            using (var stream = new MemoryStream())
            {
                request.InputStream.CopyTo(stream);
                body = stream.ToArray();
            }

            // Latin-1 maps each byte to one char, so string positions are byte positions.
            var text = Encoding.GetEncoding(28591).GetString(body);
            for (var part = text.IndexOf(boundary); part >= 0; part = text.IndexOf(boundary, part + boundary.Length))
            {
                var start = text.IndexOf("\r\n\r\n", part);
                var end = start < 0 ? -1 : text.IndexOf("\r\n" + boundary, start);
                if (end >= 0 && Regex.IsMatch(text.Substring(part, start - part), "name=\"?file\"?(;|\r|$)"))
                    return body.Skip(start + 4).Take(end - start - 4).ToArray();
            }
            throw new HttpError(400, "No file in the request");
        }
    }
}
