-- Methods of every cache: Pull{Callback, Progress}, Push{...}; Validate, Invalidate, Modify
-- and State(segment, mask) take a segment {Offset, Size}.
__SP_Cache = __SP_Inherit({
    Pull = __SP_Method(SP_CACHE_Pull),
    Push = __SP_Method(SP_CACHE_Push),
    Validate = __SP_Method(SP_CACHE_Validate),
    Invalidate = __SP_Method(SP_CACHE_Invalidate),
    Modify = __SP_Method(SP_CACHE_Modify),
    State = __SP_Method(SP_CACHE_State),
}, __SP_Block)

SP_BLOCK_CACHE = __SP_TYPE(SP_BLOCK_CACHE, {}, __SP_Cache)
