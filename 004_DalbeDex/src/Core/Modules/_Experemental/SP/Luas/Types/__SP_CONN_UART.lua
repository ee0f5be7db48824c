-- Methods of every connection (a stream): Connect(props), Disconnect(), Search(callback).
__SP_Conn = __SP_Inherit({
    Connect = function(self, props)
        SP_CONN_Connect(__SP_Hndl(self), __SP_ToC(props or {}))
    end,
    Disconnect = function(self)
        SP_CONN_Disconnect(__SP_Hndl(self))
    end,
    Search = function(self, callback)
        SP_CONN_Search(__SP_Hndl(self), callback)
    end,
}, __SP_Stream)

SP_CONN_UART = __SP_TYPE(SP_CONN_UART, {}, __SP_Conn)
