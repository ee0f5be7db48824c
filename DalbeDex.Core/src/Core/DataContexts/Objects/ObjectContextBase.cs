/*
 * Supplies a localized name and description to every object context. On each Translate the locale
 * DTO's values are passed to GetNotNull ahead of the plain DTO's values. Descriptions first go
 * through the overridable FormatDescription.
 */
using DalbeDex.Core.Services.Dtos.Objects;
using DalbeDex.Core.Utils;

namespace DalbeDex.Core.DataContexts.Objects
{
    public abstract class ObjectContextBase<TDto, TDtoLocale> : LocaleDtoDataContext<TDto, TDtoLocale>
            where TDto : ObjectBaseDto<TDtoLocale>
            where TDtoLocale : ObjectLocaleDto
    {
        private string _name;
        private string _description;

        /// <summary>
        /// Empty text becomes null, so an empty localized description is handed on as null rather
        /// than as an empty string.
        /// </summary>
        protected virtual string FormatDescription(string description)
        {
            if (description.IsNullOrEmpty())
                return null;
            return description;
        }

        protected override void Translate(TDto dto, TDtoLocale dtoLocale, LocaleContext locale)
        {
            base.Translate(dto, dtoLocale, locale);
            this.Name = this.GetNotNull(dtoLocale?.Name, dto?.Name);
            this.Description = this.GetNotNull(this.FormatDescription(dtoLocale?.Description), this.FormatDescription(dto?.Description));
        }

        /// <summary>
        /// Получить или установить имя объекта.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { this.SetProperty(ref _name, value); }
        }

        /// <summary>
        /// Получить или установить описание объекта.
        /// </summary>
        public string Description
        {
            get { return _description; }
            set { this.SetProperty(ref _description, value); }
        }
    }
}
