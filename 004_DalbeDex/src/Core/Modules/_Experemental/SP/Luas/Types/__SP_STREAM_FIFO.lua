-- Methods of every stream: Read{Block, Offset, Size, Type, Callback}, Write{...}.
__SP_Stream = __SP_Inherit({
    Read = function(self, args)
        SP_STREAM_Read(__SP_Hndl(self), __SP_ToC(args or {}))
    end,
    Write = function(self, args)
        SP_STREAM_Write(__SP_Hndl(self), __SP_ToC(args or {}))
    end,
}, __SP_Object)

SP_STREAM_FIFO = __SP_TYPE(SP_STREAM_FIFO, {}, __SP_Stream)
