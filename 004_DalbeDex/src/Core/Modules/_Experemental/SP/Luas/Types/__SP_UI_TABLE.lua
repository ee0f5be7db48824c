-- AddRow(row) and SetRows(rows) fill the table; Save{...} and Load{...} write and read it as a
-- file.
SP_UI_TABLE = __SP_UI_TYPE(SP_UI_TABLE, {
    AddRow = function(self, row)
        SP_UI_TableAddRow(__SP_Hndl(self), row)
    end,
    SetRows = function(self, rows)
        SP_UI_TableSetRows(__SP_Hndl(self), rows)
    end,
    Save = function(self, args)
        SP_UI_TableSave(__SP_Hndl(self), __SP_ToC(args or {}))
    end,
    Load = function(self, args)
        SP_UI_TableLoad(__SP_Hndl(self), __SP_ToC(args or {}))
    end,
})
