-- Base class of the UI objects, and the class maker of the UI types.
__SP_UI_Object = __SP_Inherit({}, __SP_Object)

function __SP_UI_TYPE(hndl, methods, base, ...)
    return __SP_TYPE(hndl, methods, base or __SP_UI_Object, ...)
end

-- Methods of the objects that hold others (grids and panels).
__SP_UI_Container = __SP_Inherit({
    ClearChildren = __SP_Method(SP_UI_ClearChildren),
}, __SP_UI_Object)
