using NLua;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Common.Types;
using DalbeDex.Core.Modules._Experemental.Connections.Objects;
using DalbeDex.Core.Modules._Experemental.Errors;
using DalbeDex.Core.Platforms.Attributes;
using DalbeDex.Core.Wrappers;
using DalbeDex.Platforms;
using DalbeDex.Reflection.Attributes;

namespace DalbeDex.Core.Modules._Experemental.Connections
{
    /// <summary>
    /// Connections for scripts: the SP_CONN_UART type and connect, disconnect and search on any
    /// connection (UART, Fennelin device).
    /// </summary>
    [PlatformModule(17)]
    public class SPConnModule : SPModuleBase
    {
        #region SPObjects

        private readonly SPObjType<SP_CONN_UART> _spConnUartType;

        public SPObjType<SP_CONN_UART> SPConnUartType => _spConnUartType;

        #endregion

        public SPConnModule(Platform platform, SP_Factory factory)
            : base(platform, factory)
        {
            _spConnUartType = new SPObjType<SP_CONN_UART>(Factory);
        }

        /// <summary>
        /// Opens the connection; props, when given, set its properties first (Port, BaudRate, ...).
        /// </summary>
        [PlatformFunction(37, Type = PlatformFunctionType.ObjProp)]
        public void Connect(SPConn obj, SP_PropertyList props = null)
        {
            if (obj == null)
                throw SPErrModule.WrongHndl();
            obj.Connect(props);
        }

        [PlatformFunction(45, Type = PlatformFunctionType.ObjProp)]
        public void Disconnect(SPConn obj)
        {
            if (obj == null)
                throw SPErrModule.WrongHndl();
            obj.Disconnect();
        }

        /// <summary>
        /// Calls back on the script's thread with a table of the connections found, each {Port}
        /// (nil when a device finds no port at all).
        /// </summary>
        [PlatformFunction(57)]
        public void Search(SPConn obj, LuaFunction callback)
        {
            if (obj == null)
                throw SPErrModule.WrongHndl();
            if (callback == null)
                throw SPErrModule.WrongProps("callback");
            obj.Search(infos => Platform.AddFunctionConvert(callback, null, () => new object[]
            {
                WrapperConverter.ToLua(Platform, infos)
            }));
        }
    }
}
