/*
 * Manages a device's folder on disk: the constructor makes Lua, Files, UserData, Firmwares and
 * Photos subfolders under the device root from ObjectFiles, and the methods build paths inside
 * them. Firmwares are kept either directly as Firmwares/{id} or as Firmwares/{key}/{id}, with one
 * folder per key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using DalbeDex.Core.Services.Entities;
using DalbeDex.Core.Utils;

namespace DalbeDex.Core.Services.Files
{
	public class DeviceFiles : ObjectFiles
	{
		private const String FOLDER = "Devices";

		private readonly String _lua;

		private readonly String _files;

		private readonly String _photos;

		private readonly String _firmwares;

		private readonly String _userData;

		public DeviceFiles(String id)
			: base(id, ObjectType.Device)
		{
			_lua = CreateFolder("Lua");
			_files = CreateFolder("Files");
			_userData = CreateFolder("UserData");
			_firmwares = CreateFolder("Firmwares");
			_photos = CreateFolder("Photos");
		}

		protected override string GetObjectFolder()
		{
			return FOLDER;
		}

		public Boolean HasLua()
		{
			// True only if the Lua folder exists and contains at least one file or subfolder.
			return Directory.Exists(_lua) && (Directory.GetDirectories(_lua).Length != 0 || Directory.GetFiles(_lua).Length != 0);
		}

		public void ClearLua()
		{
			IOHelper.Delete(_lua);
		}

		/// <summary>
		/// Without a key gives Root/Firmwares/{id}, with key "k" gives Root/Firmwares/k/{id};
		/// neither path is created, and an empty id yields null through GetPath.
		/// </summary>
		public String GetFirmware(String id, String key = null)
		{
			if (String.IsNullOrEmpty(key))
				return GetPath("Firmwares", id);
			else
				return GetPath("Firmwares", key, id);
		}

		/// <summary>
		/// For each key folder under Firmwares returns the path of id inside it, whether that file
		/// exists or not; Directory.GetDirectories throws if the Firmwares folder has been removed.
		/// </summary>
		public List<String> GetKeyedFirmwares(String id)
		{
			return Directory.GetDirectories(_firmwares).Select(d => GetPath("Firmwares", Path.GetFileName(d), id)).ToList();
		}

		public List<String> GetKeyedFirmwareFolders()
		{
			return Directory.GetDirectories(_firmwares).ToList();
		}

		public String GetDeviceFile(String id)
		{
			return GetPath("Files", id);
		}

		public String GetPhoto(String id)
		{
			return GetPath("Photos", id);
		}

		public String Lua
		{
			get
			{
				return _lua;
			}
		}

		public String Files
		{
			get
			{
				return _files;
			}
		}

		public String Photos
		{
			get
			{
				return _photos;
			}
		}

		public String Firmwares
		{
			get
			{
				return _firmwares;
			}
		}

		public String UserData
		{
			get
			{
				return _userData;
			}
		}
	}
}
