/*
 * A developer entry shown in search results, which loads its image straight from the given files
 * together with the default image.
 */
using DalbeDex.Core.DataContexts;
using DalbeDex.Core.DataContexts.Objects.Developers;
using DalbeDex.Services.Dtos;

namespace DalbeDex.Core.DataContexts.Objects.Search
{
    public class DeveloperSearchItemContext : DeveloperShortContext
    {
        /// <summary>
        /// Replaces the base image logic: the default image and the files go to ByDto together.
        /// </summary>
        protected override void SetImageContext(ImageContext image, params FileDto[] files)
        {
            image.ByDto(GetDefaultImage(), files);
        }
    }
}
