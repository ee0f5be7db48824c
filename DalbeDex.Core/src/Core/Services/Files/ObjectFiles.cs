/*
 * Builds and creates folders under the AppData root, split by user name, and gives each object a
 * folder of its own whose kind folder a subclass chooses. Static helpers work on the per-user data
 * folder, instance helpers on the object's folder. Every path helper returns null when any part is
 * null or empty, so callers must check for null rather than expect an exception. The user folder
 * is looked up from the local settings on every call, so a user switch changes where later paths
 * point, while an existing instance keeps the root it was built with.
 */
using System;
using System.IO;

using DalbeDex.Core.Services.Entities;
using DalbeDex.Core.Utils;

namespace DalbeDex.Core.Services.Files
{
	/// <summary>
	/// Base for per-object folders under AppData/Fennelin/DalbeDex/{user}/{kind}/{id}.
	/// </summary>
	public abstract class ObjectFiles
	{
		public const String FENNELIN = "Fennelin";

		public const String DALBEDEX = "DalbeDex";

		private static String _rootPath;

		private readonly ObjectType _type;

		private readonly String _id;

		private readonly String _root;

		static ObjectFiles()
		{
			// Runs once before first use, creating the root folder if missing; existing folders
			// are left alone.
			_rootPath = CreateFolderInternal(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), FENNELIN, DALBEDEX);
		}

		private static String GetUserFolder()
		{
			// A null or empty user name maps to the folder "_"; the folder is created on each call
			// if missing, and Local.Settings.User must be non-null.
			var username = String.IsNullOrEmpty(DataManager.Local.Settings.User.Name) ? "_" : DataManager.Local.Settings.User.Name;
			return CreateFolderInternal(_rootPath, username);
		}

		private static String GetPathInternal(params String[] paths)
		{
			// An empty list or any null or empty part gives null, so an empty inner list
			// propagates, e.g. GetPath() with no parts returns null.
			if (ObjectFiles.IsNullOrEmpty(paths)) return null;

			return Path.Combine(paths);
		}

		private static String CreateFolderInternal(params String[] paths)
		{
			String path = GetPathInternal(paths);
			if (String.IsNullOrEmpty(path)) return null;

			if (!Directory.Exists(path))
				Directory.CreateDirectory(path);

			return path;
		}

        private static String CreateFileFolderInternal(params String[] paths)
        {
            String path = GetPathInternal(paths);
            if (String.IsNullOrEmpty(path)) return null;

            // Only the parent folder is created; the last part is taken as a file name.
            String dir = Path.GetDirectoryName(path);
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);

            return path;
        }

		private static String GetExistsInternal(params String[] paths)
		{
			String path = GetPathInternal(paths);
			if (String.IsNullOrEmpty(path)) return null;

			if (!File.Exists(path) && !Directory.Exists(path)) return null;

			return path;
		}

		public static Boolean IsNullOrEmpty(params String[] paths)
		{
			if (paths == null || paths.Length == 0) return true;
			foreach (String path in paths)
				if (String.IsNullOrEmpty(path)) return true;
			return false;
		}

		public static String GetRootPath(params String[] paths)
		{
			return GetPathInternal(_rootPath, GetPathInternal(paths));
		}

		public static String GetDataPath(params String[] paths)
		{
			return GetPathInternal(GetUserFolder(), GetPathInternal(paths));
		}

		public static String CreateDataFolder(params String[] paths)
		{
			return CreateFolderInternal(GetUserFolder(), GetPathInternal(paths));
		}

		public static String GetExistsDataPath(params String[] paths)
		{
			return GetExistsInternal(GetUserFolder(), GetPathInternal(paths));
		}

		public static String GetDataRoot()
		{
			return GetExistsInternal(GetUserFolder());
		}

		public static void RemoveDataFile(params String[] paths)
		{
			String path = GetDataPath(paths);
			if (!String.IsNullOrEmpty(path) && File.Exists(path))
				File.Delete(path);
		}

		public ObjectFiles(String id, ObjectType type)
		{
			_type = type;
			_id = id;
			// GetObjectFolder is called here, before a subclass constructor body runs, so
			// overrides must not depend on subclass fields; the object folder is created at
			// construction.
			_root = CreateFolderInternal(GetUserFolder(), GetObjectFolder(), _id);
		}

		protected abstract String GetObjectFolder();

		public String GetPath(params String[] paths)
		{
			return GetPathInternal(_root, GetPathInternal(paths));
		}

		public String CreateFolder(params String[] paths)
		{
			return CreateFolderInternal(_root, GetPathInternal(paths));
		}

		public String GetExistsPath(params String[] paths)
		{
			return GetExistsInternal(_root, GetPathInternal(paths));
		}

        public String CreateFileFolder(params String[] paths)
        {
            return CreateFileFolderInternal(_root, GetPathInternal(paths));
        }

		public void RemoveFile(params String[] paths)
		{
			String path = GetPath(paths);
			if (!String.IsNullOrEmpty(path) && File.Exists(path))
				File.Delete(path);
		}

		public void Remove()
		{
			if (Directory.Exists(_root))
			{
				IOHelper.Delete(_root);
				Directory.Delete(_root);
			}
		}

		public String Root
		{
			get { return _root; }
		}
	}
}
