/*
 * Represents one info type of a device and owns the list of its info items. Each translation
 * forwards the DTO's infos into that list, and disposing the type disposes the list before the
 * base cleanup.
 */
using DalbeDex.Core.Services.Dtos.Objects.Devices;

namespace DalbeDex.Core.DataContexts.Objects.Devices
{
    public class InfoTypeContext : ObjectContextBase<InfoTypeDto, InfoTypeLocaleDto>
    {
        private readonly DeviceContext _device;
        private readonly InfoListContext _infos;

        public InfoTypeContext(DeviceContext device)
        {
            _device = device;
            // The list is built with the same device so each info can find the device's folders.
            _infos = new InfoListContext(device);
        }

        public override void Dispose()
        {
            _infos.Dispose();
            base.Dispose();
        }

        protected override void Translate(InfoTypeDto dto, InfoTypeLocaleDto dtoLocale, LocaleContext locale)
        {
            base.Translate(dto, dtoLocale, locale);

            // A null DTO passes null to Update, letting the list handle an empty set.
            _infos.Update(dto?.Infos);
        }
        
        public InfoListContext Infos => _infos;
    }
}
