-- AddRow(row) and SetRows(rows) fill the table; Save{File} and Load{File} write and read it
-- through a file object.
SP_UI_TABLE = __SP_UI_TYPE(SP_UI_TABLE, {
    AddRow = __SP_Method(SP_UI_TableAddRow),
    SetRows = __SP_Method(SP_UI_TableSetRows),
    Save = __SP_Method(SP_UI_TableSave),
    Load = __SP_Method(SP_UI_TableLoad),
})
