/*
 * Base for entities carrying a string id read from JSON "id".
 */
using System;
using Newtonsoft.Json;

namespace DalbeDex.Core.Services.Entities
{
	public class IDEntity : EntityBase
	{
		[JsonProperty("id")]
		public String ID { get; set; }
	}
}
