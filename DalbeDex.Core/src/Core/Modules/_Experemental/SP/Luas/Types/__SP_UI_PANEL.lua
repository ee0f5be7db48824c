SP_UI_PANEL = __SP_UI_TYPE(SP_UI_PANEL, {}, __SP_UI_Container)
