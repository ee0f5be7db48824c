using System;
using System.Reflection;
using NLog;

using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Common.Objects;
using DalbeDex.Core.Modules._Experemental.Errors;
using DalbeDex.Core.Modules._Experemental.SP;
using DalbeDex.Core.Platforms.Attributes;

using DalbeDex.Platforms;
using DalbeDex.Reflection.Attributes;

namespace DalbeDex.Core.Modules._Experemental.Objects
{
    /// <summary>
    /// What the script wrappers (__SP_Wrapper) call to create, destroy, read and write objects.
    /// The functions that change something give SP_OK or an error code of SPErrModule.
    /// </summary>
    [PlatformModule]
    public class SPObjModule : SPModuleBase
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public SPObjModule(Platform platform, SP_Factory factory)
            : base(platform, factory)
        {
        }

        private static int Error(Exception ex)
        {
            if (ex is TargetInvocationException && ex.InnerException != null)
                ex = ex.InnerException;
            logger.Error(ex);
            return SPErrModule.Code(ex);
        }

        /// <summary>
        /// Gives the new object's handle, or an error code (below zero).
        /// </summary>
        [PlatformFunction(Type = PlatformFunctionType.ObjProp)]
        public int Create(SP_Object type, SP_PropertyList props)
        {
            try
            {
                if (!(type is SP_Type spType))
                    throw SPErrModule.WrongHndl();
                return spType.Create(props).Hndl.Value;
            }
            catch (Exception ex)
            {
                return Error(ex);
            }
        }

        [PlatformFunction(Type = PlatformFunctionType.ObjProp)]
        public int Destroy(SP_Object obj)
        {
            if (obj == null)
                return SPErrModule.WRONG_HNDL;
            obj.Destroy();
            return SPModule.OK;
        }

        [PlatformFunction(Type = PlatformFunctionType.ObjProp)]
        public int Update(SP_Object obj, SP_PropertyList props)
        {
            try
            {
                if (obj == null)
                    throw SPErrModule.WrongHndl();
                obj.Update(props);
                return SPModule.OK;
            }
            catch (Exception ex)
            {
                return Error(ex);
            }
        }

        /// <summary>
        /// The value of one property as a script sees it: objects as their tables, lists and
        /// classes as tables.
        /// </summary>
        [PlatformFunction]
        public object Get(SP_Object obj, string name)
        {
            if (!(obj is SPObject spObject))
                throw SPErrModule.WrongHndl();
            var property = spObject.GetScriptProperty(name);
            if (property == null)
                throw SPErrModule.WrongProps(name);
            return SPObject.ToLua(Factory, property.Value);
        }

        /// <summary>
        /// The handle of the object's type, or WRONG_HNDL.
        /// </summary>
        [PlatformFunction]
        public int TypeOf(SP_Object obj)
        {
            return obj?.Type.Value?.Hndl.Value ?? SPErrModule.WRONG_HNDL;
        }
    }
}
