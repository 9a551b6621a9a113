/* Stand-in for the relay card's modem lines (a device that can't be had here): an LD_PRELOAD
   library for stubs/halls. Mono's SerialPort.Open sets DTR and RTS, and the socat pseudo-terminal
   that stands in for COMn refuses those ioctls with ENOTTY. On a terminal that refuses them, this
   answers TIOCMGET, TIOCMSET, TIOCMBIS and TIOCMBIC as a line with no modem signals; every other
   call goes on to the real ioctl. Built by stubs/halls: cc -shared -fPIC -o ptyline.so ptyline.c -ldl */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <unistd.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    void *arg;
    int result;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
    {
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    }
    result = real_ioctl(fd, request, arg);
    if (result == -1 && errno == ENOTTY && isatty(fd)
        && (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC))
    {
        if (request == TIOCMGET)
        {
            *(int *)arg = 0;
        }
        result = 0;
    }
    return result;
}
