/* Stand-in for kernel32.dll's console calls on non-Windows hosts: one console, attachable to any live process. */
#define _GNU_SOURCE
#include <errno.h>
#include <signal.h>

static int attached;

int AttachConsole(int dwProcessId)
{
    if (attached) { errno = 5; return 0; }   /* ERROR_ACCESS_DENIED */
    if (dwProcessId <= 0 || (kill(dwProcessId, 0) != 0 && errno != EPERM)) { errno = 6; return 0; }   /* ERROR_INVALID_HANDLE */
    return attached = 1;
}

int FreeConsole(void)
{
    if (!attached) { errno = 6; return 0; }
    attached = 0;
    return 1;
}
