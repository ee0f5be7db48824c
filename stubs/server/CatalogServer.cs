// Stand-in for the Fennelin device catalog server (README: stubs/server): routing and the catalog.
// Data folder: locales.json, measurements.json, version.txt, developers/<id>.json,
// devices/<id>.json, files/<id> (a file, or a folder served as a zip). In the catalog a file is
// named by its id ("icon", "image", "file", "gallery_images"); answers carry it as
// {id, url, ts} with ts the file's last change in ms since 1970.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DalbeDex.StubServer
{
    /// <summary>
    /// Handle is the entry point for every request: it routes by method and path below BASE, writes
    /// a JSON or byte answer, turns any exception into a JSON message with HttpError's status or
    /// 500, and logs the request. Catalog data is read from the folder on every call, so edits
    /// there show on the next request.
    /// </summary>
    public class CatalogServer
    {
        /// <summary>
        /// Paths outside this prefix get 404, and the file urls in answers are built on it.
        /// </summary>
        public const string BASE = "/api/";

        /// <summary>
        /// Properties, at any depth, whose string value ExpandFiles replaces with the {id, url, ts}
        /// object; gallery_images is handled separately as an array.
        /// </summary>
        private static readonly string[] FILE_PROPERTIES = { "icon", "image", "file" };
        /// <summary>
        /// Fields that Short keeps for the compact entries nested in other answers; missing ones
        /// are left out rather than written as null.
        /// </summary>
        private static readonly string[] SHORT_PROPERTIES = { "id", "name", "description", "locales", "icon", "image" };

        private readonly string _folder;
        private readonly UserStore _users;

        public CatalogServer(string folder, string cookie)
        {
            _folder = Path.GetFullPath(folder);
            _users = new UserStore(this, cookie);
        }

        public string GetPath(params string[] path)
        {
            return Path.Combine(new[] { _folder }.Concat(path).ToArray());
        }

        public void Log(string message)
        {
            var line = DateTime.Now.ToString("HH:mm:ss.fff") + " " + message;
            Console.WriteLine(line);
            // Log runs after Handle's catch, so a failing append here throws out of Handle.
            File.AppendAllText(GetPath("server.log"), line + Environment.NewLine);
        }

        public void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            // Only the catch changes this, so the status that Log reports is the one that was
            // written.
            var status = 200;
            try
            {
                var path = request.Url.AbsolutePath;
                if (!path.StartsWith(BASE))
                    throw new HttpError(404, "Not found: " + path);
                // Segments are unescaped after splitting on '/', so an escaped slash stays inside
                // one segment; /api/devices/search/a%20b gives devices, search and "a b".
                var parts = path.Substring(BASE.Length).Split('/').Select(Uri.UnescapeDataString).ToArray();

                var result = Route(request, response, parts);
                // Routes return either bytes (files, zips), sent as octet-stream, or a JToken,
                // serialized without indentation.
                if (result is byte[] bytes)
                    Write(response, status, "application/octet-stream", bytes);
                else
                    Write(response, status, "application/json", Encoding.UTF8.GetBytes(((JToken)result).ToString(Formatting.None)));
            }
            catch (Exception e)
            {
                // HttpError brings its own status, such as 404 for a missing file; any other
                // exception, for example bad JSON in a data file, gives 500.
                status = e is HttpError error ? error.Status : 500;
                Write(response, status, "application/json", Encoding.UTF8.GetBytes(new JObject { ["message"] = e.Message }.ToString(Formatting.None)));
            }
            Log(request.HttpMethod + " " + request.Url.PathAndQuery + " -> " + status);
        }

        private object Route(HttpListenerRequest request, HttpListenerResponse response, string[] parts)
        {
            var method = request.HttpMethod;
            // Fixed routes match the method plus the whole joined path, so "GET ping/" (parts ping
            // and an empty one) falls through to the checks below and ends in 404.
            switch (method + " " + string.Join("/", parts))
            {
                case "GET ping": return new JObject { ["ok"] = true };
                case "GET version": return new JObject { ["version"] = File.ReadAllText(GetPath("version.txt")).Trim() };
                case "GET locales": return ReadJson("locales.json");
                case "GET measurements": return ReadJson("measurements.json");
                case "POST statistics": return AddStatistic(request);
                // The app's build of the version in version.txt, downloaded by its updater.
                case "GET build": return ReadFile("Build.zip");
            }
            if (parts[0] == "users")
                return _users.Route(request, response, method + " " + string.Join("/", parts));

            // Only GETs with at least two segments reach these routes; segments after the second
            // are ignored except by search.
            if (method == "GET" && parts.Length > 1)
            {
                switch (parts[0])
                {
                    // "devices/search" with no query looks up a device whose id is "search", while
                    // "devices/search/" searches with an empty query and returns every device.
                    case "devices": return parts[1] == "search" && parts.Length > 2 ? (JToken)Search(parts[2]) : GetDevice(parts[1]);
                    case "developers": return GetDeveloper(parts[1]);
                    case "luas": return ZipFolder(parts[1]);
                    // firmwares/<id>/<key or "empty">: the stand-in serves one file whatever the key.
                    case "firmwares":
                    case "files": return ReadFile(parts[1]);
                }
            }
            throw new HttpError(404, "Not found: " + method + " " + string.Join("/", parts));
        }

        #region Catalog

        public JToken ReadJson(params string[] path)
        {
            var file = GetPath(path);
            if (!File.Exists(file))
                throw new HttpError(404, "Not found: " + string.Join("/", path));
            return JToken.Parse(File.ReadAllText(file));
        }

        public JObject FindById(string file, string id)
        {
            // Returns the first object item whose id equals the given one, or null when there is
            // none.
            return ReadJson(file).Children<JObject>().FirstOrDefault(item => (string)item["id"] == id);
        }

        /// <summary>
        /// {id, url, ts} for a file of the catalog; null for no id.
        /// </summary>
        public JObject GetFile(string id)
        {
            if (string.IsNullOrEmpty(id))
                return null;
            var path = GetPath("files", id);
            // For a folder the time is the newest change of any file below it; an empty folder
            // gives default(DateTime) through DefaultIfEmpty, so ts comes out negative.
            var time = Directory.Exists(path)
                ? Directory.GetFiles(path, "*", SearchOption.AllDirectories).Select(File.GetLastWriteTimeUtc).DefaultIfEmpty().Max()
                : File.GetLastWriteTimeUtc(path);
            // Whole milliseconds since the Unix epoch; a file written 1.5 seconds after it gives
            // 1500.
            var ts = (long)(time - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
            return new JObject { ["id"] = id, ["url"] = BASE + "files/" + id, ["ts"] = ts };
        }

        private JToken ExpandFiles(JToken token)
        {
            // The properties are listed with ToList first because the loop replaces values in the
            // tree it is walking.
            foreach (var property in ((JContainer)token).Descendants().OfType<JProperty>().ToList())
            {
                // Only string values are replaced, so an already expanded object or a null is left
                // as it is; an empty id gives null.
                if (FILE_PROPERTIES.Contains(property.Name) && property.Value.Type == JTokenType.String)
                    property.Value = GetFile((string)property.Value);
                else if (property.Name == "gallery_images")
                    property.Value = new JArray(property.Value.Select(id => GetFile((string)id)));
            }
            return token;
        }

        private JObject Short(JObject item)
        {
            return new JObject(SHORT_PROPERTIES.Where(name => item[name] != null).Select(name => new JProperty(name, item[name])));
        }

        private JObject[] ReadAll(string folder)
        {
            // Sorted by path so lists come out in a fixed order; every *.json here must hold an
            // object, or the cast throws and the request gets 500.
            return Directory.GetFiles(GetPath(folder), "*.json").OrderBy(file => file)
                .Select(file => (JObject)ExpandFiles(JToken.Parse(File.ReadAllText(file)))).ToArray();
        }

        public JObject[] GetDevices()
        {
            return ReadAll("devices");
        }

        private JObject GetDevice(string id)
        {
            var device = (JObject)ExpandFiles(ReadJson("devices", id + ".json"));
            // developer_id must name an existing developers file, or the whole device request
            // fails with 404.
            device["developer"] = Short((JObject)ExpandFiles(ReadJson("developers", (string)device["developer_id"] + ".json")));
            return device;
        }

        private JObject GetDeveloper(string id)
        {
            var developer = (JObject)ExpandFiles(ReadJson("developers", id + ".json"));
            // Reads and expands every device file on each developer request.
            developer["devices"] = new JArray(GetDevices().Where(device => (string)device["developer_id"] == id).Select(Short));
            return developer;
        }

        /// <summary>
        /// Devices whose name, in any language, or whose developer's name holds the query; each
        /// with its developer.
        /// </summary>
        private JArray Search(string query)
        {
            var developers = ReadAll("developers");
            // Case-insensitive match on the top-level name or on any locale's name, so "ther"
            // matches "Thermometer". A missing name counts as empty, and an empty query matches
            // every item.
            Func<JObject, bool> matches = item => new[] { item["name"] }.Concat(item["locales"]?.Select(locale => locale["name"]) ?? Enumerable.Empty<JToken>())
                .Any(name => ((string)name ?? string.Empty).IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0);

            var result = new JArray();
            foreach (var device in GetDevices())
            {
                // A device whose developer file is missing can still match on its own names and is
                // returned with developer set to null.
                var developer = developers.FirstOrDefault(item => (string)item["id"] == (string)device["developer_id"]);
                if (matches(device) || (developer != null && matches(developer)))
                {
                    var item = Short(device);
                    item["developer"] = developer == null ? null : Short(developer);
                    result.Add(item);
                }
            }
            return result;
        }

        private byte[] ReadFile(string id)
        {
            var path = GetPath("files", id);
            if (!File.Exists(path))
                throw new HttpError(404, "File not found: " + id);
            return File.ReadAllBytes(path);
        }

        /// <summary>
        /// A lua package: the folder files/&lt;id&gt; zipped, index.lua at the root.
        /// </summary>
        private byte[] ZipFolder(string id)
        {
            var path = GetPath("files", id);
            if (!Directory.Exists(path))
                throw new HttpError(404, "Lua not found: " + id);
            using (var stream = new MemoryStream())
            {
                // leaveOpen keeps the memory stream usable after the archive is disposed, and
                // disposing is what writes the zip's directory, so ToArray has to come after this
                // block.
                using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
                {
                    foreach (var file in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
                    {
                        // Entry names are paths relative to the folder with forward slashes, so
                        // files/pkg/lib/a.lua is stored as lib/a.lua.
                        var entry = zip.CreateEntry(file.Substring(path.Length + 1).Replace('\\', '/'));
                        using (var entryStream = entry.Open())
                        {
                            var content = File.ReadAllBytes(file);
                            entryStream.Write(content, 0, content.Length);
                        }
                    }
                }
                return stream.ToArray();
            }
        }

        #endregion

        private JObject AddStatistic(HttpListenerRequest request)
        {
            var action = ReadBody(request);
            // Adds the current user's login, or null when GetCurrent gives null; all fields of the
            // posted object are kept in the line.
            action["user"] = (string)_users.GetCurrent(request)?["login"];
            File.AppendAllText(GetPath("statistics.log"), action.ToString(Formatting.None) + Environment.NewLine);
            return new JObject { ["ok"] = true };
        }

        public static JObject ReadBody(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                var text = reader.ReadToEnd();
                // A blank body reads as an empty object; a body that is not a JSON object throws,
                // which Handle turns into 500.
                return string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text);
            }
        }

        private static void Write(HttpListenerResponse response, int status, string contentType, byte[] content)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            // The length is set before writing so the body is sent with a Content-Length, and
            // Close ends the response.
            response.ContentLength64 = content.Length;
            response.OutputStream.Write(content, 0, content.Length);
            response.Close();
        }
    }

    /// <summary>
    /// Thrown by routes to choose the status that Handle writes; its message becomes the answer's
    /// message field.
    /// </summary>
    public class HttpError : Exception
    {
        public HttpError(int status, string message) : base(message)
        {
            Status = status;
        }

        public int Status { get; }
    }
}
