SP_FS_TEXT_FILE = __SP_TYPE(SP_FS_TEXT_FILE, {
    ReadLine = function(self)
        return SP_FS_Text_ReadLine(__SP_Hndl(self))
    end,
    ReadToEnd = function(self)
        return SP_FS_Text_ReadToEnd(__SP_Hndl(self))
    end,
    Write = function(self, args)
        SP_FS_Text_Write(__SP_Hndl(self), __SP_ToC(args or {}))
    end,
    WriteLine = function(self, args)
        SP_FS_Text_WriteLine(__SP_Hndl(self), __SP_ToC(args or {}))
    end,
    Seek = function(self, args)
        SP_FS_Text_Seek(__SP_Hndl(self), __SP_ToC(args or {}))
    end,
}, __SP_FS_File)
