-- Accept() shows the points added to its lines since the last call.
SP_UI_CHART = __SP_UI_TYPE(SP_UI_CHART, {
    Accept = __SP_Method(SP_UI_ChartAccept),
})
