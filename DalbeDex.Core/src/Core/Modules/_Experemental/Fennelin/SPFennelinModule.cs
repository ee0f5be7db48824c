/*
 * Exposes device and region objects to the platform layer under numeric ids taken from the
 * attributes. It forwards firmware listing and loading to those objects. Each platform function
 * rejects a null object with a wrong-handle error before delegating. The two object types are
 * created once in the constructor from the base class's Factory and are exposed through read-only
 * properties.
 */
using DalbeDex.Core.Modules._Experemental.Common.Interfaces;
using DalbeDex.Core.Modules._Experemental.Common.Types;
using DalbeDex.Core.Modules._Experemental.Errors;
using DalbeDex.Core.Modules._Experemental.Fennelin.Args;
using DalbeDex.Core.Modules._Experemental.Fennelin.Objects;
using DalbeDex.Core.Platforms.Attributes;
using DalbeDex.Platforms;
using DalbeDex.Reflection.Attributes;

namespace DalbeDex.Core.Modules._Experemental.Fennelin
{
  [PlatformModule(12)]
  public class SPFennelinModule : SPModuleBase
  {
    #region regions
    [PlatformConst(15)]
    public const int ADDRESS_TYPE_BYTE = 0x101;

    [PlatformConst(18)]
    public const int ADDRESS_TYPE_WORD = 0x102;

    [PlatformConst(21)]
    public const int ADDRESS_TYPE_DWORD = 0x103;
    #endregion

    #region Fields
    private readonly SPObjType<SP_FENNELIN_DEVICE> _spDeviceType;
    private readonly SPObjType<SP_FENNELIN_REGION> _spRegionType;
    #endregion

    #region Constructors
    public SPFennelinModule(Platform platform, SP_Factory factory)
      : base(platform, factory)
    {
      _spDeviceType = new SPObjType<SP_FENNELIN_DEVICE>(Factory);
      _spRegionType = new SPObjType<SP_FENNELIN_REGION>(Factory);
    }
    #endregion

    #region Methods

    #region platform interface 
    [PlatformFunction(33, Type = PlatformFunctionType.ObjProp)]
    public SPFirmwareInfo[] GetFirmwares(SP_FENNELIN_DEVICE obj, SPDeviceNameArgs args)
    {
      if (obj == null)
        throw SPErrModule.WrongHndl();

      // The array is returned exactly as the device object produces it; this method adds no
      // filtering or copying.
      return obj.GetFirmwares(args);
    }

    [PlatformFunction(42, Type = PlatformFunctionType.ObjProp)]
    public void LoadFirmware(SP_FENNELIN_REGION obj, SPLoadFirmwareArgs args)
    {
      if (obj == null)
        throw SPErrModule.WrongHndl();

      // Loading runs on the region object itself, so the caller must pass a region handle, not a
      // device handle.
      obj.LoadFirmware(args);
    }
    #endregion

    #region type of objects
    public SPObjType<SP_FENNELIN_DEVICE> SPDeviceType => _spDeviceType; 

    public SPObjType<SP_FENNELIN_REGION> SPRegionType => _spRegionType;
    #endregion
    #endregion
  }
}
