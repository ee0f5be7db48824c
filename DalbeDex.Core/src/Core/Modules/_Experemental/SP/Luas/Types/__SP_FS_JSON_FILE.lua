SP_FS_JSON_FILE = __SP_TYPE(SP_FS_JSON_FILE, {
    Get = __SP_Method(SP_FS_Json_Get),
    Set = __SP_Method(SP_FS_Json_Set),
}, __SP_FS_File)
