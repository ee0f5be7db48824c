/*
 * Describes a downloadable file: id and name plus optional version, description, type and
 * timestamp.
 */
using System;
using System.IO;

using Newtonsoft.Json;

namespace DalbeDex.Core.Services.Entities
{
    public class FileInfo : IDNameEntity
    {
        [JsonProperty("version")]
        public Int32? Version { get; set; }

        [JsonProperty("description")]
        public String Description { get; set; }

        [JsonProperty("type")]
        public String Type { get; set; }

        [JsonProperty("ts")]
        public Int64? Ts { get; set; }

        /// <summary>
        /// Builds the local file name from ID and the extension of Name, e.g. ID "f7" and Name
        /// "fw.bin" give "f7.bin"; null when Name is null or empty.
        /// </summary>
        public String GetStoreName()
        {
            if (String.IsNullOrEmpty(Name)) return null;
            String ext = Path.GetExtension(Name);

            return ID + ext;
        }
    }
}
