-- A device over a Connection; GetFirmwares(args) lists its firmwares.
SP_FENNELIN_DEVICE = __SP_TYPE(SP_FENNELIN_DEVICE, {
    GetFirmwares = function(self, args)
        return SP_FENNELIN_GetFirmwares(__SP_Hndl(self), __SP_ToC(args or {}))
    end,
}, __SP_Conn)
