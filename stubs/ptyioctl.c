/* ptyioctl.so: LD_PRELOAD helper for the measuring-card stand-in; not part of the program.
 * Mono 6.8's SerialPort.Open() (libMonoPosixHelper serial.c) sets DTR/RTS with ioctl
 * TIOCMGET/TIOCMSET and, for a baud rate outside the standard list, uses TIOCGSERIAL/TIOCSSERIAL.
 * On a pseudo-terminal those answer ENOTTY, and Open() throws.  This wraps ioctl: the real call
 * first; if it fails with ENOTTY or EINVAL for one of those requests on a terminal, it succeeds
 * instead (TIOCMGET reports DSR|CTS|CD plus the DTR/RTS last set; TIOCGSERIAL gives a zeroed struct).
 * Parity: a Linux pty drops PARENB/PARODD from c_cflag, and glibc's tcsetattr then answers EINVAL
 * (Parity.Odd/Even make Open() throw "Invalid argument").  tcsetattr is wrapped too: on a pty slave,
 * an EINVAL is turned into success when the settings now in force differ from those asked for
 * only in the parity and character-size bits (a pty carries bytes, it has no parity).
 * Build: gcc -shared -fPIC -O2 -o stubs/ptyioctl.so stubs/ptyioctl.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <string.h>
#include <unistd.h>
#include <termios.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <sys/sysmacros.h>
#include <linux/serial.h>

static int modem = TIOCM_DSR | TIOCM_CTS | TIOCM_CD;   /* plausible lines; DTR/RTS follow the sets */

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real)(int, unsigned long, ...);
    va_list ap;
    void *arg;
    int rc, err;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real)
        real = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    rc = real(fd, request, arg);
    if (rc != -1)
        return rc;
    err = errno;
    if ((err != ENOTTY && err != EINVAL) || !isatty(fd)) {
        errno = err;
        return rc;
    }
    switch (request) {
    case TIOCMGET:
        if (arg)
            *(int *)arg = modem;
        return 0;
    case TIOCMSET:
        if (arg)
            modem = (modem & ~(TIOCM_DTR | TIOCM_RTS)) | (*(int *)arg & (TIOCM_DTR | TIOCM_RTS));
        return 0;
    case TIOCMBIS:
        if (arg)
            modem |= *(int *)arg & (TIOCM_DTR | TIOCM_RTS);
        return 0;
    case TIOCMBIC:
        if (arg)
            modem &= ~(*(int *)arg & (TIOCM_DTR | TIOCM_RTS));
        return 0;
    case TIOCGSERIAL:
        if (arg)
            memset(arg, 0, sizeof(struct serial_struct));
        return 0;
    case TIOCSSERIAL:
        return 0;
    }
    errno = err;
    return rc;
}

static int is_pty_slave(int fd)
{
    struct stat st;
    /* Unix98 pty slaves (/dev/pts/N) have majors 136..143 */
    return fstat(fd, &st) == 0 && S_ISCHR(st.st_mode) && major(st.st_rdev) >= 136 && major(st.st_rdev) <= 143;
}

int tcsetattr(int fd, int actions, const struct termios *t)
{
    static int (*real)(int, int, const struct termios *);
    const tcflag_t ignored = PARENB | PARODD | CMSPAR | CSIZE;
    struct termios now;
    int rc, err;

    if (!real)
        real = (int (*)(int, int, const struct termios *))dlsym(RTLD_NEXT, "tcsetattr");
    rc = real(fd, actions, t);
    if (rc == 0 || errno != EINVAL || !t || !is_pty_slave(fd))
        return rc;
    err = errno;
    if (tcgetattr(fd, &now) == 0 && (now.c_cflag & ~ignored) == (t->c_cflag & ~ignored))
        return 0;
    errno = err;
    return rc;
}
