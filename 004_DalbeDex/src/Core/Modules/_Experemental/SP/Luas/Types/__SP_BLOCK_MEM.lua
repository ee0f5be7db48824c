-- Methods of every block: Read{Offset, Size, Type, ...}, Write{Offset, Value, Type, ...},
-- Copy{Target, Offset, TargetOffset, Size, ...}.
__SP_Block = __SP_Inherit({
    Read = function(self, args)
        return SP_BLOCK_Read(__SP_Hndl(self), __SP_ToC(args or {}))
    end,
    Write = function(self, args)
        SP_BLOCK_Write(__SP_Hndl(self), __SP_ToC(args or {}))
    end,
    Copy = function(self, args)
        SP_BLOCK_Copy(__SP_Hndl(self), __SP_ToC(args or {}))
    end,
}, __SP_Object)

SP_BLOCK_MEM = __SP_TYPE(SP_BLOCK_MEM, {}, __SP_Block)
