using DalbeDex.Core.Services.Dtos.Objects.Devices;

namespace DalbeDex.Core.DataContexts.Objects.Devices
{
    public class InfoTypeListContext : DtoDataListContext<InfoTypeContext, InfoTypeDto>
    {
        private readonly DeviceContext _device;

        public InfoTypeListContext(DeviceContext device)
        {
            _device = device;
        }

        /// <summary>
        /// Overridden because each info type needs the owning device, which
        /// Activator.CreateInstance cannot pass.
        /// </summary>
        protected override InfoTypeContext CreateItem(InfoTypeDto dto) =>
            new InfoTypeContext(_device) { Dto = dto };
    }
}
