-- A cache over a region of a Device; LoadFirmware(args) writes a firmware into it.
SP_FENNELIN_REGION = __SP_TYPE(SP_FENNELIN_REGION, {
    LoadFirmware = function(self, args)
        SP_FENNELIN_LoadFirmware(__SP_Hndl(self), __SP_ToC(args or {}))
    end,
}, __SP_Cache)
