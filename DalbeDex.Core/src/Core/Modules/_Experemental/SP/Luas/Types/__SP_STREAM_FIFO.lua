-- Methods of every stream: Read{Block, Offset, Size, Type, Callback}, Write{...}.
__SP_Stream = __SP_Inherit({
    Read = __SP_Method(SP_STREAM_Read),
    Write = __SP_Method(SP_STREAM_Write),
}, __SP_Object)

SP_STREAM_FIFO = __SP_TYPE(SP_STREAM_FIFO, {}, __SP_Stream)
