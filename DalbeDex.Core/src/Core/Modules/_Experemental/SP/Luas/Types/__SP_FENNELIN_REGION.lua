-- A cache over a region of a Device; LoadFirmware{Id, Key, Callback} writes a firmware into it.
SP_FENNELIN_REGION = __SP_TYPE(SP_FENNELIN_REGION, {
    LoadFirmware = __SP_Method(SP_FENNELIN_LoadFirmware),
}, __SP_Cache)
