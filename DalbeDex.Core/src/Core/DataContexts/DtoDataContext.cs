using DalbeDex.Core.DataContexts.Commands;
using DalbeDex.Core.Services.Dtos;
using DalbeDex.Services.Dtos;

namespace DalbeDex.Core.DataContexts
{
    /// <summary>
    /// Context over one DTO; setting the DTO sets the ID.
    /// </summary>
    public class DtoDataContext<TDto> : IDDataContext
        where TDto : IDDto
    {
        private TDto _dto;
        private CommandContext _doubleClickCommand;

        protected virtual void OnDtoChanged(TDto dto)
        {
        }

        protected virtual string GetDefaultImage()
        {
            return null;
        }

        protected virtual FennelinFolder GetImagesFolder()
        {
            return null;
        }

        /// <summary>
        /// Shows the first file whose local copy exists in the images folder, else the default
        /// image.
        /// </summary>
        protected virtual void SetImageContext(ImageContext image, params FileDto[] files)
        {
            var folder = GetImagesFolder();
            if (folder != null && files != null)
            {
                foreach (var file in files)
                {
                    var path = file.IsEmpty() ? null : folder.GetExistsPath(file.ID);
                    if (path != null)
                    {
                        image.ByUri(path);
                        return;
                    }
                }
            }
            image.ByResource(GetDefaultImage());
        }

        public TDto Dto
        {
            get => _dto;
            set
            {
                _dto = value;
                ID = value?.ID;
                // A null DTO (an uninstalled device left in the work area) is not translated.
                if (value != null)
                    OnDtoChanged(value);
                OnPropertyChanged(nameof(Dto));
            }
        }

        public CommandContext DoubleClickCommand
        {
            get => _doubleClickCommand;
            set => SetProperty(ref _doubleClickCommand, value);
        }
    }
}
