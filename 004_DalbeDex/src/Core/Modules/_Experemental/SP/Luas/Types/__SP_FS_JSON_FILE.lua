SP_FS_JSON_FILE = __SP_TYPE(SP_FS_JSON_FILE, {
    Get = function(self, args)
        return SP_FS_Json_Get(__SP_Hndl(self), __SP_ToC(args or {}))
    end,
    Set = function(self, args)
        SP_FS_Json_Set(__SP_Hndl(self), __SP_ToC(args or {}))
    end,
}, __SP_FS_File)
