/* Stand-in for the modem-control lines of a real serial port, so that Mono's SerialPort can open a pty
 * (a socat pty pair). LD_PRELOAD shim: Mono sets DTR/RTS with ioctl TIOCMGET/TIOCMSET (and may use
 * TIOCMBIS/TIOCMBIC); a pty refuses these (ENOTTY/EINVAL). Here they pass on a pty: TIOCMGET reports
 * the lines last set on that pty, the others just succeed. All other calls go to the real ioctl. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <termios.h>
#include <unistd.h>

static int lines[1024];

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl) real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    int rc = real_ioctl(fd, request, arg);
    if (rc == -1 && (errno == ENOTTY || errno == EINVAL) && fd >= 0 && fd < 1024 && isatty(fd) &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
        int *bits = arg;
        switch (request) {
        case TIOCMGET: *bits = lines[fd]; break;
        case TIOCMSET: lines[fd] = *bits; break;
        case TIOCMBIS: lines[fd] |= *bits; break;
        case TIOCMBIC: lines[fd] &= ~*bits; break;
        }
        return 0;
    }
    return rc;
}
