/*
 * Builds the value converters and the resources object type a script environment uses, and loads
 * the Lua support scripts into an interpreter. The constructor creates one converter per wire
 * format, each bound to the module's factory. Register then runs embedded Lua resources into the
 * given Lua state, base helpers first and type scripts after. The exported functions forward
 * printing and logging to the platform, clear resource objects and hand callbacks to the platform.
 */
using NLua;
using NLog;
using DalbeDex.Core.Luas;
using DalbeDex.Core.Utils;
using DalbeDex.Core.Platforms.Attributes;
using DalbeDex.Core.Modules._Experemental.SP.Objects;
using DalbeDex.Core.Modules._Experemental.SP.Types;
using DalbeDex.Core.Modules._Experemental.Common.Types;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Errors;
using DalbeDex.Platforms;
using DalbeDex.Resources;
using DalbeDex.Reflection.Attributes;
using System;
using System.IO;
using System.Reflection;

namespace DalbeDex.Core.Modules._Experemental.SP
{
    [PlatformModule(16)]
    public class SPModule : SPModuleBase
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        #region SP Values

        /// <summary>
        /// Each converter is created once in the constructor and exposed read-only through the
        /// properties below.
        /// </summary>
        private SP_INT32 _spInt32Type;
        private SP_INT16 _spInt16Type;
        private SP_INT8 _spInt8Type;
        private SP_UINT32 _spUint32Type;
        private SP_UINT16 _spUint16Type;
        private SP_UINT8 _spUint8Type;
        private SP_IQ20 _spIq20Type;
        private SP_IQ22 _spIq22Type;
        private SP_SMEAS _spSmeasType;
        private SP_SPRC _spSprcType;
        private SP_ASCII _spAsciiType;


        public SP_INT32 SPInt32Type => _spInt32Type;
        public SP_INT16 SPInt16Type => _spInt16Type;
        public SP_INT8 SPInt8Type => _spInt8Type;
        public SP_UINT32 SPUint32Type => _spUint32Type;
        public SP_UINT16 SPUint16Type => _spUint16Type;
        public SP_UINT8 SPUint8Type => _spUint8Type;
        public SP_IQ20 SPIq20Type => _spIq20Type;
        public SP_IQ22 SPIq22Type => _spIq22Type;
        public SP_SMEAS SPSmeasType => _spSmeasType;
        public SP_SPRC SPSprcType => _spSprcType;
        public SP_ASCII SPAsciiType => _spAsciiType;

        #endregion

        #region SPObjects

        /// <summary>
        /// Declared as SP_Type, though the constructor stores an SPObjType&lt;SP_RESOURCES&gt; in
        /// it.
        /// </summary>
        private readonly SP_Type _spResourcesType;

        public SP_Type SPResourcesType => _spResourcesType;

        #endregion


