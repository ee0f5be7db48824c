/*
 * Preload library for the stand-in device (stubs/device), not part of the app: a pseudo-terminal
 * has no modem lines, so the calls that read or set them (DTR, RTS) fail, and Mono's SerialPort
 * then refuses to open it. With LD_PRELOAD=.../libptymodem.so such a call that the line refuses
 * succeeds with no line set; every other call is passed on unchanged.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
	static int (*next)(int, unsigned long, ...);
	va_list list;
	void *argument;
	int result;

	va_start(list, request);
	argument = va_arg(list, void *);
	va_end(list);
	if (!next)
		next = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
	result = next(fd, request, argument);
	if (result == -1 && (errno == ENOTTY || errno == EINVAL) &&
	    (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
		if (request == TIOCMGET)
			*(int *)argument = 0;
		return 0;
	}
	return result;
}
