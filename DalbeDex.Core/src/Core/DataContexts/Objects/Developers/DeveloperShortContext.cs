using DalbeDex.Core.DataContexts.Objects.Devices;
using DalbeDex.Core.Services.Dtos.Objects;
using DalbeDex.Core.Services.Dtos.Objects.Developers;

namespace DalbeDex.Core.DataContexts.Objects.Developers
{
    /// <summary>
    /// Base developer context with its on-disk folder and its devices.
    /// </summary>
    public class DeveloperShortContext<T> : ObjectContext<T>
        where T : DeveloperShortDto
    {
        /// <summary>
        /// Resource file name shown when no icon or image file has a local copy.
        /// </summary>
        private const string DEFAULT_DEVELOPER_IMAGE_RESOURCE = "device.png";
        private readonly DeviceShortListContext _devices;
        private DeveloperFolder _folder;

        /// <summary>
        /// A developer's folder: the user folder, then Developers, then the developer ID, with an
        /// Images subfolder for its icon and image files. Building one reads the current user's
        /// folder, so a user must be set.
        /// </summary>
        public class DeveloperFolder : FennelinFolder
        {
            private const string DEVELOPERS_FOLDER = "Developers";
            private const string IMAGES_FOLDER = "Images";

            private readonly string _developerID;
            private readonly FennelinFolder _images;

            /// <summary>
            /// The folder sits under the user's Developers folder, named after the developer ID.
            /// </summary>
            public DeveloperFolder(string developerID) : base(FennelinApplication.Current.Context.User.Folder.GetPath(), DEVELOPERS_FOLDER, developerID)
            {
                this._developerID = developerID;
                this._images = this.GetFolder(IMAGES_FOLDER);
            }

            public string DeveloperID => this._developerID;
            public FennelinFolder Images => this._images;
        }

        public DeveloperShortContext()
        {
            // Created once and kept for the context's life; Dispose disposes it.
            this._devices = new DeviceShortListContext();
        }

        public override void Dispose()
        {
            this._devices.Dispose();
            base.Dispose();
        }

        protected override void Translate(T dto, ObjectLocaleDto dtoLocale, LocaleContext locale)
        {
            base.Translate(dto, dtoLocale, locale);
            // The device list gets the same locale, so a locale change reaches the developer's
            // devices as well.
            this._devices.ChangeLocale(locale);
        }

        protected override string GetDefaultImage()
        {
            return DEFAULT_DEVELOPER_IMAGE_RESOURCE;
        }

        protected override FennelinFolder GetImagesFolder()
        {
            // Null while Dto is null, which makes SetImageContext show the default image.
            return this.Folder?.Images;
        }

        public DeveloperFolder Folder
        {
            // Rebuilt lazily whenever the Dto ID changes, and dropped when Dto becomes null.
            get
            {
                // Comparing by ID means setting a new DTO for the same developer keeps the folder
                // object.
                if (this.Dto == null)
                    this._folder = null;
                else if (this._folder == null || this._folder.DeveloperID != this.Dto.ID)
                    this._folder = new DeveloperFolder(this.Dto.ID);
                return this._folder;
            }
        }

        public DeviceShortListContext Devices => this._devices;
    }

    /// <summary>
    /// Closed form used as the item type of DeveloperShortListContext and as the base of the search
    /// item context.
    /// </summary>
    public class DeveloperShortContext : DeveloperShortContext<DeveloperShortDto>
    {
    }
}
