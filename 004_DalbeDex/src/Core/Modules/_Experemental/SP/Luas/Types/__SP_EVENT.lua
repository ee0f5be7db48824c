-- SP_EVENT:New{Objects = {...}, Events = {...}, Mode = SP_EVENT_MODE_ANY, OnReceive = f}; On()
-- starts listening, Off() stops.
SP_EVENT = __SP_TYPE(SP_EVENT, {
    On = function(self)
        SP_EVENT_On(__SP_Hndl(self))
    end,
    Off = function(self)
        SP_EVENT_Off(__SP_Hndl(self))
    end,
})
