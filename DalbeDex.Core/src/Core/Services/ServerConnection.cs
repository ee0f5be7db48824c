/*
 * Single HTTP gateway to the server, shared by the typed adapters it creates in its constructor.
 * Every request uses one lazily built HttpClient whose base address is the configured host plus
 * the base path, and CreateRequest adds locale, OS, launcher and platform version headers to each
 * call. JSON calls run through Send, which serializes the arguments, turns any non-success status
 * into an Exception through HandleError, and deserializes the body. The session cookie lives in
 * the handler's CookieContainer; SetCookie stores a value and drops the client, so GetClient
 * rebuilds it with that cookie. File download and multipart upload build their requests directly
 * instead of going through Send.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using NLog;

using DalbeDex.Core.Configurations;
using DalbeDex.Core.Services.Adapters;
using DalbeDex.Services.Dtos;
using DalbeDex.Utils;
using DalbeDex.Resources;

namespace DalbeDex.Core.Services {

    // ---
    public class ServerConnection : IDisposable {
        static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Header names that CreateRequest adds to every request.
        /// </summary>
        const string   LOCALE_ID				    = "locale-id";
        const string   LAUNCHER_VERSION			= "launcher-version";
        const string   PLATFORM_VERSION			= "platform-version";
        const string   OS_VERSION				= "os-version";

        /// <summary>
        /// Process-wide instance built when the type is first used, so the platform settings must
        /// be readable by then; the public constructor still allows further instances.
        /// </summary>
        public static ServerConnection Instance { get; } = new ServerConnection();

        // ---
        public ServerConnection() {
            // Only the first configured server is used.
            _config   = PlatformSection.GetPlatformSettings().Servers[0];
            _adapters = new List<AdapterBase>();
            _random   = new Random();

            // Each AddAdapter call points the adapter's Connection back to this instance before
            // the adapter is exposed.
            Locales   = AddAdapter<LocaleAdapter>();
            Users     = AddAdapter<UserAdapter>();
            Measurements = AddAdapter<MeasurementAdapter>();

            Devices      = AddAdapter<DeviceAdapter>();
            Statistics   = AddAdapter<StatisticAdapter>();
        }

        // ---
        public async Task<bool> Ping() {
            // Any failure, including a HandleError exception or a null reply, is logged and
            // reported as false instead of being thrown.
            try {
                return ( await GetItem<OkDto>( "ping" ) ).Ok;
            }
            catch( Exception e ) {
                logger.Error( e );
                return false;
            }
        }

        // ---
        public async Task<VersionDto> GetVersion() {
            return await GetItem<VersionDto>( "version" + RandomTail() );
        }

        /// <summary>
        /// Appends a random non-negative int as a query, for example "?rnd=12345", so repeated
        /// requests for the same resource have different URLs.
        /// </summary>
        public string RandomTail() {
            return $"?rnd={_random.Next()}";
        }

        // ---
        public string GetCookie() {
            // Without a handler there is no cookie container, so null is returned; this happens
            // before the first request and right after SetCookie.
            if( _handler != null ) {
                // Returns the value of the first cookie for the host whose name matches the
                // configured cookie name.
                foreach( Cookie cookie in _handler.CookieContainer.GetCookies( new Uri( _config.Host ) ) ) {
                    if( cookie.Name == _config.Cookie ) {
                        return cookie.Value;
                    }
                }
            }

            return null;
        }

        // ---
        public void SetCookie( string value ) {
            // Because the client is disposed here, the new value takes effect only when GetClient
            // next builds a handler, and any cookies the old container held are dropped.
            _cookie = value;
            ClearClient();
        }
        
        // ---
        public string Url( params string[] path ) {
            // No separator is placed between Host and the first segment: Url("a", "b") gives Host
            // followed by "a/b".
            return _config.Host + string.Join( "/", path );
        }

        // ---
        public string Address {
            // Serves as the HttpClient BaseAddress, so request paths are resolved relative to it.
            get { return _config.Host + "/" + _config.Base; }
        }

        // ---
        public async Task<T> GetItem<T>( string path, Action<T> handler = null ) {
            // A GET sends no body; Dto only fills the TArgs type parameter.
            return await Send<T,Dto>( HttpMethod.Get, path, null, handler );
        }

        // ---
        public async Task<List<T>> GetList<T>( string path, Action<List<T>> handler = null ) {
            // Deserializing into List<T> requires a JSON array, and the handler receives the whole
            // list.
            return await GetItem<List<T>>( path, handler );
        }

        // ---
        public async Task<TResult> PostItem<TResult,TArgs>( string path, TArgs args = null, Action<TResult> handler = null ) where TArgs : class {
            return await Send<TResult,TArgs>( HttpMethod.Post, path, args, handler );
        }

        // ---
        public async Task<TResult> PutItem<TResult,TArgs>( string path, TArgs args = null, Action<TResult> handler = null ) where TArgs : class {
            return await Send<TResult,TArgs>( HttpMethod.Put, path, args, handler );
        }

        // ---
        public async Task GetFile( string fileName, params string[] path ) {
            HttpClient client = GetClient();
            // The path segments are joined with "/" and resolved against the base address.
            using( HttpRequestMessage request = CreateRequest( HttpMethod.Get, string.Join( "/", path ) ) ) {
                HttpResponseMessage response = await client.SendAsync( request );
                // A failure is reported with only the HTTP reason phrase; HandleError is not used
                // here, so the server's error body is never read.
                if( response.IsSuccessStatusCode ) {
                    string directoryName = Path.GetDirectoryName( fileName );
                    // Creates any missing parent folders before writing.
                    if( !Directory.Exists( directoryName ) ) {
                        Directory.CreateDirectory( directoryName );
                    }
                    // FileMode.Create overwrites an existing file, and the target stream uses an 8
                    // MiB buffer with asynchronous IO.
                    using( Stream contentStream = await response.Content.ReadAsStreamAsync() )
                    using( Stream stream = new FileStream( fileName, FileMode.Create, FileAccess.Write, FileShare.None, 8 * 1024 * 1024, true ) ) {
                        await contentStream.CopyToAsync( stream );
                    }
                }
                else {
                    throw new Exception( response.ReasonPhrase );
                }
            }
        }

        // ---
        public async Task<string> GetFileFromApiUrl( string fileName, string url ) {
            // Removes the "/" + Base segment because the client's base address already includes
            // Base; for example, with Base "api", "/api/files/7" becomes "/files/7". Replace
            // removes every occurrence, not only the first.
            url = url.Replace( "/" + _config.Base, string.Empty );
            await GetFile( fileName, url );
            return fileName;
        }

        // ---
        public async Task<FileDto> PutFile( string path, string fileName ) {
            // The whole file is read into memory before the request is sent.
            var content = File.ReadAllBytes( fileName );
            // Only the file name, without its directories, is sent as the form file name.
            fileName    = Path.GetFileName( fileName );

            HttpClient client = GetClient();
            using( HttpRequestMessage request = CreateRequest( HttpMethod.Put, path ) ) {
                // The multipart boundary is the current local time as a string.
                using( MultipartFormDataContent form = new MultipartFormDataContent( DateTime.Now.ToString() ) ) {
                    // The server receives the file under the form field "file".
                    form.Add( new StreamContent( new MemoryStream( content ) ), "file", fileName );
                    request.Content = form;

                    HttpResponseMessage response = await client.SendAsync( request );
                    // A non-success status throws here, before the body is parsed as a FileDto.
                    await HandleError( response );
                    string resultString = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<FileDto>( resultString );
                }
            }
        }

        // ---
        async Task<TResult> Send<TResult,TArgs>( HttpMethod method, string path, TArgs args = null, Action<TResult> handler = null ) where TArgs : class {
            HttpClient client = GetClient();
            using( HttpRequestMessage request = CreateRequest( method, path ) ) {
                // Only non-null arguments become a UTF-8 JSON body, and GET calls always pass
                // null.
                if( args != null ) {
                    request.Content = new StringContent( JsonConvert.SerializeObject( args ), Encoding.UTF8, "application/json" );
                }

                HttpResponseMessage response = await client.SendAsync( request );
                // HandleError throws on any non-success status, so only a successful response is
                // deserialized.
                await HandleError( response );
                string resultString = await response.Content.ReadAsStringAsync();
                TResult result = JsonConvert.DeserializeObject<TResult>( resultString );
                // The optional handler is called with the result, even when the result is null,
                // before it is returned.
                handler?.Invoke( result );
                return result;
            }
        }

        // ---
        async Task HandleError( HttpResponseMessage response ) {
            if( response.IsSuccessStatusCode ) {
                return;
            }

            // ---
            string message;
            try {
                // The message is taken from the ErrorDto Message; if the body does not parse, the
                // raw body is used; if the body cannot be read, a localized default plus the
                // failure text is used.
                var errorString = await response.Content.ReadAsStringAsync();
                try {
                    var error = JsonConvert.DeserializeObject<ErrorDto>( errorString );
                    // A body of "null" or an empty body deserializes to null, so reading Message
                    // throws and the catch below falls back to the raw body.
                    message = error.Message;
                }
                catch( Exception e ) {
                    logger.Error( e );
                    message = errorString;
                }
            }
            catch( Exception e ) {
                logger.Error( e );
                message = LocalizableApp.Consts.ERRORS_DEFAULT_SERVER_ERROR + ": " + e.Message;
            }
            // Covers a parsed error with no Message and an empty body; for example, an empty error
            // reply ends with the localized default alone.
            if( string.IsNullOrEmpty( message ) ) {
                message = LocalizableApp.Consts.ERRORS_DEFAULT_SERVER_ERROR;
            }
            // Thrown as a plain Exception carrying only the message, without the status code.
            throw new Exception( message );
        }

        HttpRequestMessage CreateRequest( HttpMethod method, string path ) {
            // HttpClient resolves the relative path against BaseAddress. The header values are
            // read on every request, so they follow the current user's locale, and the user
            // context must already exist when any request is made.
            return new HttpRequestMessage( method, path ) {
				Headers = {
					{ LOCALE_ID,			  FennelinApplication.Current.Context.User.Locale.ID },
					{ OS_VERSION,			  OSVersionInfo.GetVersion()                       },
					{ LAUNCHER_VERSION,		  FennelinApplication.Current.Files.LauncherVersion  },
					{ PLATFORM_VERSION,		  FennelinApplication.Current.Files.AppVersion       }
				}
            };
        }

        // ---
        T AddAdapter<T>() where T : AdapterBase, new() {
            T item = new T {
                Connection = this
            };
            _adapters.Add( item );
            return item;
        }

        // ---
        HttpClient GetClient() {
            // The client and handler are built together on first use and reused until ClearClient
            // disposes them.
            if( _client == null ) {
                _handler                       = new HttpClientHandler();
                _handler.CookieContainer       = new CookieContainer();
                _handler.UseCookies            = true;
                // Also sends the process user's default credentials when the server asks for them.
                _handler.UseDefaultCredentials = true;

                // Adds the stored cookie to the new container, valid for 30 days on the configured
                // host's domain at path "/".
                if( !string.IsNullOrEmpty( _cookie ) ) {
                    _handler.CookieContainer.Add( new Cookie( _config.Cookie, _cookie ) {
                        Expires = DateTime.Now.AddDays( 30 ),
                        Domain  = new Uri( _config.Host ).Host,
                        Path    = "/"
                    } );
                }

                _client = new HttpClient( _handler ) {
                    BaseAddress = new Uri( Address )
                };
            }

            return _client;
        }

        /// <summary>
        /// Disposes the client first, then the handler it wraps; both fields are set to null so
        /// GetClient rebuilds them.
        /// </summary>
        void ClearClient() {
            if( _client != null ) {
                _client.Dispose();
                _client = null;
            }

            if( _handler != null ) {
                _handler.Dispose();
                _handler = null;
            }
        }

        public LocaleAdapter Locales				{ get; }
        public UserAdapter Users				{ get; }
        public MeasurementAdapter Measurements		{ get; }

        public DeviceAdapter Devices				{ get; }
        public StatisticAdapter Statistics			{ get; }

        /// <summary>
        /// _cookie is the value added to each new handler, while _client and _handler are created
        /// and released together.
        /// </summary>
        readonly ServerElement _config;
        HttpClient    _client;
        HttpClientHandler _handler;
        string        _cookie;

        List<AdapterBase> _adapters;

        readonly Random _random;

        // ---
        void IDisposable.Dispose() {
            // Explicit implementation, so callers must go through IDisposable to release the
            // client.
            ClearClient();
        }
    }
}
