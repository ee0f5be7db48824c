-- The calls on the stack, innermost first, as Platform.GetStackTrace reads them: source,
-- name and currentline of each. Level 1 is this function, level 2 the chunk that called it.
function __SP_StackTrace()
    local result = {}
    local level = 3
    while true do
        local info = debug.getinfo(level, "Sln")
        if info == nil then
            break
        end
        result[#result + 1] = { source = info.source, name = info.name, currentline = info.currentline }
        level = level + 1
    end
    return result
end
