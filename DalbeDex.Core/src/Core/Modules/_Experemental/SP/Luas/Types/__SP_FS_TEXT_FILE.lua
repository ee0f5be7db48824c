SP_FS_TEXT_FILE = __SP_TYPE(SP_FS_TEXT_FILE, {
    ReadLine = __SP_Method(SP_FS_Text_ReadLine),
    ReadToEnd = __SP_Method(SP_FS_Text_ReadToEnd),
    Write = __SP_Method(SP_FS_Text_Write),
    WriteLine = __SP_Method(SP_FS_Text_WriteLine),
    Seek = __SP_Method(SP_FS_Text_Seek),
}, __SP_FS_File)
