/*
 * Lets scripts read and write files and directories, and edit JSON files, with every script path
 * first resolved through the DeviceFiles service's GetPath. The create, delete and append calls
 * then pass the resolved path to ValidateAccess. A path outside the UserData directory returns
 * ERROR_ACCESS and the disk is not touched. JsonOpen instead throws for such a path. Each open
 * JSON file lives as a JsonFile instance in Platform.Handles. Scripts pass the returned integer to
 * JsonGet, JsonSet and JsonCommit, and JsonClose saves the file and frees the handle.
 */
using Newtonsoft.Json.Linq;
using NLua;
using DalbeDex.Core.Luas;
using DalbeDex.Core.Platforms;
using DalbeDex.Core.Reflection.Attributes;
using DalbeDex.Core.Services.Files;
using System;
using System.IO;
using System.Linq;

namespace DalbeDex.Core.Modules
{
    [PlatformModule]
    public class IOModule : PlatformModule
    {

        private readonly DeviceFiles _io;
        public DeviceFiles Files => _io;

        public IOModule(Platform platform, DeviceFiles io) : base(platform)
        {
            _io = io;
        }

        [PlatformConst]
        public static readonly string USER_DATA = "UserData";

        [PlatformConst]
        public static readonly string FILES = "Files";

        [PlatformConst]
        public static readonly string LUA = "Lua";

        [PlatformConst]
        public static readonly int OK = 1;

        [PlatformConst]
        public static readonly int ERROR_ACCESS = 10;
        
        [PlatformFunction]
        public string CombinePath(params object[] args)
        {
            // Each argument is converted with ToString before joining, so ("a", 1) gives "a/1" on
            // Unix. A null argument throws, and a later rooted part discards the parts before it,
            // as Path.Combine does.
            return Path.Combine(args.Select(a => a.ToString()).ToArray());
        }

        [PlatformFunction]
        public void SearchDirectories(string path, string pattern, LuaFunction handler)
        {
            path = _io.GetPath(path);

            // An empty or whitespace pattern lists every direct subdirectory; otherwise the
            // pattern filters by name, with wildcards such as "*.bak".
            var dirs = string.IsNullOrWhiteSpace(pattern) ? Directory.EnumerateDirectories(path) : Directory.EnumerateDirectories(path, pattern);
            foreach (var dir in dirs)
            {
                // Every occurrence of the search path is removed, and then the leading separator
                // is dropped. With path "/d/UserData/x", the entry "/d/UserData/x/sub" gives
                // "sub". fullName is the same entry relative to _io.Root, so a root of "/d" gives
                // "UserData/x/sub".
                var shortName = dir.Replace(path, string.Empty).Substring(1);
                var fullName = dir.Replace(_io.Root, string.Empty).Substring(1);

                // The handler runs synchronously once per entry while the enumeration is still
                // reading the directory.
                Platform.RunFunction(handler, shortName, fullName);
            }
        }

        [PlatformFunction]
        public void SearchFiles(string path, string pattern, LuaFunction handler)
        {
            path = _io.GetPath(path);

            var files = string.IsNullOrWhiteSpace(pattern) ? Directory.EnumerateFiles(path) : Directory.EnumerateFiles(path, pattern);
            foreach (var file in files)
            {
                var shortName = file.Replace(path, string.Empty).Substring(1);
                var fullName = file.Replace(_io.Root, string.Empty).Substring(1);

                Platform.RunFunction(handler, shortName, fullName);
            }
        }

        /// <summary>
        /// Creates file
        /// </summary>
        /// <param name="path">Path to file. Must lie in the UserData directory.</param>
        [PlatformFunction]
        public int FileCreate(string path)
        {
            path = _io.GetPath(path);

            if (!ValidateAccess(path))
                return ERROR_ACCESS;

            // File.Create truncates an existing file to zero length. The using block releases the
            // handle before the method returns.
            using (var file = File.Create(path))
                file.Close();

            return OK;
        }

        [PlatformFunction]
        public int FileDelete(string path)
        {
            path = _io.GetPath(path);

            if (!ValidateAccess(path))
                return ERROR_ACCESS;

            // File.Delete does not throw when the file is absent, so deleting a missing file still
            // returns OK.
            File.Delete(path);

            return OK;
        }

        [PlatformFunction]
        public int DirectoryCreate(string path)
        {
            path = _io.GetPath(path);

            if (!ValidateAccess(path))
                return ERROR_ACCESS;

            // Missing parent directories are created as well, and an existing directory is left as
            // it is.
            Directory.CreateDirectory(path);

            return OK;
        }

        [PlatformFunction]
        public int DirectoryDelete(string path)
        {
            path = _io.GetPath(path);

            if (!ValidateAccess(path))
                return ERROR_ACCESS;

            // Not recursive: a directory that still has content makes Directory.Delete throw
            // IOException.
            Directory.Delete(path);

            return OK;
        }

        [PlatformFunction]
        public bool FileExists(string path)
        {
            path = _io.GetPath(path);

            return File.Exists(path);
        }

        [PlatformFunction]
        public int FileAppend(string path, string text)
        {
            path = _io.GetPath(path);

            if (!ValidateAccess(path))
                return ERROR_ACCESS;

            // File.AppendText creates the file when it is missing and adds text at the end without
            // a newline.
            using (StreamWriter sw = File.AppendText(path))
                sw.Write(text);
            
            return OK;
        }