        /// <summary>
        /// Maps a short name to a manifest resource by adding the namespace prefix and ".lua", so
        /// "Types.__SP_EVENT" becomes
        /// "DalbeDex.Core.Modules._Experemental.SP.Luas.Types.__SP_EVENT.lua". Exceptions from
        /// reading or running the script are logged and swallowed, so the caller goes on to the
        /// next script.
        /// </summary>
        private static void LoadResourceLua(Lua lua, string fileName)
        {
            var assembly = typeof(SPModule).Assembly;
            fileName = $"DalbeDex.Core.Modules._Experemental.SP.Luas.{fileName}.lua";
            using (Stream stream = assembly.GetManifestResourceStream(fileName))
            using (StreamReader reader = new StreamReader(stream))
            {
                try
                {
                    var result = reader.ReadToEnd();
                    // "chunk" is the chunk name Lua reports in error messages for this script.
                    lua.DoString(result, "chunk");
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "Load resource lua: " + fileName);
                }
            }
        }

        public SPModule(Platform platform, SP_Factory factory)
            : base(platform, factory)
        {
            _spInt32Type = new SP_INT32(Factory);
            _spInt16Type = new SP_INT16(Factory);
            _spInt8Type = new SP_INT8(Factory);
            _spUint32Type = new SP_UINT32(Factory);
            _spUint16Type = new SP_UINT16(Factory);
            _spUint8Type = new SP_UINT8(Factory);
            _spIq20Type = new SP_IQ20(Factory);
            _spIq22Type = new SP_IQ22(Factory);
            _spSmeasType = new SP_SMEAS(Factory);
            _spSprcType = new SP_SPRC(Factory);
            _spAsciiType = new SP_ASCII(Factory);

            _spResourcesType = new SPObjType<SP_RESOURCES>(Factory);
        }

        /// <summary>
        /// All scripts run into the same Lua state in the order listed, so a global that a later
        /// script reads while loading must already be set by an earlier one. A script that fails
        /// while running is logged, and the scripts after it still run.
        /// </summary>
        public override void Register(Lua lua)
        {
            LoadResourceLua(lua, "__SP_StackTrace");
            LoadResourceLua(lua, "__SP_Inherit");
            LoadResourceLua(lua, "__SP_Obj_Event_Wrapper");
            LoadResourceLua(lua, "__SP_Wrapper");
            LoadResourceLua(lua, "__SP_TYPE");
            LoadResourceLua(lua, "__SP_UI_TYPE");
            LoadResourceLua(lua, "__SP_Binding");

            LoadResourceLua(lua, "Types.__SP_EVENT");
            LoadResourceLua(lua, "Types.__SP_VALUE_TYPES");
            LoadResourceLua(lua, "Types.__SP_RESOURCES");
            LoadResourceLua(lua, "Types.__SP_BLOCK_MEM");
            LoadResourceLua(lua, "Types.__SP_BLOCK_REF");
            LoadResourceLua(lua, "Types.__SP_BLOCK_CACHE");
            LoadResourceLua(lua, "Types.__SP_THREAD_TIMER");
            LoadResourceLua(lua, "Types.__SP_STREAM_FIFO");
            LoadResourceLua(lua, "Types.__SP_CONN_UART");
            LoadResourceLua(lua, "Types.__SP_FENNELIN_DEVICE");
            LoadResourceLua(lua, "Types.__SP_FENNELIN_REGION");
            LoadResourceLua(lua, "Types.__SP_FS_BLOCK_FILE");
            LoadResourceLua(lua, "Types.__SP_FS_JSON_FILE");
            LoadResourceLua(lua, "Types.__SP_FS_TEXT_FILE");
            LoadResourceLua(lua, "Types.__SP_UI_STYLE");
            LoadResourceLua(lua, "Types.__SP_UI_MESSAGE");
            LoadResourceLua(lua, "Types.__SP_UI_GRID");
            LoadResourceLua(lua, "Types.__SP_UI_PANEL");
            LoadResourceLua(lua, "Types.__SP_UI_LABEL");
            LoadResourceLua(lua, "Types.__SP_UI_TEXTBOX");
            LoadResourceLua(lua, "Types.__SP_UI_COMBOBOX");
            LoadResourceLua(lua, "Types.__SP_UI_BUTTON");
            LoadResourceLua(lua, "Types.__SP_UI_IMAGE");
            LoadResourceLua(lua, "Types.__SP_UI_SPEEDO");
            LoadResourceLua(lua, "Types.__SP_UI_DIGIT_PANEL");
            LoadResourceLua(lua, "Types.__SP_UI_PROPERTY_TEXTBOX");
            LoadResourceLua(lua, "Types.__SP_UI_PROPERTY_COMBOBOX");
            LoadResourceLua(lua, "Types.__SP_UI_CHART");
            LoadResourceLua(lua, "Types.__SP_UI_CHART_LINE");
            LoadResourceLua(lua, "Types.__SP_UI_TABLE");
        }

        [PlatformConst(44)]
        public const int OK = 0;

        /// <summary>
        /// Exported to scripts as NULL; it is an ordinary double equal to double.MinValue, so only
        /// that exact value matches it.
        /// </summary>
        [PlatformConst(47)]
        public const double NULL = double.MinValue;

        #region Platform

        [PlatformFunction(129)]
        public void Print(object args)
        {
            // Lua arguments are converted by LuaExportFunctionWrapper.FromLua before they reach
            // the platform; Log below does the same.
            Platform.Print(LuaExportFunctionWrapper.FromLua(args));
        }

        [PlatformFunction(135)]
        public void Log(object args)
        {
            Platform.Log(LuaExportFunctionWrapper.FromLua(args));
        }

        [PlatformFunction(141, Type = PlatformFunctionType.ObjProp)]
        public void ResourcesClear(SP_Object obj, SP_PropertyList args)
        {
            // Null or any object that is not an SP_RESOURCES raises the wrong-handle error before
            // Clear runs.
            if (!(obj is SP_RESOURCES val))
                throw SPErrModule.WrongHndl();

            val.Clear(args);
        }

        [PlatformFunction(151)]
        public void NextTick(LuaFunction func)
        {
            // The function is only handed to Platform.AddFunction; this method does not call it.
            Platform.AddFunction(func);
        }

        #endregion
    }
}
