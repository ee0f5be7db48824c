-- Named values UI objects follow (see Bind); the default styles are SP_UI_DEFAULT_*_STYLE.
SP_UI_STYLE = __SP_UI_TYPE(SP_UI_STYLE, {}, SP_RESOURCES)
