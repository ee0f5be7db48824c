/*
 * Keeps a list of gallery image items for one device; each incoming file DTO becomes a
 * GalleryImageContext tied to the same device.
 */
using DalbeDex.Services.Dtos;

namespace DalbeDex.Core.DataContexts.Objects.Devices
{
    public class GalleryContext : DtoDataListContext<GalleryImageContext, FileDto>
    {
        private readonly DeviceContext _device;

        public GalleryContext(DeviceContext device)
        {
            _device = device;
        }

        /// <summary>
        /// Every item gets the shared device so it can resolve its images in that device's gallery
        /// folder.
        /// </summary>
        protected override GalleryImageContext CreateItem(FileDto dto) =>
            new GalleryImageContext(_device) { Dto = dto };
    }
}
