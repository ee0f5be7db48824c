-- Raises OnTick every Period milliseconds while Period is above 0.
SP_THREAD_TIMER = __SP_TYPE(SP_THREAD_TIMER)
