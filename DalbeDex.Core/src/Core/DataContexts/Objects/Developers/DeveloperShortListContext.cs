using DalbeDex.Core.Services.Dtos.Objects.Developers;

namespace DalbeDex.Core.DataContexts.Objects.Developers
{
    public class DeveloperShortListContext : DtoDataListContext<DeveloperShortContext, DeveloperShortDto>
    {
        /// <summary>
        /// Sorted by name, so the list order follows the current locale.
        /// </summary>
        protected override void SortDefault()
        {
            Sort((item) => item.Name);
        }
    }
}
