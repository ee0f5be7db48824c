-- A UI object's properties follow its style until the script sets them; Bind gives the object
-- another style to follow, Unbind brings back its type's default style. Both give SP_OK or an
-- error code.
function __SP_UI_Object:Bind(style)
    return self:Update({ Style = style })
end

function __SP_UI_Object:Unbind()
    return self:Update({ Style = SP_NULL })
end
