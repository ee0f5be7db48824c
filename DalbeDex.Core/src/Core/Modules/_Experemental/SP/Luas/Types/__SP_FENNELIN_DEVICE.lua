-- A device over a Connection; GetFirmwares{Name} lists its firmwares.
SP_FENNELIN_DEVICE = __SP_TYPE(SP_FENNELIN_DEVICE, {
    GetFirmwares = __SP_Method(SP_FENNELIN_GetFirmwares),
}, __SP_Conn)
