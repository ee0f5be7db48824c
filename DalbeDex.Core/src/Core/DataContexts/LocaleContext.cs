using DalbeDex.Resources;
using DalbeDex.Services.Dtos.Locales;

namespace DalbeDex.Core.DataContexts
{
    /// <summary>
    /// A server locale: its ID, the interface language code and the name shown in lists.
    /// </summary>
    public class LocaleContext
    {
        private readonly LocaleDto _dto;

        public LocaleContext(LocaleDto dto)
        {
            _dto = dto;
        }

        /// <summary>
        /// The current interface language, for a user the server has given no locale.
        /// </summary>
        public static LocaleContext FromLanguage()
        {
            var language = LocalizableApp.Language;
            return new LocaleContext(new LocaleDto { Code = language.Name, Name = language.DisplayName });
        }

        public LocaleDto Dto => _dto;
        public string ID => _dto.ID;
        public string Code => _dto.Code;
        public string Name => _dto.Name;
    }
}
