/*
 * Stand-in for a Fennelin device on a serial line, for tries and tests; no real device or its
 * firmware. It answers the frames of the Fennelin provider (005 Devices/Device.cs) over memory
 * it keeps: per region 0..15 SIZE bytes, cell i at byte i * CELL.
 *
 * Frame header, 6 bytes: 0x50 + region (read) or 0xD0 + region (write), cell index (24 bits,
 * high byte first), byte count n, 0. A write carries n data bytes after it.
 * Read: the header goes back, then n bytes. Write: the bytes are stored, the header goes back.
 * A request past the end of the memory is answered with a count of 0 and no data.
 *
 * Usage: fennelin-device PORT [-e] [-c CELL] [-s SIZE]
 *   -e  half duplex: every received byte is first sent back (the host's duplex = false)
 *   -c  bytes per cell (1), -s  bytes of memory per region (65536)
 */
#include <errno.h>
#include <fcntl.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <termios.h>
#include <unistd.h>

static int fd;

static void transfer(unsigned char *buffer, long count, int write_)
{
	while (count > 0) {
		long done = write_ ? write(fd, buffer, count) : read(fd, buffer, count);
		if (done <= 0) {
			if (done < 0 && errno == EINTR)
				continue;
			exit(0); /* the line is gone */
		}
		buffer += done;
		count -= done;
	}
}

int main(int argc, char **argv)
{
	int echo = 0, option;
	long cell = 1, size = 65536;
	struct termios tio;
	unsigned char frame[6 + 255], *memory;

	while ((option = getopt(argc, argv, "ec:s:")) != -1) {
		if (option == 'e')
			echo = 1;
		else if (option == 'c')
			cell = atol(optarg);
		else if (option == 's')
			size = atol(optarg);
		else
			return 2;
	}
	if (optind != argc - 1 || cell < 1 || size < 1) {
		fprintf(stderr, "usage: %s PORT [-e] [-c CELL] [-s SIZE]\n", argv[0]);
		return 2;
	}
	fd = open(argv[optind], O_RDWR | O_NOCTTY);
	memory = calloc(16, size);
	if (fd < 0 || !memory) {
		perror(argv[optind]);
		return 1;
	}
	if (tcgetattr(fd, &tio) == 0) {
		cfmakeraw(&tio);
		tcsetattr(fd, TCSANOW, &tio);
	}
	printf("ready\n");
	fflush(stdout);

	for (;;) {
		transfer(frame, 6, 0);
		int kind = frame[0] & 0xF0, n = frame[4];
		long address = (((long)frame[1] << 16) | (frame[2] << 8) | frame[3]) * cell;
		unsigned char *data = memory + (frame[0] & 0x0F) * size + address;

		if (kind != 0x50 && kind != 0xD0)
			continue; /* no frame of this protocol: no answer */
		if (kind == 0xD0)
			transfer(frame + 6, n, 0);
		if (echo)
			transfer(frame, 6 + (kind == 0xD0 ? n : 0), 1);
		if (address + n > size)
			frame[4] = 0;
		else if (kind == 0xD0)
			memcpy(data, frame + 6, n);
		transfer(frame, 6, 1);
		if (kind == 0x50 && frame[4])
			transfer(data, n, 1);
	}
}
