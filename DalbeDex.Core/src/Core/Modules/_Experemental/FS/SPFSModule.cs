/*
 * Exposes file system operations to Lua scripts: path string helpers, folder and file queries and
 * changes, and thin dispatchers onto file objects for open, close, watch, JSON get/set and text
 * read, write and seek. Every path argument goes through GetFullPath, which resolves it against
 * the platform context folder. Info, make, clear, remove and search calls first run
 * ValidatePathAccess, which rejects any resolved path outside the user data folder. Functions that
 * take a file object throw WrongHndl on null before delegating. The three object types are built
 * once in the constructor and exposed through getters.
 */
using NLog;
using NLua;
using DalbeDex.Core.Modules._Experemental.Args;
using DalbeDex.Core.Modules._Experemental.Common;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Common.Types;
using DalbeDex.Core.Modules._Experemental.Errors;
using DalbeDex.Core.Modules._Experemental.Events;
using DalbeDex.Core.Modules._Experemental.FS.Args;
using DalbeDex.Core.Modules._Experemental.FS.Objects;
using DalbeDex.Core.Platforms.Attributes;
using DalbeDex.Core.Platforms.Wrappers;
using DalbeDex.Core.Utils;
using DalbeDex.Core.Wrappers;
using DalbeDex.Platforms;
using DalbeDex.Reflection.Attributes;
using System;
using System.Linq;

namespace DalbeDex.Core.Modules._Experemental.FS
{
    [PlatformModule(20)]
    public class SPFSModule : SPModuleBase
    {
        #region CONSTANTS
        [PlatformConst(28)]
        public const string ROOT = "/";

        /// <summary>
        /// These folder constants are relative to the context folder, not rooted: GetFullPath
        /// strips the leading slash, so FIRMWARES with a context folder of C:\Dev resolves to
        /// C:\Dev\Firmwares.
        /// </summary>
        [PlatformConst(30)]
        public const string FIRMWARES = "/Firmwares";

        [PlatformConst(32)]
        public const string GALLERY = "/Gallery";

        [PlatformConst(34)]
        public const string IMAGES = "/Images";

        [PlatformConst(36)]
        public const string INFOS = "/Infos";

        [PlatformConst(38)]
        public const string LUA = "/Lua";

        [PlatformConst(40)]
        public const string USER_DATA = "/UserData";

        /// <summary>
        /// Открыть существующий файл.
        /// Если ИМЯ не указано, будет показан OpenFileDialog.
        /// </summary>
        [PlatformConst(43)]
        public const int FILE_MODE_OPEN = 4097;

        /// <summary>
        /// Создать файл для записи в него или перезаписать существующий.
        /// Если ИМЯ не указано, будет показан SaveFileDialog.
        /// </summary>
        [PlatformConst(45)]
        public const int FILE_MODE_CREATE = 4098;

        /// <summary>
        /// Открыть файл для записи в него.
        /// Если он не существует, то он будет создан по ИМЕНИ.
        /// Если ИМЯ не указано, будет показан OpenFileDialog.
        /// </summary>
        [PlatformConst(47)]
        public const int FILE_MODE_CREATE_OR_OPEN = 4099;

        /// <summary>
        /// Создать новый файл для записи в него.
        /// Если ИМЯ не указано, будет показан SaveFileDialog.
        /// </summary>
        [PlatformConst(49)]
        public const int FILE_MODE_NEW = 4100;

        /// <summary>
        /// Кодировка текста UTF-8.
        /// </summary>
        [PlatformConst(52)]
        public const int TEXT_ENCODING_UTF8 = 4101;

        /// <summary>
        /// Кодировка текста ASCII.
        /// </summary>
        [PlatformConst(54)]
        public const int TEXT_ENCODING_ASCII = 4102;

        /// <summary>
        /// Смещение позиции потока относительно начала потока.
        /// </summary>
        [PlatformConst(57)]
        public const int SEEK_ORIGIN_BEGIN = 4103;

        /// <summary>
        /// Смещение позиции потока относительно текущей позиции потока.
        /// </summary>
        [PlatformConst(59)]
        public const int SEEK_ORIGIN_CURRENT = 4104;

