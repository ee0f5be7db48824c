-- A script object is the table {__sp_private = {type = type handle, hndl = handle}}; reading
-- or setting a field that is no method of its class reads or sets the property of that name.

-- Classes by type handle (filled by __SP_TYPE) and the objects already wrapped, by handle.
__SP_Types = {}
__SP_Objects = setmetatable({}, { __mode = "v" })

-- Base class of all objects.
__SP_Object = {}

local metas = {}

local function meta(class)
    local m = metas[class]
    if m == nil then
        m = {
            __index = function(obj, key)
                local method = class[key]
                if method ~= nil then
                    return method
                end
                return __SP_Get(obj, key)
            end,
            __newindex = function(obj, key, value)
                __SP_Set(obj, key, value)
            end,
        }
        metas[class] = m
    end
    return m
end

function __SP_IsObject(value)
    return type(value) == "table" and type(rawget(value, "__sp_private")) == "table"
end

function __SP_Hndl(obj)
    return rawget(obj, "__sp_private").hndl
end

-- The script object of a handle, made once; nil for no handle.
function __SP_Wrap(hndl, typeHndl)
    if hndl == nil then
        return nil
    end
    local obj = __SP_Types[hndl] or __SP_Objects[hndl]
    if obj ~= nil then
        return obj
    end
    typeHndl = typeHndl or SP_OBJ_TypeOf(hndl)
    obj = setmetatable({ __sp_private = { type = typeHndl, hndl = hndl } }, meta(__SP_Types[typeHndl] or __SP_Object))
    __SP_Objects[hndl] = obj
    return obj
end

-- What C# gets: objects (and types) as their handles, tables copied the same way, nil as
-- SP_NULL.
function __SP_ToC(value)
    if value == nil then
        return SP_NULL
    end
    if __SP_IsObject(value) then
        return __SP_Hndl(value)
    end
    if type(value) == "table" then
        local result = {}
        for k, v in pairs(value) do
            result[k] = __SP_ToC(v)
        end
        return result
    end
    return value
end

-- A method that calls the module function f with the object's handle and the values given,
-- converted by __SP_ToC.
function __SP_Method(f)
    return function(self, ...)
        local count = select("#", ...)
        local args = { ... }
        for i = 1, count do
            if args[i] ~= nil then
                args[i] = __SP_ToC(args[i])
            end
        end
        return f(__SP_Hndl(self), table.unpack(args, 1, count))
    end
end

-- What the script gets: object tables from C# become script objects.
function __SP_FromC(value)
    if __SP_IsObject(value) and getmetatable(value) == nil then
        return __SP_Wrap(value.__sp_private.hndl, value.__sp_private.type)
    end
    return value
end

function __SP_Get(obj, name)
    local events = __SP_Events[obj]
    if events ~= nil and events[name] ~= nil then
        return events[name]
    end
    return __SP_FromC(SP_OBJ_Get(__SP_Hndl(obj), name))
end

-- Setting a property that does not take the value is an error.
function __SP_Set(obj, name, value)
    local code = obj:Update({ [name] = value == nil and SP_NULL or value })
    if code ~= SP_OK then
        error("SP error " .. tostring(code) .. ": " .. tostring(name), 3)
    end
end

-- Creates an object of this type with props (functions are event handlers); gives the
-- object and SP_OK, or nil and an error code.
function __SP_Object:New(props)
    local values = {}
    local handlers = {}
    for k, v in pairs(props or {}) do
        if type(v) == "function" then
            handlers[k] = v
        else
            values[k] = v
        end
    end
    local hndl = SP_OBJ_Create(__SP_Hndl(self), __SP_ToC(values))
    if hndl == nil or hndl < 0 then
        return nil, hndl or SP_ERR_ERROR
    end
    local obj = __SP_Wrap(hndl, __SP_Hndl(self))
    local code = obj:Update(handlers)
    if code ~= SP_OK then
        return nil, code
    end
    return obj, SP_OK
end

-- Sets several properties at once; gives SP_OK or an error code.
function __SP_Object:Update(props)
    local values = {}
    for k, v in pairs(props) do
        if type(v) == "function" or (v == SP_NULL and __SP_Events[self] ~= nil and __SP_Events[self][k] ~= nil) then
            v = __SP_Obj_Event_Wrapper(self, k, type(v) == "function" and v or nil) or SP_NULL
        end
        values[k] = __SP_ToC(v)
    end
    return SP_OBJ_Update(__SP_Hndl(self), values) or SP_ERR_ERROR
end

function __SP_Object:Destroy()
    local hndl = __SP_Hndl(self)
    __SP_Objects[hndl] = nil
    return SP_OBJ_Destroy(hndl)
end
