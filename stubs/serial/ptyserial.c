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

/* And ReadExisting on an empty port gives "" as on Windows: Mono asks FIONREAD, then polls ReadTimeout long
 * and throws; the poll that the same thread makes next, on that pty, right after FIONREAD found it empty,
 * returns at once, so 0 bytes are read. Any other poll or a close of that fd (on any thread) drops the mark. */
#include <poll.h>
static __thread int empty = -1, emptyCloses;
static int closes[1024]; /* how often each fd number was closed: a reused number is another port */

int poll(struct pollfd *fds, nfds_t n, int timeout)
{
    static int (*real_poll)(struct pollfd *, nfds_t, int);
    if (!real_poll) real_poll = (int (*)(struct pollfd *, nfds_t, int))dlsym(RTLD_NEXT, "poll");
    int marked = n == 1 && fds[0].fd == empty && __atomic_load_n(&closes[empty], __ATOMIC_SEQ_CST) == emptyCloses;
    empty = -1;
    if (marked) {
        fds[0].revents = fds[0].events & POLLIN;
        return 1;
    }
    return real_poll(fds, n, timeout);
}

int close(int fd)
{
    static int (*real_close)(int);
    if (!real_close) real_close = (int (*)(int))dlsym(RTLD_NEXT, "close");
    if (fd == empty) empty = -1;
    if (fd >= 0 && fd < 1024) __atomic_add_fetch(&closes[fd], 1, __ATOMIC_SEQ_CST);
    return real_close(fd);
}

/* A pty keeps 8 data bits and no parity, and glibc then reports EINVAL; a real port takes 7 bits or parity. */
int tcsetattr(int fd, int action, const struct termios *t)
{
    static int (*real_tcsetattr)(int, int, const struct termios *);
    if (!real_tcsetattr) real_tcsetattr = (int (*)(int, int, const struct termios *))dlsym(RTLD_NEXT, "tcsetattr");
    int rc = real_tcsetattr(fd, action, t);
    return rc == -1 && errno == EINVAL && isatty(fd) ? 0 : rc;
}

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl) real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    int rc = real_ioctl(fd, request, arg);
    if (request == FIONREAD) {
        empty = rc == 0 && *(int *)arg == 0 && fd >= 0 && fd < 1024 && isatty(fd) ? fd : -1;
        if (empty >= 0) emptyCloses = __atomic_load_n(&closes[fd], __ATOMIC_SEQ_CST);
    }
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
