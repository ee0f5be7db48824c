/*
 * Talks to the platform server over HTTP: JSON items and lists through GetItem, file downloads
 * through GetFile and GetFileV1, and login, sign-up and logout through the v1 user endpoints. One
 * HttpClient is built lazily by CreateClient with the session cookie from local settings and is
 * shared by requests until Login, NewUser or Logout disposes it, so the next request builds a
 * fresh client with the cookie stored at that time. Most requests use the v2 platform path; update
 * downloads use the v1 files path.
 */
using Newtonsoft.Json;

using DalbeDex.Core.Configurations;
using DalbeDex.Core.Services.Entities;
using DalbeDex.Core.Utils;

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace DalbeDex.Core.Services
{
    /// <summary>
    /// Fennelin remote platform service manager
    /// </summary>
    public class RemoteManager
    {
        /// <summary>
        /// Name of the session cookie read after login and sent back on later requests.
        /// </summary>
        public const string COOKIE = "test.fennelin.sid";

        /// <summary>
        /// Buffer Size
        /// </summary>
        public const Int32 BufferSize = 8192;

        /// <summary>
        /// Large Buffer Size
        /// </summary>
        public const Int32 LargeBufferSize = 8388608;

        /// <summary>
        /// Relative to the host; only GetFileV1 uses it, while login and logout write their v1
        /// paths out in full.
        /// </summary>
        private static String BASE_URL_V1 = "/api/v1/";

        private static String BASE_URL_V2 = "/api/v2/platform/";

        private readonly String _url;

        private readonly String _host;

        /// <summary>
        /// Shared client for v2 and v1 requests; null until CreateClient runs and again after
        /// Login, NewUser or Logout.
        /// </summary>
        private HttpClient _client;

        /// <summary>
        /// Create a new instance of the RemoteManager class.
        /// </summary>
        public RemoteManager()
        {
            // Only the first configured server is used; for a host H, _url becomes
            // H/api/v2/platform/.
            _host = PlatformSection.GetPlatformSettings().Servers[0].Host;
            _url = _host + BASE_URL_V2;
        }

        private HttpClient CreateClient()
        {
            // Returns the cached client, so a cookie changed in settings later is not sent until
            // the client is dropped.
            if (_client != null) return _client;

            var handler = new HttpClientHandler()
            {
                CookieContainer = new CookieContainer(),
                UseCookies = true,
                UseDefaultCredentials = true
            };

            // The saved cookie is attached for the host's domain and root path with a 30-day
            // expiry, so the server sees the earlier session without a new login.
            if (!String.IsNullOrEmpty(DataManager.Local.Settings.User.Cookie))
            {
                handler.CookieContainer.Add(new Cookie(COOKIE, DataManager.Local.Settings.User.Cookie)
                {
                    Expires = DateTime.Now.AddDays(30),
                    Domain = new Uri(_host).Host,
                    Path = "/"
                });
            }

            _client = new HttpClient(handler);

            return _client;
        }

        private async Task GetFile(String fileName, params String[] path)
        {
            HttpClient client = CreateClient();

            // Path parts are joined with '/' after the v2 base, e.g. ("image", "42") requests
            // {_url}image/42.
            using (var request = new HttpRequestMessage(HttpMethod.Get, _url + String.Join("/", path)))
            {
                var response = await client.SendAsync(request);
                if (response.IsSuccessStatusCode)
                {
                    // The target folder is created only after a success status, so a failed
                    // request leaves the disk untouched.
                    var dir = Path.GetDirectoryName(fileName);
                    if (!Directory.Exists(dir))
                        Directory.CreateDirectory(dir);

                    using (var contentStream = await response.Content.ReadAsStreamAsync())
                    using (var stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None, LargeBufferSize, true))
                    {
                        await contentStream.CopyToAsync(stream);
                    }
                }
                else
                {
                    throw new Exception(response.ReasonPhrase);
                }
            }
        }

        /// <summary>
        /// Version 1 file download; a non-success status throws with the reason phrase and never
        /// creates or truncates fileName.
        /// </summary>
        public async Task GetFileV1(String fileName, String id)
        {
            HttpClient client = CreateClient();

            // Unlike GetFile this builds the v1 files URL and does not create the parent folder,
            // which must already exist.
            using (var request = new HttpRequestMessage(HttpMethod.Get, _host + BASE_URL_V1 + "files/" + id))
            {
                var response = await client.SendAsync(request);
                if (!response.IsSuccessStatusCode)
                    throw new Exception(response.ReasonPhrase);
                using (var contentStream = await response.Content.ReadAsStreamAsync())
                using (var stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None, LargeBufferSize, true))
                {
                    await contentStream.CopyToAsync(stream);
                }
            }
        }

        public async Task GetFirmware(String fileName, String id, String key = "empty")
        {
            // Both the default and an explicit null or empty key become "empty", so the request is
            // always firmware/{id}/{key}, e.g. firmware/7/empty.
            if (String.IsNullOrEmpty(key))
            {
                key = "empty";
            }
            await GetFile(fileName, "firmware", id, key);
        }

        private async Task<T> GetItem<T>(Action<T> handler, params String[] path)
        {
            HttpClient client = CreateClient();
            // GetStringAsync throws HttpRequestException on a non-success status, so only
            // successful bodies reach the error check.
            var r = await client.GetStringAsync(_url + String.Join("/", path));

            // The pattern matches an object with an "error" field anywhere in the body, not only
            // at the top level; its text is then thrown as an Exception.
            if (Regex.IsMatch(r, "{\\s*\"error\"\\s*:"))
            {
                var error = JsonConvert.DeserializeObject<ServerError>(r);
                throw new Exception(error.Error);
            }
            var result = JsonConvert.DeserializeObject<T>(r);
            // The handler post-processes the result before it is returned, such as fixing URLs or
            // linking children; it receives null if the body was the JSON literal null.
            if (handler != null)
            {
                handler(result);
            }

            return result;
        }

        public async Task<User> CurrentUser()
        {
            return await GetItem<User>(null, "user", "current");
        }

        public async Task<User> Login(String login, String password)
        {
            try
            {
                // A separate client with a fresh cookie container is used so the new session
                // cookie can be read back from that container after the post.
                var handler = new HttpClientHandler()
                {
                    CookieContainer = new CookieContainer(),
                    UseCookies = true,
                    UseDefaultCredentials = true
                };

                HttpClient client = new HttpClient(handler);
                client.BaseAddress = new Uri(_host);

                // JsonConvert.ToString quotes and escapes each value, so quotes in the login or
                // password keep the JSON valid.
                var content = new StringContent("{ \"email\" : " + JsonConvert.ToString(login) + ", \"password\" : " + JsonConvert.ToString(password) + " }", Encoding.UTF8, "application/json");

                var r = await client.PostAsync("/api/v1/users/login", content);
                var res = await r.Content.ReadAsStringAsync();

                if (Regex.IsMatch(res, "{\\s*\"error\"\\s*:"))
                {
                    var error = JsonConvert.DeserializeObject<ServerError>(res);
                    throw new Exception(error.Error);
                }

                // Returns a User with the login as Name and the session cookie value; if the
                // server set no such cookie, null is returned.
                var cookies = handler.CookieContainer.GetCookies(new Uri(_host));
                foreach (Cookie cookie in cookies)
                {
                    if (cookie.Name == COOKIE)
                    {
                        return new User()
                            {
                                Name = login,
                                Cookie = cookie.Value
                            };
                    }
                }
                return null;
            }
            finally
            {
                // Drops the cached client even when login fails, so the next CreateClient call
                // reads whatever cookie the settings hold then.
                if (_client != null)
                {
                    _client.Dispose();
                    _client = null;
                }
            }
        }

		/// <summary>
		/// Same flow as Login against the create endpoint with a name field added; the returned
		/// User's Name is the login name, not the email.
		/// </summary>
		public async Task<User> NewUser(String login, String email, String password)
		{
			try
			{
				var handler = new HttpClientHandler()
				{
					CookieContainer = new CookieContainer(),
					UseCookies = true,
					UseDefaultCredentials = true
				};

				HttpClient client = new HttpClient(handler);
				client.BaseAddress = new Uri(_host);

				var content = new StringContent("{ \"name\" : " + JsonConvert.ToString(login) + ",  \"email\" : " + JsonConvert.ToString(email) + ", \"password\" : " + JsonConvert.ToString(password) + " }", Encoding.UTF8, "application/json");

				var r = await client.PostAsync("/api/v1/users/create", content);
				var res = await r.Content.ReadAsStringAsync();

				if (Regex.IsMatch(res, "{\\s*\"error\"\\s*:"))
				{
					var error = JsonConvert.DeserializeObject<ServerError>(res);
					throw new Exception(error.Error);
				}

				var cookies = handler.CookieContainer.GetCookies(new Uri(_host));
				foreach (Cookie cookie in cookies)
				{
					if (cookie.Name == COOKIE)
					{
						return new User()
						{
							Name = login,
							Cookie = cookie.Value
						};
					}
				}
				return null;
			}
			finally
			{
				if (_client != null)
				{
					_client.Dispose();
					_client = null;
				}
			}
		}

        public async Task Logout()
        {
            try
            {
                HttpClient client = CreateClient();

                var content = new StringContent("{ }", Encoding.UTF8, "application/json");

                // The logout response is not checked; the cached client is disposed afterwards
                // either way.
                var r = await client.PostAsync(_host + "/api/v1/users/logout", content);
            }
            finally
            {
                if (_client != null)
                {
                    _client.Dispose();
                    _client = null;
                }
            }
        }

        /// <summary>
        /// A list is fetched as one item of type List&lt;T&gt;, so the same error check and handler
        /// apply.
        /// </summary>
        private Task<List<T>> GetList<T>(Action<List<T>> handler, params String[] path)
        {
            return GetItem(handler, path);
        }

        /// <summary>
        /// Gets the URL splitted by parts and splits with '/' char. Parameter (path) may be empty.
        /// </summary>
        /// <param name="path">Array of strings, must not be null</param>
        /// <returns>The 'path' splitted with '/' char</returns>
        public String GetUrl(params String[] path)
        {
            // E.g. host H with ("a", "b") gives H/a/b; with no parts it gives H/.
            return _host + "/" + String.Join("/", path);
        }

        /// <summary>
        /// Any failure, from network errors to a server error body, makes this return false instead
        /// of throwing.
        /// </summary>
        public async Task<Boolean> Ping()
        {
            try
            {
                await GetItem<PlarformVersion>(null, "version");
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public async Task<PlarformVersion> GetVersion()
        {
            return await GetItem<PlarformVersion>(null, "version");
        }

        public async Task GetInstaller(String fileName)
        {
            await GetFile(fileName, "installer");
        }

        public async Task GetImage(String fileName, String id)
        {
            await GetFile(fileName, "image", id);
        }

        public async Task GetLua(String fileName, String id)
        {
            await GetFile(fileName, "lua", id);
        }

        public async Task GetUpdates(String fileName, String id)
        {
            // Update files come from the v1 files endpoint, not the v2 platform path.
            await GetFileV1(fileName, id);
        }

        public Task<List<DeviceSearch>> SearchDevices(String query)
        {
            // Prefixes the host to each logo and icon path, and turns missing ones into
            // String.Empty so callers never see null there.
            return GetList<DeviceSearch>(
                    items => items.ForEach(
                        item =>
                        {
                            item.LogoUrl = String.IsNullOrEmpty(item.LogoUrl) ? String.Empty : _host + item.LogoUrl;
                            item.IconUrl = String.IsNullOrEmpty(item.IconUrl) ? String.Empty : _host + item.IconUrl;
                        }
                    ), "search", query);
        }

        public Task<List<Blog>> GetBlogs(String id)
        {
            return GetList<Blog>(null, "blogs", id);
        }

        public Task<Device> GetDevice(String id)
        {
            // Links each firmware back to its DeviceType, which JSON does not carry; a null
            // device, type list or firmware list is skipped.
            return GetItem<Device>(
                device =>
                {
                    if (device == null || device.DeviceTypes == null) return;
                    device.DeviceTypes.ForEach(dt =>
                    {
                        if (dt.Firmwares == null) return;
                        dt.Firmwares.ForEach(df => df.DeviceType = dt);
                    }); ;
                }, "device", id);
        }

        public Task<Manufacturer> GetManufacturer(String id)
        {
            return GetItem<Manufacturer>(null, "manufacturer", id);
        }
    }
}