        /// <summary>
        /// Смещение позиции потока относительно конца потока.
        /// </summary>
        [PlatformConst(61)]
        public const int SEEK_ORIGIN_END = 4105;

        /// <summary>
        /// Файл был открыт. Данное событие, вызывается при запуске метода Open.
        /// </summary>
        [PlatformConst(64)]
        public static readonly int FILE_ON_OPEN = SPEventModule.NewHndl("SP_FS_FILE_ON_OPEN");

        /// <summary>
        /// Файл был закрыт. Данное событие, вызывается при запуске метода Close.
        /// </summary>
        [PlatformConst(67)]
        public static readonly int FILE_ON_CLOSE = SPEventModule.NewHndl("SP_FS_FILE_ON_CLOSE");

        /// <summary>
        /// Файл был изменен. Данное событие, вызывается после запуска метода StartWatch при изменении файла.
        /// </summary>
        [PlatformConst(70)]
        public static readonly int FILE_ON_CHANGE = SPEventModule.NewHndl("SP_FS_FILE_ON_CHANGE");
        #endregion

        /// <summary>
        /// Used only by GetFullPath, to log the underlying exception before it is rethrown as
        /// WrongProps.
        /// </summary>
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Created once per module instance and then returned unchanged by the getters at the end
        /// of the class.
        /// </summary>
        private readonly SPObjType<SP_FS_BLOCK_FILE> _spBlockFileType;
        private readonly SPObjType<SP_FS_JSON_FILE> _spJsonFileType;
        private readonly SPObjType<SP_FS_TEXT_FILE> _spTextFileType;

        /// <summary>
        /// The base constructor runs first, so Factory is already set when the three object types
        /// are built from it.
        /// </summary>
        public SPFSModule(Platform platform, SP_Factory factory) : base(platform, factory)
        {
            _spBlockFileType = new SPObjType<SP_FS_BLOCK_FILE>(Factory);
            _spJsonFileType = new SPObjType<SP_FS_JSON_FILE>(Factory);
            _spTextFileType = new SPObjType<SP_FS_TEXT_FILE>(Factory);
        }
        #region FUNCTIONS
        [PlatformFunction(85, Lua = "SP_FS_Path_GetShortName")]
        public string PathGetShortName(string path)
        {
            // Pure string operation with no resolution or access check, e.g. "/Lua/main.lua" gives
            // "main.lua".
            return System.IO.Path.GetFileName(path);
        }

        [PlatformFunction(91, Lua = "SP_FS_Path_GetBaseName")]
        public string PathGetBaseName(string path)
        {
            // For "/Lua/main.lua" this gives "main".
            return System.IO.Path.GetFileNameWithoutExtension(path);
        }

        [PlatformFunction(97, Lua = "SP_FS_Path_GetFolder")]
        public string PathGetFolder(string path)
        {
            // Returns null for a root such as "/" and for a null path, so Lua receives nil in
            // those cases.
            return System.IO.Path.GetDirectoryName(path);
        }

        [PlatformFunction(103, Lua = "SP_FS_Path_GetExtension")]
        public string PathGetExtension(string path)
        {
            // Includes the dot, e.g. ".lua"; returns an empty string when the name has no
            // extension.
            return System.IO.Path.GetExtension(path);
        }

        [PlatformFunction(109, Lua = "SP_FS_Path_Combine")]
        public string PathCombine(params object[] args)
        {
            // Each argument is turned into text, so Lua numbers can be passed; a null argument
            // throws inside the lambda. Path.Combine drops everything before a rooted segment,
            // which is why GetFullPath trims leading separators before calling this.
            return System.IO.Path.Combine(args.Select(a=> a.ToString()).ToArray());
        }

        [PlatformFunction(117, Lua = "SP_FS_Folder_Info")]
        public SPFSInfo FolderInfo(string path)
        {
            // Access is checked before the DirectoryInfo is built; SPFSInfo gets the caller's
            // original path, not the resolved one.
            ValidatePathAccess(path);
            var folder = new System.IO.DirectoryInfo(GetFullPath(path));
            return new SPFSInfo(path, folder);
        }

