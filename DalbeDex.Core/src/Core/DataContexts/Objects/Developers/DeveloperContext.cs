using System.Collections.Generic;
using DalbeDex.Core.Services.Dtos.Objects;
using DalbeDex.Core.Services.Dtos.Objects.Developers;

namespace DalbeDex.Core.DataContexts.Objects.Developers
{
    /// <summary>
    /// Developer shown in the work area, with its contacts and all its devices.
    /// </summary>
    public class DeveloperContext : DeveloperShortContext<DeveloperDto>
    {
        protected override void Translate(DeveloperDto dto, ObjectLocaleDto dtoLocale, LocaleContext locale)
        {
            this.Devices.Update(dto?.Devices);
            base.Translate(dto, dtoLocale, locale);
            this.OnPropertyChanged(nameof(Contacts));
        }

        public List<ContactDto> Contacts => this.Dto?.Contacts;
    }
}
