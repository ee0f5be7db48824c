/*
 * A device entry shown in search results, loading its image from the given files together with the
 * default image.
 */
using DalbeDex.Core.DataContexts;
using DalbeDex.Core.DataContexts.Objects.Devices;
using DalbeDex.Services.Dtos;

namespace DalbeDex.Core.DataContexts.Objects.Search
{
    public class DeviceSearchItemContext : DeviceShortContext
    {
        protected override void SetImageContext(ImageContext image, params FileDto[] files)
        {
            image.ByDto(GetDefaultImage(), files);
        }
    }
}
