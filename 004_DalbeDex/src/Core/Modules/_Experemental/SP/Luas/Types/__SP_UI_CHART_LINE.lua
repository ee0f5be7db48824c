-- AddPoint{X, Y} adds a point to the line, ClearPoints() removes them all.
SP_UI_CHART_LINE = __SP_UI_TYPE(SP_UI_CHART_LINE, {
    AddPoint = function(self, args)
        SP_UI_ChartLineAddPoint(__SP_Hndl(self), __SP_ToC(args or {}))
    end,
    ClearPoints = function(self)
        SP_UI_ChartLineClearPoints(__SP_Hndl(self))
    end,
})
