/* Stand-in for a serial device's modem lines: a pseudo-terminal has none, so TIOCMGET fails
   there with ENOTTY, and this answers that all lines are low. Preloaded with LD_PRELOAD. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    int (*real)(int, unsigned long, void *) = dlsym(RTLD_NEXT, "ioctl");
    va_list args;
    va_start(args, request);
    void *arg = va_arg(args, void *);
    va_end(args);
    int result = real(fd, request, arg);
    if (result == -1 && request == TIOCMGET && errno == ENOTTY)
    {
        *(int *)arg = 0;
        return 0;
    }
    return result;
}
