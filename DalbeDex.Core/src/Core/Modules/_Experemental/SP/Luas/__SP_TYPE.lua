-- A type global holds its type's handle. __SP_TYPE turns it into the class of the type's objects:
-- the type's own script object, with the methods given and those of base (__SP_Object when
-- none). SP_X:New(props) creates an object of type SP_X.
__SP_TYPE_HNDL = SP_TYPE

function __SP_TYPE(hndl, methods, base, ...)
    local class = methods or {}
    class.__sp_private = { type = __SP_TYPE_HNDL, hndl = hndl }
    __SP_Inherit(class, base or __SP_Object, ...)
    __SP_Types[hndl] = class
    return class
end

SP_TYPE = __SP_TYPE(SP_TYPE)
