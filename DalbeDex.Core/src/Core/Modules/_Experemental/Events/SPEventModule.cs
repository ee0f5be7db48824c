/*
 * Keeps one registry, shared by every instance of the module, that maps integer event handles to
 * names, and gives scripts On and Off calls that switch a given event object. The counter and
 * dictionary are static, so all modules draw from one handle space. ON_RECEIVE takes its handle
 * from that registry during type initialization. The SP_EVENT object type is bound to the factory
 * passed to the constructor.
 */
using System;
using System.Collections.Generic;

using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Common.Types;
using DalbeDex.Core.Modules._Experemental.Errors;

using DalbeDex.Core.Modules._Experemental.Events.Objects;
using DalbeDex.Core.Platforms.Attributes;

using DalbeDex.Platforms;
using DalbeDex.Reflection.Attributes;

namespace DalbeDex.Core.Modules._Experemental.Events
{
    [PlatformModule(12)]
    public class SPEventModule : SPModuleBase
    {
        private static int _currentEventHndl = 0;

        private static Dictionary<int, string> _events = new Dictionary<int, string>();

        /// <summary>
        /// Static initializers run in textual order, so _events already exists when NewHndl runs
        /// for this field.
        /// </summary>
        [PlatformConst(31)]
        public static readonly int ON_RECEIVE = NewHndl("SP_EVENT_ON_RECEIVE");

        public static int NewHndl(string name)
        {
            // Pre-increment means handles start at 1 and 0 is never issued; registering the same
            // name twice gives two distinct handles.
            _events[++_currentEventHndl] = name;
            return _currentEventHndl;
        }

        public static string HndlName(int hndl)
        {
            // Unregistered handles, including 0, yield "UNKNOWN" instead of throwing.
            if (!_events.ContainsKey(hndl)) return "UNKNOWN";
            return _events[hndl];
        }

        #region SPObjects

        private readonly SPObjType<SP_EVENT> _spEventType;

        public SPObjType<SP_EVENT> SPEventType => _spEventType;

        #endregion

        [PlatformConst(34)]
        public const int MODE_ALL = 1;

        [PlatformConst(37)]
        public const int MODE_ANY = 2;

        public SPEventModule(Platform platform, SP_Factory factory)
            : base(platform, factory)
        {
            _spEventType = new SPObjType<SP_EVENT>(Factory);
        }

        [PlatformFunction(47, Type = PlatformFunctionType.ObjProp)]
        public void On(SP_Object obj)
        {
            // Null or any object that is not an event fails the pattern match and raises the
            // wrong-handle error.
            if (!(obj is SP_EVENT val))
                throw SPErrModule.WrongHndl();

            val.On();
        }

        [PlatformFunction(57, Type = PlatformFunctionType.ObjProp)]
        public void Off(SP_Object obj)
        {
            if (!(obj is SP_EVENT val))
                throw SPErrModule.WrongHndl();

            val.Off();
        }
    }
}
