using System;
using System.Collections.Generic;
using System.Linq;
using DalbeDex.Services.Dtos;

namespace DalbeDex.Core.DataContexts
{
    /// <summary>
    /// A list of contexts built from DTOs and kept in step with them by ID.
    /// </summary>
    public class DtoDataListContext<TContext, TDto> : DataListContextBase<TContext>
        where TContext : DtoDataContext<TDto>
        where TDto : IDDto
    {
        protected virtual TContext CreateItem(TDto dto)
        {
            var item = Activator.CreateInstance<TContext>();
            item.Dto = dto;
            return item;
        }

        /// <summary>
        /// Items are reused by ID with the new DTO, the missing ones are created and the rest are
        /// dropped. Null counts as an empty list.
        /// </summary>
        public void Update(IEnumerable<TDto> dtos)
        {
            var list = dtos?.ToList() ?? new List<TDto>();

            foreach (var item in this.Where(i => !list.Exists(d => d.ID == i.ID)).ToList())
                Remove(item);

            foreach (var dto in list)
            {
                var item = this.FirstOrDefault(i => i.ID == dto.ID);
                if (item != null)
                    item.Dto = dto;
                else
                    Add(CreateItem(dto));
            }

            SortDefault();
        }
    }
}
