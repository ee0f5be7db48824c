-- Messages on the device screen: SP_UI_MESSAGE:ShowInfo{Header, Message, icon}; the styles
-- they take their look from are SP_UI_MESSAGE.SUCCESS_STYLE ... ERROR_STYLE.
local function show(f)
    return function(self, args)
        if self ~= SP_UI_MESSAGE then
            args = self
        end
        f(__SP_ToC(args or {}))
    end
end

SP_UI_MESSAGE = {
    ShowSuccess = show(SP_UI_ShowSuccess),
    ShowInfo = show(SP_UI_ShowInfo),
    ShowWarning = show(SP_UI_ShowWarning),
    ShowError = show(SP_UI_ShowError),
    SUCCESS_STYLE = __SP_Wrap(SP_UI_MESSAGE_SUCCESS_STYLE),
    INFO_STYLE = __SP_Wrap(SP_UI_MESSAGE_INFO_STYLE),
    WARNING_STYLE = __SP_Wrap(SP_UI_MESSAGE_WARNING_STYLE),
    ERROR_STYLE = __SP_Wrap(SP_UI_MESSAGE_ERROR_STYLE),
}
