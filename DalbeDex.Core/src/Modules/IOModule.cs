/*
 * Exposes file and directory operations to Lua scripts, with script paths resolved through
 * Platform.Context.Folder before use. Most functions that create, delete or write through a script
 * path first pass the resolved path to ValidateAccess, which admits only paths inside the UserData
 * folder; a refusal comes back as ERROR_ACCESS, except in JsonOpen, which throws. JSON documents
 * are opened into JsonFile elements kept in the module's Handles table, and scripts then use the
 * returned integer handle with JsonGet, JsonSet, JsonCommit and JsonClose. The search functions
 * report each match by calling a Lua handler through Platform.RunFunction.
 */
using Newtonsoft.Json.Linq;
using NLua;
using DalbeDex.Core;
using DalbeDex.Core.Luas;
using DalbeDex.Core.Utils;
using DalbeDex.Luas;
using DalbeDex.Platforms;
using DalbeDex.Reflection.Attributes;
using System;
using System.IO;
using System.Linq;

namespace DalbeDex.Modules
{
    [PlatformModule(16)]
    public class IOModule : PlatformModule
    {
        #region Common

        [PlatformConst(85)]
        public static readonly string USER_DATA = "UserData";

        [PlatformConst(90)]
        public static readonly string LUA = "Lua";

        /// <summary>
        /// Status codes returned by the mutating functions: OK on success and ERROR_ACCESS when
        /// ValidateAccess refuses the path. A cancelled dialog returns 0, which differs from both.
        /// </summary>
        [PlatformConst(95)]
        public static readonly int OK = 1;

        [PlatformConst(100)]
        public static readonly int ERROR_ACCESS = 10;

        public IOModule(Platform platform) : base(platform)
        { }

        public IOModule() : this(null)
        { }

        #endregion

        #region Functions

        [PlatformFunction(116)]
        public string CombinePath(params object[] args)
        {
            // Each argument goes through ToString before Path.Combine, so scripts may pass numbers
            // as segments. For example, ("logs", 7, "a.txt") gives logs\7\a.txt on Windows. A null
            // argument throws on the ToString call.
            return Path.Combine(args.Select(a => a.ToString()).ToArray());
        }

        [PlatformFunction(127)]
        public void SearchDirectories(string path, string pattern, LuaFunction handler)
        {
            // The search runs on the resolved path, so every enumerated result carries that
            // resolved location as a prefix.
            path = Platform.Context.Folder.GetPath(path);
            foreach (string folder in string.IsNullOrWhiteSpace(pattern)
                ? Directory.EnumerateDirectories(path)
                : Directory.EnumerateDirectories(path, pattern))
            {
                string shortName = folder.Replace(path, string.Empty).Substring(1);
                string fullName = folder.Replace(Platform.Context.Folder.GetPath(), string.Empty).Substring(1);
                // The handler receives shortName first, then fullName.
                Platform.RunFunction(handler, shortName, fullName);
            }
        }

        [PlatformFunction(147)]
        public void SearchFiles(string path, string pattern, LuaFunction handler)
        {
            path = Platform.Context.Folder.GetPath(path);
            // Resolution and name stripping work as in SearchDirectories. Without a pattern,
            // EnumerateFiles lists only the top folder's files and does not descend into
            // subfolders.
            foreach (string file in string.IsNullOrWhiteSpace(pattern)
                ? Directory.EnumerateFiles(path)
                : Directory.EnumerateFiles(path, pattern))
            {
                string shortName = file.Replace(path, string.Empty).Substring(1);
                string fullName = file.Replace(Platform.Context.Folder.GetPath(), string.Empty).Substring(1);
                Platform.RunFunction(handler, shortName, fullName);
            }
        }

        [PlatformFunction(166)]
        public int FileCreate(string path)
        {
            path = Platform.Context.Folder.GetPath(path);
            // Validation runs on the resolved path, so the UserData check applies to the real
            // target rather than the script's relative text.
            if (!ValidateAccess(path))
            {
                return ERROR_ACCESS;
            }
            // File.Create truncates an existing file to zero length, so calling this on a file
            // that holds data empties it. The stream is opened only to create the file.
            using (FileStream fs = File.Create(path))
            {
                fs.Close();
            }
            return OK;
        }

        [PlatformFunction(183)]
        public int FileDelete(string path)
        {
            path = Platform.Context.Folder.GetPath(path);
            if (!ValidateAccess(path))
            {
                return ERROR_ACCESS;
            }
            // File.Delete does not throw when the file is absent, so deleting a missing file still
            // returns OK.
            File.Delete(path);
            return OK;
        }

        [PlatformFunction(197)]
        public int DirectoryCreate(string path)
        {
            path = Platform.Context.Folder.GetPath(path);
            if (!ValidateAccess(path))
            {
                return ERROR_ACCESS;
            }
            // CreateDirectory also creates any missing parent folders and succeeds when the folder
            // already exists.
            Directory.CreateDirectory(path);
            return OK;
        }