        [PlatformFunction(125, Lua = "SP_FS_Folder_Exists")]
        public bool FolderExists(string path)
        {
            // Resolves the path without ValidatePathAccess, so it answers for any path that
            // resolves.
            path = GetFullPath(path);
            return System.IO.Directory.Exists(path);
        }

        [PlatformFunction(132, Lua = "SP_FS_Folder_Make")]
        public void FolderMake(string path)
        {
            // rootAllowed is left false, so only folders strictly inside the user data folder can
            // be created, cleared or removed, never the user data folder itself.
            ValidatePathAccess(path);
            new FennelinFolder(GetFullPath(path)).Create();
        }

        /// <summary>
        /// Осуществляет поиск в папке (без вложенных папок) и вызывает callback для каждой найденной папки/файла. 
        /// Функция callback должна возвращать True, чтобы прервать поиск.
        /// </summary>
        [PlatformFunction(139, Lua = "SP_FS_Folder_Search")]
        public void FolderSearch(string path, SPFSSearchArgs args)
        {
            // A missing args table or callback makes the search a silent no-op rather than an
            // error.
            if (args == null)
                return; 
            if (args.Callback == null)
                return;
            // The user data folder itself may be searched, as well as any folder inside it.
            ValidatePathAccess(path, rootAllowed: true);
            // The path is resolved only after validation; the resolved form is what gets stripped
            // from results below.
            path = GetFullPath(path);
            // Shared by both passes, so a stop requested while visiting folders also skips the
            // file pass.
            bool found = false;
            if (args.Folders)
            {
                // A blank or whitespace pattern lists every entry; otherwise the pattern is passed
                // to the enumerator. Only the top level is listed.
                foreach (var dir in string.IsNullOrWhiteSpace(args.Pattern) ?
                    System.IO.Directory.EnumerateDirectories(path) :
                    System.IO.Directory.EnumerateDirectories(path, args.Pattern))
                {
                    // Replacing the resolved folder path leaves a relative name with a leading
                    // separator, e.g. folder C:\Dev\UserData and entry C:\Dev\UserData\Logs give
                    // "\Logs".
                    var info = new SPFSInfo(dir.Replace(path, ""), new System.IO.DirectoryInfo(dir));
                    // The callback runs synchronously for each entry, with the info converted to a
                    // Lua value.
                    var ret = Factory.Platform.RunFunction(args.Callback, WrapperConverter.ToLua(Factory.Platform, info));
                    // Only a boolean true stops the search; nil, false, numbers or any other value
                    // let it continue.
                    if (ret is bool && (bool)ret)
                    {
                        found = true;
                        break;
                    }
                }
            }
            // Files are visited only if requested and the folder pass did not stop.
            if (args.Files && !found)
                foreach (var file in string.IsNullOrWhiteSpace(args.Pattern) ?
                    System.IO.Directory.EnumerateFiles(path) :
                    System.IO.Directory.EnumerateFiles(path, args.Pattern))
                {
                    var info = new SPFSInfo(file.Replace(path, ""), new System.IO.FileInfo(file));
                    var ret = Factory.Platform.RunFunction(args.Callback, WrapperConverter.ToLua(Factory.Platform, info));
                    if (ret is bool && (bool)ret)
                    {
                        found = true;
                        break;
                    }
                }
        }

        [PlatformFunction(186, Lua = "SP_FS_Folder_Clear")]
        public void FolderClear(string path)
        {
            ValidatePathAccess(path);
            new FennelinFolder(GetFullPath(path)).Clear();
        }

        [PlatformFunction(193, Lua = "SP_FS_Folder_Remove")]
        public void FolderRemove(string path)
        {
            ValidatePathAccess(path);
            new FennelinFolder(GetFullPath(path)).Delete();
        }

        [PlatformFunction(202, Lua = "SP_FS_File_Info")]
        public SPFSInfo FileInfo(string path)
        {
            // Same order as FolderInfo: validate, then wrap the resolved file while keeping the
            // caller's path in the result.
            ValidatePathAccess(path);
            var file = new System.IO.FileInfo(GetFullPath(path));
            return new SPFSInfo(path, file);
        }

