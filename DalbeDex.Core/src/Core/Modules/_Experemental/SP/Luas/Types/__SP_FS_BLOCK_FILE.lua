-- Methods of every file: Open{Callback}, Close{Callback}, StartWatch(), StopWatch().
__SP_FS_File = __SP_Inherit({
    Open = __SP_Method(SP_FS_File_Open),
    Close = __SP_Method(SP_FS_File_Close),
    StartWatch = __SP_Method(SP_FS_File_StartWatch),
    StopWatch = __SP_Method(SP_FS_File_StopWatch),
}, __SP_Object)

-- A file read and written as a cache.
SP_FS_BLOCK_FILE = __SP_TYPE(SP_FS_BLOCK_FILE, {}, __SP_FS_File, __SP_Cache, __SP_Block)