        [PlatformFunction(211)]
        public int DirectoryDelete(string path)
        {
            path = Platform.Context.Folder.GetPath(path);
            if (!ValidateAccess(path))
            {
                return ERROR_ACCESS;
            }
            // Without the recursive flag, Directory.Delete throws when the folder is not empty, so
            // scripts must empty it first.
            Directory.Delete(path);
            return OK;
        }

        [PlatformFunction(225)]
        public bool FileExists(string path)
        {
            // The existence checks are not passed through ValidateAccess and answer for any
            // resolved path.
            path = Platform.Context.Folder.GetPath(path);
            return File.Exists(path);
        }

        [PlatformFunction(237)]
        public LuaTableWrapper FileInfo(string path, string format = "")
        {
            // An empty format falls back to a day.month.year, 24-hour hours:minutes pattern,
            // applied to all three timestamps.
            if (format.IsNullOrEmpty())
            {
                format = "dd.MM.yyyy HH:mm";
            }
            path = Platform.Context.Folder.GetPath(path);
            // A missing file yields null rather than a table, so scripts must test the result.
            // fullName is made relative to the GetPath() root in the same way as in the search
            // functions.
            if (File.Exists(path))
            {
                FileInfo fileInfo = new FileInfo(path);
                LuaTableWrapper info = new LuaTableWrapper();
                info["name"] = Path.GetFileName(path);
                info["fullName"] = path.Replace(Platform.Context.Folder.GetPath(), string.Empty).Substring(1);
                info["size"] = fileInfo.Length;
                info["createAt"] = fileInfo.CreationTime.ToString(format);
                info["updateAt"] = fileInfo.LastWriteTime.ToString(format);
                info["accessAt"] = fileInfo.LastAccessTime.ToString(format);
                return info;
            }
            else
            {
                return null;
            }
        }

        [PlatformFunction(264)]
        public int FileAppend(string path, string text)
        {
            path = Platform.Context.Folder.GetPath(path);
            if (!ValidateAccess(path))
            {
                return ERROR_ACCESS;
            }
            // File.AppendText creates the file when it is absent and writes the text exactly as
            // given, with no line break added.
            using (StreamWriter writer = File.AppendText(path))
            {
                writer.Write(text);
            }
            return OK;
        }

        /// <summary>
        /// Writes to the path exactly as passed, without resolving it through the context folder
        /// and without calling ValidateAccess.
        /// </summary>
        public int FileAppendDirect(string path, string text)
        {
            using (StreamWriter writer = File.AppendText(path))
            {
                writer.Write(text);
            }
            return OK;
        }

        [PlatformFunction(290)]
        public string FileRead(params string[] paths)
        {
            // All segments go to GetPath together, and the whole file is returned as one string. A
            // missing file throws from File.ReadAllText.
            return File.ReadAllText(Platform.Context.Folder.GetPath(paths));
        }

        /// <summary>
        /// Reads the path exactly as passed, with no folder resolution.
        /// </summary>
        public string FileReadDirect(string path)
        {
            return File.ReadAllText(path);
        }

        [PlatformFunction(306)]
        public bool DirectoryExists(string path)
        {
            path = Platform.Context.Folder.GetPath(path);
            return Directory.Exists(path);
        }

