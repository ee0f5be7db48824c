/*
 * Wraps one gallery file DTO for a device and keeps an ImageContext in step with it. Each time the
 * DTO changes, the file is pushed into the owned image, and disposing the item also disposes that
 * image.
 */
using DalbeDex.Services;
using DalbeDex.Services.Dtos;

namespace DalbeDex.Core.DataContexts.Objects.Devices
{
    public class GalleryImageContext : DtoDataContext<FileDto>
    {
        private readonly DeviceContext _device;
        private readonly ImageContext _image;

        public GalleryImageContext(DeviceContext device)
        {
            _device = device;
            _image = new ImageContext();
        }

        /// <summary>
        /// The image is created and owned here, so it is disposed after the base cleanup.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            _image.Dispose();
        }

        /// <summary>
        /// Gives the base class the device's Gallery folder as the folder for this item's images.
        /// </summary>
        protected override FennelinFolder GetImagesFolder() =>
            _device.Folder.Gallery;

        protected override void OnDtoChanged(FileDto dto)
        {
            // Base handling runs first, then the new file is loaded into Image.
            base.OnDtoChanged(dto);
            SetImageContext(Image, dto);
        }

        public ImageContext Image => _image;
    }
}
