-- Methods of every connection (a stream): Connect(props), Disconnect(), Search(callback).
__SP_Conn = __SP_Inherit({
    Connect = __SP_Method(SP_CONN_Connect),
    Disconnect = __SP_Method(SP_CONN_Disconnect),
    Search = __SP_Method(SP_CONN_Search),
}, __SP_Stream)

SP_CONN_UART = __SP_TYPE(SP_CONN_UART, {}, __SP_Conn)
