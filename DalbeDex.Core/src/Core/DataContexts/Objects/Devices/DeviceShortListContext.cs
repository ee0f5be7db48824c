/*
 * Lists short device contexts built from short device DTOs, sorted by device name by default.
 */
using DalbeDex.Core.Services.Dtos.Objects.Devices;

namespace DalbeDex.Core.DataContexts.Objects.Devices
{
    public class DeviceShortListContext : DtoDataListContext<DeviceShortContext, DeviceShortDto>
    {
        protected override void SortDefault()
        {
            Sort((item) => item.Name);
        }
    }
}
