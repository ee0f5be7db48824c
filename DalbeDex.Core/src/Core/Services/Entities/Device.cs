/*
 * Device record deserialized from JSON, tied to ObjectType.Device through its base, with a
 * manufacturer id, photo, file, script and firmware entries and device types; the Manufacturer
 * link is set by code, not read from JSON, and feeds GetFullName.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

namespace DalbeDex.Core.Services.Entities
{
    public class Device : ObjectBase
    {
        public Device()
            : base(ObjectType.Device)
        {
        }

        #region Properties

        [JsonProperty("manufacturer_id")]
        public String ManufacturerID { get; set; }

        [JsonProperty("photos")]
        public List<FileInfo> Photos { get; set; }

		[JsonProperty("files")]
		public List<FileInfo> Files { get; set; }

		[JsonProperty("lua")]
		public FileInfo Lua { get; set; }

		[JsonProperty("firmwares")]
		public List<FirmwareInfo> Firmwares { get; set; }

        [JsonProperty("device_types")]
        public List<DeviceType> DeviceTypes { get; set; }

        #region Extension Properties

        /// <summary>
        /// Has no JsonProperty, so under opt-in serialization it is neither read from nor written
        /// to JSON.
        /// </summary>
        public Manufacturer Manufacturer { get; set; }

        #endregion Extension Properties

        #endregion Properties

        /// <summary>
        /// Appends the manufacturer's name in brackets when one is linked, e.g. Name "X1" with
        /// manufacturer name "Maker" gives "X1 (Maker)"; otherwise returns Name alone.
        /// </summary>
        public String GetFullName()
        {
            String str = Name;
            if (Manufacturer != null)
            {
                str += String.Format(" ({0})", Manufacturer.Name);
            }
            return str;
        }
    }
}