        [PlatformFunction(210, Lua = "SP_FS_File_Exists")]
        public bool FileExists(string path)
        {
            // Like FolderExists, this resolves the path without an access check.
            path = GetFullPath(path);
            return System.IO.File.Exists(path);
        }

        [PlatformFunction(217, Lua = "SP_FS_File_Remove", Type = PlatformFunctionType.ObjProp)]
        public void FileRemove(string path)
        {
            ValidatePathAccess(path);
            path = GetFullPath(path);
            // File.Delete does not throw when the file is already absent, so removing a missing
            // file succeeds quietly.
            System.IO.File.Delete(path);
        }

        [PlatformFunction(224, Lua = "SP_FS_File_Open", Type = PlatformFunctionType.ObjProp)]
        public void FileOpen(SPFSFile obj, SPCallbackArgs args = null)
        {
            // A null object means the Lua handle did not resolve to a file, reported as WrongHndl.
            if (obj == null)
                throw SPErrModule.WrongHndl();
            // args is optional; without it the object receives a null callback.
            obj.Open(args?.Callback);
        }

        [PlatformFunction(233, Lua = "SP_FS_File_Close", Type = PlatformFunctionType.ObjProp)]
        public void FileClose(SPFSFile obj, SPCallbackArgs args = null)
        {
            if (obj == null)
                throw SPErrModule.WrongHndl();
            // Same contract as FileOpen: args may be omitted, and then a null callback is passed.
            obj.Close(args?.Callback);
        }

        [PlatformFunction(242, Lua = "SP_FS_File_StartWatch", Type = PlatformFunctionType.ObjProp)]
        public void FileStartWatch(SPFSFile obj)
        {
            if (obj == null)
                throw SPErrModule.WrongHndl();
            // Watching is managed entirely by the file object; this only checks the handle.
            obj.StartWatch();
        }

        [PlatformFunction(251, Lua = "SP_FS_File_StopWatch", Type = PlatformFunctionType.ObjProp)]
        public void FileStopWatch(SPFSFile obj)
        {
            if (obj == null)
                throw SPErrModule.WrongHndl();
            obj.StopWatch();
        }

        [PlatformFunction(263, Lua = "SP_FS_Json_Get", Type = PlatformFunctionType.ObjProp)]
        public object JsonGet(SP_FS_JSON_FILE obj, SPFSJsonArgs args)
        {
            if (obj == null)
                throw SPErrModule.WrongHndl();
            if (args == null)
                throw SPErrModule.WrongProps("SPFSJsonArgs");
            // Both handle and args are required; the value for args.Path is returned to Lua as the
            // object produces it.
            return obj.Get(args.Path);
        }

        [PlatformFunction(275, Lua = "SP_FS_Json_Set", Type = PlatformFunctionType.ObjProp)]
        public void JsonSet(SP_FS_JSON_FILE obj, SPFSJsonArgs args)
        {
            if (obj == null)
                throw SPErrModule.WrongHndl();
            if (args == null)
                throw SPErrModule.WrongProps("SPFSJsonArgs");
            // Writes args.Value at args.Path through the file object; this method only checks the
            // handle and args.
            obj.Set(args.Path, args.Value);
        }

        [PlatformFunction(289, Lua = "SP_FS_Text_ReadLine", Type = PlatformFunctionType.ObjProp)]
        public string TextReadLine(SP_FS_TEXT_FILE obj)
        {
            if (obj == null)
                throw SPErrModule.WrongHndl();
            // Returns whatever the text object yields for the next line.
            return obj.ReadLine();
        }

        [PlatformFunction(297, Lua = "SP_FS_Text_ReadToEnd", Type = PlatformFunctionType.ObjProp)]
        public string TextReadToEnd(SP_FS_TEXT_FILE obj)
        {
            if (obj == null)
                throw SPErrModule.WrongHndl();
            return obj.ReadToEnd();
        }

