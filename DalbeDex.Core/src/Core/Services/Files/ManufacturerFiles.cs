/*
 * Folder manager for a manufacturer: puts its files under the Manufacturers folder of the current
 * user's data root.
 */
using System;

using DalbeDex.Core.Services.Entities;

namespace DalbeDex.Core.Services.Files
{
	public class ManufacturerFiles : ObjectFiles
	{
		private const String FOLDER = "Manufacturers";

		public ManufacturerFiles(String id)
			: base(id, ObjectType.Manufacturer)
		{
		}

		protected override string GetObjectFolder()
		{
			return FOLDER;
		}
	}
}
