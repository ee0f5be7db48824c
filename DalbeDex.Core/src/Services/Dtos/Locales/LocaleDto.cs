using Newtonsoft.Json;

namespace DalbeDex.Services.Dtos.Locales {
    // ---
    public class LocaleDto : IDNameDto {
        /// <summary>
        /// One of the LocalizableApp language names ("en", "zh-CN" ...).
        /// </summary>
        [JsonProperty( "code" )]
        public string Code { get; set; }
    }
}
