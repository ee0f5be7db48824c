using DalbeDex.Core.Services.Dtos.Objects.Devices;

namespace DalbeDex.Core.DataContexts.Objects.Devices
{
    public class InfoListContext : DtoDataListContext<InfoContext, InfoDto>
    {
        private readonly DeviceContext _device;

        public InfoListContext(DeviceContext device)
        {
            _device = device;
        }

        /// <summary>
        /// Overridden because each info needs the owning device, which Activator.CreateInstance
        /// cannot pass.
        /// </summary>
        protected override InfoContext CreateItem(InfoDto dto) =>
            new InfoContext(_device) { Dto = dto };
    }
}
