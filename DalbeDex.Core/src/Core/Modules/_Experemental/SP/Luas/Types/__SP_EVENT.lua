-- SP_EVENT:New{Objects = {...}, Events = {...}, Mode = SP_EVENT_MODE_ANY, OnReceive = f}; On()
-- starts listening, Off() stops.
SP_EVENT = __SP_TYPE(SP_EVENT, {
    On = __SP_Method(SP_EVENT_On),
    Off = __SP_Method(SP_EVENT_Off),
})
