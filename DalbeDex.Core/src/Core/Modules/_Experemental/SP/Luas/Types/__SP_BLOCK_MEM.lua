-- Methods of every block: Read{Offset, Size, Type, ...}, Write{Offset, Value, Type, ...},
-- Copy{Target, Offset, TargetOffset, Size, ...}.
__SP_Block = __SP_Inherit({
    Read = __SP_Method(SP_BLOCK_Read),
    Write = __SP_Method(SP_BLOCK_Write),
    Copy = __SP_Method(SP_BLOCK_Copy),
}, __SP_Object)

SP_BLOCK_MEM = __SP_TYPE(SP_BLOCK_MEM, {}, __SP_Block)
