-- Methods of every file: Open{Callback}, Close{Callback}, StartWatch(), StopWatch().
__SP_FS_File = __SP_Inherit({
    Open = function(self, args)
        SP_FS_File_Open(__SP_Hndl(self), __SP_ToC(args or {}))
    end,
    Close = function(self, args)
        SP_FS_File_Close(__SP_Hndl(self), __SP_ToC(args or {}))
    end,
    StartWatch = function(self)
        SP_FS_File_StartWatch(__SP_Hndl(self))
    end,
    StopWatch = function(self)
        SP_FS_File_StopWatch(__SP_Hndl(self))
    end,
}, __SP_Object)

-- A file read and written as a cache.
SP_FS_BLOCK_FILE = __SP_TYPE(SP_FS_BLOCK_FILE, {}, __SP_FS_File, __SP_Cache, __SP_Block)
