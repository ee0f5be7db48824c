/*
 * Builds and owns the shared state of the script runtime: one type object that other types point
 * to, twelve modules each wrapped in a ModuleWrapper, an object hash, and a table of converters
 * keyed by base type. Each module receives the platform and this factory when it is built and is
 * later reached through the read-only properties. Init must run after construction to publish type
 * handles and register wrappers and modules into a Lua state. Dispose tears down the objects and
 * then the modules. Handles come from a locked counter, and events that objects raise are
 * forwarded to OnEvent subscribers.
 */
using NLua;
using DalbeDex.Core.Modules._Experemental.Blocks;
using DalbeDex.Core.Modules._Experemental.Caches;
using DalbeDex.Core.Modules._Experemental.Common.Args;
using DalbeDex.Core.Modules._Experemental.Common.Coverters;
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Common.Types;
using DalbeDex.Core.Modules._Experemental.Connections;
using DalbeDex.Core.Modules._Experemental.Errors;
using DalbeDex.Core.Modules._Experemental.Events;
using DalbeDex.Core.Modules._Experemental.FS;
using DalbeDex.Core.Modules._Experemental.Objects;
using DalbeDex.Core.Modules._Experemental.SP;
using DalbeDex.Core.Modules._Experemental.Fennelin;
using DalbeDex.Core.Modules._Experemental.Streams;
using DalbeDex.Core.Modules._Experemental.Threads;
using DalbeDex.Core.Modules._Experemental.UI;
using DalbeDex.Core.Platforms.Wrappers;
using DalbeDex.Core.Utils;
using DalbeDex.Utils;
using System;
using System.Collections.Generic;

namespace DalbeDex.Core.Modules._Experemental.Common
{
    public class SPFactory : SP_Factory
    {
        /// <summary>
        /// The counter starts here and NewHandle pre-increments it, so the first handle handed out
        /// is 1_000_001.
        /// </summary>
        private const int START_HANDLE = 1_000_000;
        private int _current;
        private readonly object _syncRoot;

        private readonly DalbeDex.Platforms.Platform _platform;
        private readonly ModuleWrapper[] _wrappers;

        /// <summary>
        /// Holds the objects the script side sees; Init reads type handles from it and Dispose
        /// disposes it.
        /// </summary>
        private readonly SPHash<SP_Object> _objects;
        private readonly Dictionary<Type, SP_Converter> _converters;

        private readonly SPTypeBase _spType;

        private readonly SPModule _spModule;
        private readonly SPEventModule _spEventModule;
        private readonly SPObjModule _spObjModule;
        private readonly SPErrModule _spErrModule;
        private readonly SPBlockModule _spBlockModule;
        private readonly SPCacheModule _spCacheModule;
        private readonly SPThreadModule _spThreadModule;
        private readonly SPStreamModule _spStreamModule;
        private readonly SPConnModule _spConnModule;
        private readonly SPFennelinModule _spFennelinModule;
        private readonly SPFSModule _spFSModule;
        private readonly SPUIModule _spUIModule;

        public SPFactory(DalbeDex.Platforms.Platform platform)
        {
            _syncRoot = new object();
            _current = START_HANDLE;
            _platform = platform;

            _objects = new SPHash<SP_Object>();
            _converters = new Dictionary<Type, SP_Converter>();

            // Created before the modules so that SPTypeType is already set for anything built
            // afterwards. SPType marks itself as its own type, because this field is still null
            // while its constructor runs.
            _spType = new Common.Types.SPType(this);

            // Each module is assigned to its field inside the initializer, so the typed properties
            // and the wrapper array refer to the same instances. Array order is the order used for
            // registration and disposal.
            _wrappers = new[]
            {
                new ModuleWrapper(_spModule = new SPModule(_platform,this)),
                new ModuleWrapper(_spEventModule = new SPEventModule(_platform,this)),
                new ModuleWrapper(_spObjModule = new SPObjModule(_platform,this)),
                new ModuleWrapper(_spErrModule = new SPErrModule(_platform,this)),
                new ModuleWrapper(_spBlockModule = new SPBlockModule(_platform,this)),
                new ModuleWrapper(_spCacheModule = new SPCacheModule(_platform, this)),
                new ModuleWrapper(_spThreadModule = new SPThreadModule(_platform, this)),
                new ModuleWrapper(_spStreamModule = new SPStreamModule(_platform, this)),
                new ModuleWrapper(_spConnModule = new SPConnModule(_platform, this)),
                new ModuleWrapper(_spFennelinModule = new SPFennelinModule(_platform, this)),
                new ModuleWrapper(_spFSModule = new SPFSModule(_platform, this)),
                new ModuleWrapper(_spUIModule = new SPUIModule(_platform, this)),
            };

            // Converters are registered after the modules are built; until this point Converter
            // lookups find nothing.
            RegisterConverter<SPObjConverter>();
            RegisterConverter<SPObjectEventConverter>();
            RegisterConverter<SPSegmentConverter>();
            RegisterConverter<SPPropertyListConverter>();
            RegisterConverter<SPValueValidatorConverter>();
        }

