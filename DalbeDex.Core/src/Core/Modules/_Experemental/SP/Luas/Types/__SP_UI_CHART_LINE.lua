-- AddPoint{X, Y} adds a point to the line, ClearPoints() removes them all.
SP_UI_CHART_LINE = __SP_UI_TYPE(SP_UI_CHART_LINE, {
    AddPoint = __SP_Method(SP_UI_ChartLineAddPoint),
    ClearPoints = __SP_Method(SP_UI_ChartLineClearPoints),
})