        /// <summary>
        /// Uses the path as given, without GetPath mapping or ValidateAccess, and carries no
        /// PlatformFunction attribute. FileReadDirect below follows the same pattern.
        /// </summary>
        public int FileAppendDirect(string path, string text)
        {
            using (StreamWriter sw = File.AppendText(path))
                sw.Write(text);

            return OK;
        }

        [PlatformFunction]
        public string FileRead(params string[] paths)
        {
            // All parts go to the GetPath overload together; the read is not passed to
            // ValidateAccess, and a missing file throws.
            var fullPath = _io.GetPath(paths);
            return File.ReadAllText(fullPath);
        }

        public string FileReadDirect(string path)
        {
            return File.ReadAllText(path);
        }

        [PlatformFunction]
        public bool DirectoryExists(string path)
        {
            path = _io.GetPath(path);

            return Directory.Exists(path);
        }

        private bool ValidateAccess(string path)
        {
            // The allowed root is the full UserData path, or the process's current directory when
            // UserData is null or empty. Trailing separators are trimmed on both sides so that
            // "/d/UserData/" and "/d/UserData" compare equal.
            var root = string.IsNullOrEmpty(_io.UserData)
                ? Directory.GetCurrentDirectory()
                : Path.GetFullPath(_io.UserData);
            root = root.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

            var fullPath = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

            if (string.Equals(fullPath, root, StringComparison.OrdinalIgnoreCase))
                return true;

            // Requiring the separator after root rejects siblings: "/d/UserData2/f" fails while
            // "/d/UserData/f" passes. GetFullPath has already collapsed "..", so
            // "/d/UserData/../x" becomes "/d/x" and is refused. The comparison ignores case.
            return fullPath.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Keeps a whole JSON document in memory together with a changed flag. Save writes the file
        /// only after Set has changed something since the last Load or Save.
        /// </summary>
        public class JsonFile
        {
            private string _fileName;
            private JObject _json;
            private bool _changed;

            public JsonFile(string fileName, bool create)
            {
                _fileName = fileName;
                _json = new JObject();
                _changed = false;

                // With create set, the object starts empty even when the file exists, and the
                // first Save after a Set replaces that file's content.
                if (!create && File.Exists(_fileName))
                    Load();
            }

            public object Get(string path)
            {
                // SelectToken takes a JSON path such as "a.b". Only primitive values are returned;
                // a missing token, an object or an array gives null.
                var value = _json.SelectToken(path) as JValue;
                return value?.Value;
            }

            public void Set(string path, object value)
            {
                // Each dot-separated name except the last is walked as an object and created when
                // it is missing; a non-object value in the way is replaced. Setting "a.b" to 2 on
                // {"a":5} gives {"a":{"b":2}}.
                var parts = path.Split('.');

                var node = _json;
                for (var i = 0; i < parts.Length; i++)
                {
                    var name = parts[i];
                    if (i == parts.Length - 1)
                    {
                        node[name] = new JValue(value);
                    }
                    else
                    {
                        if (node[name] is JObject)
                        {
                            node = (JObject) node[name];
                        }
                        else
                        {
                            var childNode = new JObject();
                            node[name] = childNode;
                            node = childNode;
                        }
                    }
                }

                _changed = true;
            }

            public void Load()
            {
                // The whole tree is replaced and the flag cleared, so edits made before Load and
                // not yet saved are lost.
                _json = JObject.Parse(File.ReadAllText(_fileName));
                _changed = false;
            }

            public void Save()
            {
                if (_changed)
                {
                    File.WriteAllText(_fileName, _json.ToString());
                    _changed = false;
                }
            }
        }

        [PlatformFunction]
        public int JsonOpen(string fileName, bool create)
        {
            var fullName = _io.GetPath(fileName);
            // This check throws instead of returning ERROR_ACCESS as the plain file calls do.
            if (!ValidateAccess(fullName))
                throw new Exception($"Wrong file name '{fileName}'. Use USER_DATA folder to work with json.");

            // A slot is reserved with no instance, then filled; the script only ever sees the
            // integer handle.
            var h = Platform.Handles.Add(null);
            h.Instance = new JsonFile(_io.GetPath(fileName), create);
            return h.Handle;
        }

        [PlatformFunction]
        public object JsonGet(int handle, string path)
        {
            JsonFile json;
            // If the handle does not resolve to a JsonFile, the call returns null; JsonSet,
            // JsonCommit and JsonClose silently do nothing in the same case.
            if ((json = Platform.Handles[handle] as JsonFile) != null)
            {
                return json.Get(path);
            }
            return null;
        }

        [PlatformFunction]
        public void JsonSet(int handle, string path, object value)
        {
            JsonFile json;
            if ((json = Platform.Handles[handle] as JsonFile) != null)
            {
                json.Set(path, value);
            }
        }

        [PlatformFunction]
        public void JsonCommit(int handle)
        {
            JsonFile json;
            if ((json = Platform.Handles[handle] as JsonFile) != null)
            {
                json.Save();
            }
        }

        [PlatformFunction]
        public void JsonClose(int handle)
        {
            JsonFile json;
            if ((json = Platform.Handles[handle] as JsonFile) != null)
            {
                // Pending changes are written before the handle is removed, so closing needs no
                // separate JsonCommit.
                json.Save();
                Platform.Handles.Remove(handle);
            }
        }

    }
}
