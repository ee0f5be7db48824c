/*
 * IsEmpty treats a null FileDto, or one whose ID is null or empty, as empty.
 */
using DalbeDex.Services.Dtos;

namespace DalbeDex.Core.Services.Dtos {

    // ---
    public static class DtoExtension {

        public static bool IsEmpty( this FileDto dto ) {
            return dto == null || string.IsNullOrEmpty( dto.ID );
        }
    }
}