        /// <summary>
        /// Runs in three passes over a given Lua state. First each type in the object hash becomes
        /// a global named after the type and holding its handle. Then every wrapper registers. Only
        /// after all wrappers are in place does each module register itself.
        /// </summary>
        public void Init(Lua lua)
        {
            ArrayHelper.ForEach(_objects.GetTypes(), type =>
            {
                lua[type.Name.Value] = type.Hndl.Value;
            });
            ArrayHelper.ForEach(_wrappers, wrapper =>
            {
                wrapper.Register(lua);
            });
            ArrayHelper.ForEach(_wrappers, wrapper =>
            {
                wrapper.Module.Register(lua);
            });
        }

        /// <summary>
        /// The lock makes increment and read one step, so concurrent callers each get a distinct
        /// value.
        /// </summary>
        public int NewHandle()
        {
            lock (_syncRoot)
            {
                return ++_current;
            }
        }
        /// <summary>
        /// T needs a public parameterless constructor for Activator.CreateInstance. The factory is
        /// assigned after construction, so a converter cannot use it inside its own constructor.
        /// </summary>
        public void RegisterConverter<T>() where T : SPConverter
        {
            var converter = Activator.CreateInstance<T>();
            converter.Factory = this;
            // Dictionary.Add throws ArgumentException when two converters declare the same
            // BaseType.
            _converters.Add(converter.BaseType, converter);
        }
        public SP_Converter Converter<T>()
        {
            return Converter(typeof(T));
        }
        /// <summary>
        /// Returns the converter whose base type is assignable from the given type, so a derived
        /// type resolves to the converter registered for its base. It returns null when no key
        /// matches, and the first matching key in dictionary enumeration wins.
        /// </summary>
        public SP_Converter Converter(Type type)
        {
            foreach (var item in _converters.Keys)
            {
                if (item.IsAssignableFrom(type))
                    return _converters[item];
            }
            return null;
        }
        /// <summary>
        /// The event's sender and event id are forwarded to subscribers along with the args; when
        /// nobody is subscribed, the call does nothing.
        /// </summary>
        public void RaiseEvent(SP_ObjectEventPropertyValue evnt, object args)
        {
            var obj = evnt.Sender;
            var evntID = evnt.Event;
            var objectIdentify = obj.Name.Value.IsNullOrEmpty() ? $"hndl={obj.Hndl.Value}" : $"name={obj.Name.Value}";
            var evntName = SPEventModule.HndlName(evntID);
            var argsStr = args == null ? string.Empty : $", args = {args.GetType().Name}";
            var text = $"EVENT_BUSS: {objectIdentify}, {evntName}{argsStr}";
            OnEvent?.Invoke(new SPEventArgs()
            {
                Sender = obj,
                Event = evntID,
                Args = args,
            });
        }
        /// <summary>
        /// Objects are disposed before the modules, and modules go in wrapper-array order.
        /// </summary>
        public void Dispose()
        {
            _objects.Dispose();
            ArrayHelper.ForEach(_wrappers, wrapper => wrapper.Module.Dispose());
        }
        public DalbeDex.Platforms.Platform Platform { get { return _platform; } }
        public SP_Hash Objects { get { return _objects; } }
        public SP_Type SPTypeType { get { return _spType; } }
        public SPModule SPModule { get { return _spModule; } }
        public SPEventModule SPEventModule { get { return _spEventModule; } }
        public SPObjModule SPObjModule { get { return _spObjModule; } }
        public SPErrModule SPErrModule { get { return _spErrModule; } }
        public SPBlockModule SPBlockModule { get { return _spBlockModule; } }
        public SPCacheModule SPCacheModule { get { return _spCacheModule; } }
        public SPThreadModule SPThreadModule { get { return _spThreadModule; } }
        public SPStreamModule SPStreamModule { get { return _spStreamModule; } }
        public SPConnModule SPConnModule { get { return _spConnModule; } }
        public SPFennelinModule SPFennelinModule { get { return _spFennelinModule; } }
        public SPFSModule SPFSModule { get { return _spFSModule; } }
        public SPUIModule SPUIModule { get { return _spUIModule; } }

        public event SPEventHandler OnEvent;
    }
}
