-- Named values of any kind; Clear(value) sets them all to value (nil when none).
SP_RESOURCES = __SP_TYPE(SP_RESOURCES, {
    Clear = function(self, value)
        SP_ResourcesClear(__SP_Hndl(self), { Value = __SP_ToC(value) })
    end,
})