        /// <summary>
        /// Accepts a path only if it is the UserData folder itself or lies inside it, comparing
        /// case-insensitively. GetFullPath resolves '..' segments first, so a path is judged by
        /// where it really lands.
        /// </summary>
        private bool ValidateAccess(string path)
        {
            string root = Platform.Context.Folder.UserData.GetPath();
            // An empty root falls back to the current directory. Trailing separators are trimmed
            // so that exactly one can be appended for the prefix test below.
            string fullRoot = Path.GetFullPath(string.IsNullOrEmpty(root) ? "." : root)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string fullPath = Path.GetFullPath(path);
            if (fullPath.Equals(fullRoot, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            // The appended separator stops sibling folders from matching. With root C:\R\UserData,
            // the path C:\R\UserData2\f is refused while C:\R\UserData\f is accepted.
            return fullPath.StartsWith(fullRoot + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        public int SaveFile(string fileName, string content)
        {
            fileName = Platform.Context.Folder.GetPath(fileName);
            if (!ValidateAccess(fileName))
            {
                return ERROR_ACCESS;
            }
            // WriteAllText replaces any existing content of the file.
            File.WriteAllText(fileName, content);
            return OK;
        }

        public int SaveFileDialog(string content)
        {
            // The target file comes from the user's choice in the dialog and is written without a
            // ValidateAccess check. A cancelled or closed dialog returns 0.
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.Filter = ".csv)|*.csv";
            bool? result = dialog.ShowDialog();
            if (result != true)
            {
                return 0;
            }
            File.WriteAllText(dialog.FileName, content);
            return OK;
        }

        #endregion

        #region Json

        /// <summary>
        /// Holds one JSON document in memory for a handle. Set marks it changed, and Save writes
        /// the whole document back only if something changed since the last Load or Save.
        /// </summary>
        private class JsonFile : LuaElement
        {
            private string _fileName;
            private JObject _json;
            private bool _changed;

            public JsonFile(string fileName, bool create)
            {
                _fileName = fileName;
                _json = new JObject();
                _changed = false;
                // With create true, an existing file is not read: the document starts empty and
                // the first Save replaces the file. With create false and no file, the document
                // also starts empty.
                if (!create && File.Exists(_fileName))
                {
                    Load();
                }
            }

            public object Get(string path)
            {
                // SelectToken accepts a JSONPath-style path. Only primitive values are returned,
                // so an object, an array or a missing path all give null.
                if (_json.SelectToken(path) is JValue value)
                {
                    return value.Value;
                }
                return null;
            }

            public void Set(string path, object value)
            {
                // The path is split on dots and walked from the root. An empty object is created
                // for each missing step, and any step holding a non-object value is replaced by
                // one. For example, Set("a.b", 5) on {"a":3} gives {"a":{"b":5}}. Brackets are
                // taken literally as part of a key.
                string[] parts = path.Split('.');
                JObject node = _json;
                for (int i = 0; i < parts.Length; i++)
                {
                    if (i == parts.Length - 1)
                    {
                        node[parts[i]] = new JValue(value);
                    }
                    else
                    {
                        if (node[parts[i]] is JObject objectNode)
                        {
                            node = objectNode;
                        }
                        else
                        {
                            JObject childNode = new JObject();
                            node[parts[i]] = childNode;
                            node = childNode;
                        }
                    }
                }
                _changed = true;
            }

            public void Load()
            {
                // Replaces the in-memory document and discards unsaved changes. Invalid JSON
                // throws from JObject.Parse.
                _json = JObject.Parse(File.ReadAllText(_fileName));
                _changed = false;
            }

            public void Save()
            {
                // An unchanged document is not written, so repeated commits leave the file
                // untouched.
                if (_changed)
                {
                    File.WriteAllText(_fileName, _json.ToString());
                    _changed = false;
                }
            }
        }

        [PlatformFunction(344)]
        public int JsonOpen(string fileName, bool create)
        {
            string newFileName = Platform.Context.Folder.GetPath(fileName);
            // Here a refused path raises an exception to the script instead of returning
            // ERROR_ACCESS.
            if (!ValidateAccess(newFileName))
            {
                throw new Exception($"Wrong file name '{fileName}'. Use USER_DATA folder to work with json.");
            }
            // The element is registered in Handles, and its integer Handle is what scripts pass to
            // the other Json functions.
            return Handles.Add(new JsonFile(Platform.Context.Folder.GetPath(fileName), create)).Handle;
        }

        [PlatformFunction(357)]
        public int JsonOpenDialog(bool create)
        {
            // A save dialog is shown when create is true and an open dialog otherwise. Cancelling
            // returns 0 instead of a handle.
            string fileName = string.Empty;
            if (create)
            {
                Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
                dialog.Filter = $"Json files(*.json)|*.json";
                bool? result = dialog.ShowDialog();
                if (result != true)
                {
                    return 0;
                }
                fileName = dialog.FileName;
            }
            else
            {
                Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
                dialog.Filter = $"Json files(*.json)|*.json";
                bool? result = dialog.ShowDialog();
                if (result != true)
                {
                    return 0;
                }
                fileName = dialog.FileName;
            }
            return Handles.Add(new JsonFile(Platform.Context.Folder.GetPath(fileName), create)).Handle;
        }

        [PlatformFunction(386)]
        public object JsonGet(int handle, string path)
        {
            // Handles.Get resolves the handle to its JsonFile, and the path follows JsonFile.Get's
            // JSONPath syntax.
            return Handles.Get<JsonFile>(handle).Get(path);
        }

        [PlatformFunction(397)]
        public void JsonSet(int handle, string path, object value)
        {
            // Changes stay in memory until JsonCommit or JsonClose.
            Handles.Get<JsonFile>(handle).Set(path, value);
        }

        [PlatformFunction(406)]
        public void JsonCommit(int handle)
        {
            Handles.Get<JsonFile>(handle).Save();
        }

        [PlatformFunction(415)]
        public void JsonClose(int handle)
        {
            // Pending changes are saved before the handle is removed, so closing keeps every
            // earlier JsonSet.
            Handles.Get<JsonFile>(handle).Save();
            Handles.Remove<JsonFile>(handle);
        }

        #endregion

    }
}
