/*
 * JSON shapes for a device's full record: its developer, gallery images, typed info documents, a
 * Lua script file and firmware groups. Firmware data nests from device to firmware types, then to
 * firmwares, then to each firmware's file. Documentation nests from device to info types, then to
 * infos, then to their files, and each info can also hold a file per locale.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using DalbeDex.Core.Services.Dtos.Objects.Developers;
using DalbeDex.Resources;
using DalbeDex.Services.Dtos;

namespace DalbeDex.Core.Services.Dtos.Objects.Devices {
    // ---
    public class DeviceShortDto : ObjectDto {
        [JsonProperty( "developer" )]
        public DeveloperShortDto Developer { get; set; }
    }

	// ---
	public class DeviceDto : DeviceShortDto {
		/// <summary>
		/// Holds the developer as a plain ID, in addition to the inherited Developer object.
		/// </summary>
		[JsonProperty( "developer_id" )]
		public string DeveloperID { get; set; }

		[JsonProperty( "gallery_images" )]
		public List<FileDto> Gallery { get; set; }

		[JsonProperty( "info_types" )]
		public List<InfoTypeDto> InfoTypes { get; set; }

		[JsonProperty( "lua" )]
		public LuaDto Lua { get; set; }

		/// <summary>
		/// The JSON key is "device_types", although the property is named FirmwareTypes.
		/// </summary>
		[JsonProperty( "device_types" )]
		public List<FirmwareTypeDto> FirmwareTypes { get; set; }
	}

    // ---
    public class FirmwareDto : IDDto {
		[JsonProperty( "number" )]
		public int Number { get; set; }

		[JsonProperty( "description" )]
		public string Description { get; set; }

		[JsonProperty( "file" )]
		public FileDto File { get; set; }
	}

	// ---
	public class FirmwareTypeDto : IDNameDto {
		[JsonProperty( "description" )]
		public string Description { get; set; }

		/// <summary>
		/// Kept as a plain string, and nothing in these types interprets it.
		/// </summary>
		[JsonProperty( "crypt_type" )]
		public string CryptType { get; set; }

		[JsonProperty( "firmwares" )]
		public List<FirmwareDto> Firmwares { get; set; }
	}

    // ---
    public class InfoDto : ObjectBaseDto<InfoLocaleDto> {
        [JsonProperty( "extension" )]
        public string Extension { get; set; }

        [JsonProperty( "file" )]
        public FileDto File { get; set; }
    }

    // ---
    public class InfoLocaleDto : ObjectLocaleDto {
        /// <summary>
        /// Each locale entry can carry its own extension and file, matching the fields on InfoDto.
        /// </summary>
        [JsonProperty( "extension" )]
        public string Extension { get; set; }

        [JsonProperty( "file" )]
        public FileDto File { get; set; }
    }

    // ---
    public class InfoTypeDto : ObjectBaseDto<InfoTypeLocaleDto> {

        [JsonProperty( "infos" )]
        public List<InfoDto> Infos { get; set; }
	}
    
	// ---
	public class InfoTypeLocaleDto : ObjectLocaleDto {
	}

	// ---
	public class LuaDto : IDNameDto {
		[JsonProperty( "file" )]
		public FileDto File { get; set; }
	}
}
