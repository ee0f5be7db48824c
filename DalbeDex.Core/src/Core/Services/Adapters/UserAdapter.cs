/*
 * Handles account operations on the server: reading the current user and their devices, logging
 * in, two-step registration and password restore, changing settings and uploading an icon. The
 * calls that authenticate (Login, RegisterConfirm, RestoreConfirm) read the session cookie the
 * server has just set from the connection's cookie container. They keep it on the returned UserDto
 * and pass it to SetCookie, which discards the HTTP client so the next request is built with that
 * cookie. Register and Restore only start a flow, and the matching confirm call finishes it with a
 * code.
 */
using System.Threading.Tasks;

using DalbeDex.Core.Services.Dtos.Users;
using DalbeDex.Core.Services.Dtos.Objects.Developers;
using DalbeDex.Core.Services.Dtos.Objects.Devices;
using DalbeDex.Services.Dtos;
using DalbeDex.Services.Dtos.Users;

namespace DalbeDex.Core.Services.Adapters {
    // ---
    public class UserAdapter : AdapterBase {

        // ---
        public async Task<UserDto> Current() {
            UserDto user = await Connection.GetItem<UserDto>( "users/current" );
            // Current does not call SetCookie; it only reports the cookie held by the existing
            // client.
            user.Cookie  = Connection.GetCookie();
            return user;
        }

        public async Task<DevicesDto> GetDevies() {
            return await Connection.GetItem<DevicesDto>( "users/current/devices" );
        }

        // ---
        public async Task<UserDto> Login( string login, string password ) {
            UserDto user = await Connection.PostItem<UserDto, LoginDto>( "users/login", new LoginDto {
                Login = login,
                Password = password
            } );
            // GetCookie must run before SetCookie, because SetCookie disposes the handler whose
            // container holds the cookie.
            user.Cookie = Connection.GetCookie();
            Connection.SetCookie( user.Cookie );
            return user;
        }

        // ---
        public async Task<ConfirmDto> Register( string login, string email, string password ) {
            // Returns only a ConfirmDto, and no session cookie is stored until RegisterConfirm
            // succeeds.
            return await Connection.PostItem<ConfirmDto, RegisterDto>( "users/register", new RegisterDto {
                Login = login,
                Email = email,
                Password = password
            } );
        }

        // ---
        public async Task<UserDto> RegisterConfirm( string email, string code ) {
            UserDto user = await Connection.PostItem<UserDto, RegisterConfirmDto>( "users/register/confirm", new RegisterConfirmDto {
                Email = email,
                Code = code
            } );
            user.Cookie = Connection.GetCookie();
            Connection.SetCookie( user.Cookie );
            return user;
        }

        // ---
        public async Task<ConfirmDto> Restore( string email ) {
            return await Connection.PostItem<ConfirmDto, RestoreDto>( "users/restore", new RestoreDto {
                Email = email
            } );
        }

        // ---
        public async Task<UserDto> RestoreConfirm( string email, string password, string code ) {
            UserDto user = await Connection.PostItem<UserDto, RestoreConfirmDto>( "users/restore/confirm", new RestoreConfirmDto {
                Email = email,
                Password = password,
                Code = code
            } );
            user.Cookie = Connection.GetCookie();
            Connection.SetCookie( user.Cookie );
            return user;
        }

        // ---
        public async Task<OkDto> SetSettings( string locale_id, string measurement_id, string password ) {
            // Sent as a PUT to users/current with JSON fields for locale, measurement and
            // password.
            return await Connection.PutItem<OkDto, UserSettingsDto>( "users/current", new UserSettingsDto { 
				LocaleID		= locale_id,
				MeasurementID	= measurement_id,
				Password		= password
			} );
        }

        // ---
        public async Task<FileDto> SetIcon(string fileName) {
            // Uploads the file as multipart form data; PutFile builds the request body.
            return await Connection.PutFile("users/current/icon", fileName);
        }
    }
}
