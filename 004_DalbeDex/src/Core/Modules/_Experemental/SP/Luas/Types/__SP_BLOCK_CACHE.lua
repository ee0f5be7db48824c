-- Methods of every cache: Pull{Callback, Progress}, Push{...}; Validate, Invalidate, Modify
-- and State(segment, mask) take a segment {Offset, Size}.
__SP_Cache = __SP_Inherit({
    Pull = function(self, args)
        SP_CACHE_Pull(__SP_Hndl(self), __SP_ToC(args or {}))
    end,
    Push = function(self, args)
        SP_CACHE_Push(__SP_Hndl(self), __SP_ToC(args or {}))
    end,
    Validate = function(self, segment)
        SP_CACHE_Validate(__SP_Hndl(self), segment)
    end,
    Invalidate = function(self, segment)
        SP_CACHE_Invalidate(__SP_Hndl(self), segment)
    end,
    Modify = function(self, segment)
        SP_CACHE_Modify(__SP_Hndl(self), segment)
    end,
    State = function(self, segment, mask)
        return SP_CACHE_State(__SP_Hndl(self), segment, mask)
    end,
}, __SP_Block)

SP_BLOCK_CACHE = __SP_TYPE(SP_BLOCK_CACHE, {}, __SP_Cache)
