-- Handlers a script assigned to event properties (obj.OnClick = f), by object and name, so that
-- reading the property gives f back.
__SP_Events = setmetatable({}, { __mode = "k" })

-- The function the object's event property gets for handler f: it calls f(obj, ...) with the
-- values the event carries. Nil clears the handler.
function __SP_Obj_Event_Wrapper(obj, name, f)
    local events = __SP_Events[obj]
    if events == nil then
        events = {}
        __SP_Events[obj] = events
    end
    events[name] = f
    if f == nil then
        return nil
    end
    return function(...)
        return f(obj, ...)
    end
end