        [PlatformFunction(305, Lua = "SP_FS_Text_Write", Type = PlatformFunctionType.ObjProp)]
        public void TextWrite(SP_FS_TEXT_FILE obj, SPFSTextWriteArgs args)
        {
            if (obj == null)
                throw SPErrModule.WrongHndl();
            if (args == null)
                throw SPErrModule.WrongProps("SPFSJsonArgs");
            // The whole args object is handed over, so the text object reads the write options
            // itself.
            obj.Write(args);
        }

        [PlatformFunction(316, Lua = "SP_FS_Text_WriteLine", Type = PlatformFunctionType.ObjProp)]
        public void TextWriteLine(SP_FS_TEXT_FILE obj, SPFSTextWriteArgs args)
        {
            if (obj == null)
                throw SPErrModule.WrongHndl();
            if (args == null)
                throw SPErrModule.WrongProps("SPFSJsonArgs");
            // Same checks as TextWrite; only the object method differs.
            obj.WriteLine(args);
        }

        [PlatformFunction(327, Lua = "SP_FS_Text_Seek", Type = PlatformFunctionType.ObjProp)]
        public void TextSeek(SP_FS_TEXT_FILE obj, SPFSSeekArgs args)
        {
            if (obj == null)
                throw SPErrModule.WrongHndl();
            if (args == null)
                throw SPErrModule.WrongProps("SPFSSeekArgs");
            // The seek args are passed whole; the text object reads the offset and origin from
            // them.
            obj.Seek(args);
        }
        #endregion

        #region API_FUNCTIONS
        public void ValidatePathAccess(string path, bool rootAllowed = false)
        {
            // Both sides are resolved and lowercased before comparison, so case differences never
            // decide access.
            path = GetFullPath(path);
            var rootPath = Factory.Platform.Context.Folder.UserData.GetPath().ToLower();
            var curPath = path.ToLower();
            // Requiring the root plus a separator keeps a sibling such as C:\Dev\UserData2 out
            // even though it shares the prefix. The root itself passes only with rootAllowed. With
            // root C:\Dev\UserData, "/UserData/a.txt" passes, while "/UserData/../Lua" resolves to
            // C:\Dev\Lua and is denied.
            if (!curPath.StartsWith(rootPath + System.IO.Path.DirectorySeparatorChar) && !(rootAllowed && rootPath == curPath))
            {
                throw SPErrModule.AccessDenied(path);
            }
        }

        public string GetFullPath(string path)
        {
            // A null or empty path is reported as a bad handle before any resolution is attempted.
            if (path.IsNullOrEmpty())
                throw SPErrModule.WrongHndl();
            try
            {
                // Paths such as FIRMWARES start at the device folder, so their leading separator
                // must not make them rooted.
                path = PathCombine(Factory.Platform.Context.Folder.GetPath(), path.TrimStart('/', '\\'));
                // Going through Uri.LocalPath and Path.GetFullPath collapses "." and ".."
                // segments. The trailing separators are trimmed so a folder path can equal the
                // user data root in ValidatePathAccess, e.g. "/UserData/" with context C:\Dev
                // gives C:\Dev\UserData.
                return System.IO.Path.GetFullPath(new Uri(path).LocalPath)
                       .TrimEnd(System.IO.Path.DirectorySeparatorChar,
                                System.IO.Path.AltDirectorySeparatorChar);
            }
            catch (Exception e)
            {
                // Any failure, including a Uri built from a non-absolute context folder, is logged
                // and rethrown as WrongProps. The message shows the combined path if combining
                // succeeded, otherwise the input.
                logger.Error(e);
                throw SPErrModule.WrongProps($"invalid path name '{path}'");
            }
        }
        #endregion

        #region OBJ_TYPE_GETTERS
        /// <summary>
        /// These getters return the instances created in the constructor, so the same object type
        /// is shared for the whole life of the module.
        /// </summary>
        public SPObjType<SP_FS_BLOCK_FILE> SPBlockFileType => _spBlockFileType;

        public SPObjType<SP_FS_JSON_FILE> SPJsonFileType => _spJsonFileType;

        public SPObjType<SP_FS_TEXT_FILE> SPTextFileType => _spTextFileType;
        #endregion
    }
}
