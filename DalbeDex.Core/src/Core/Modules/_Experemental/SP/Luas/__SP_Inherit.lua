-- Makes class look up what it lacks in base, and copies the functions of each mixin into it
-- (a class with two bases, such as a file that is also a cache).
function __SP_Inherit(class, base, ...)
    for _, mixin in ipairs({ ... }) do
        for name, value in pairs(mixin) do
            if type(value) == "function" and rawget(class, name) == nil then
                class[name] = value
            end
        end
    end
    return setmetatable(class, { __index = base })
end
