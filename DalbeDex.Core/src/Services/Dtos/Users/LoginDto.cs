/*
 * JSON request bodies for signing in, registering, confirming a registration by code, restoring a
 * password and confirming that with a code, and changing user settings. Each property goes out
 * under the snake_case key in its attribute.
 */
using Newtonsoft.Json;

namespace DalbeDex.Services.Dtos.Users {
    // ---
    public class LoginDto : Dto {
        [JsonProperty( "login" )]
        public string Login { get; set; }

        [JsonProperty( "password" )]
        public string Password { get; set; }
    }

    // ---
    public class RegisterDto : Dto {
        [JsonProperty( "login" )]
        public string Login { get; set; }

        [JsonProperty( "email" )]
        public string Email { get; set; }

        [JsonProperty( "password" )]
        public string Password { get; set; }
    }

    // ---
    public class RegisterConfirmDto : Dto {
        [JsonProperty( "email" )]
        public string Email { get; set; }

        [JsonProperty( "code" )]
        public string Code { get; set; }
    }

    // ---
    public class RestoreDto : Dto {
        [JsonProperty( "email" )]
        public string Email { get; set; }
    }

    // ---
    public class RestoreConfirmDto : Dto {
        [JsonProperty( "email" )]
        public string Email { get; set; }

        /// <summary>
        /// The restore confirmation sends the email, the password and the code together in one
        /// body.
        /// </summary>
        [JsonProperty( "password" )]
        public string Password { get; set; }

        [JsonProperty( "code" )]
        public string Code { get; set; }
    }

    // ---
    public class UserSettingsDto : Dto {
        /// <summary>
        /// Unlike UserDto, which carries whole LocaleDto and MeasurementDto objects, the settings
        /// carry only ID strings for the locale and the measurement.
        /// </summary>
        [JsonProperty( "locale_id" )]
        public string LocaleID { get; set; }

        [JsonProperty( "measurement_id" )]
        public string MeasurementID { get; set; }

        [JsonProperty( "password" )]
        public string Password { get; set; }
    }
}
