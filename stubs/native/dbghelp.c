/* Stand-in for dbghelp.dll's MiniDumpWriteDump on non-Windows hosts: writes a MINIDUMP_HEADER for a live process. */
#define _GNU_SOURCE
#include <errno.h>
#include <signal.h>
#include <stdint.h>
#include <time.h>
#include <unistd.h>

typedef struct { uint32_t Signature, Version, NumberOfStreams, StreamDirectoryRva, CheckSum, TimeDateStamp; uint64_t Flags; } MINIDUMP_HEADER;

int MiniDumpWriteDump(void *hProcess, uint32_t processId, intptr_t hFile, uint32_t dumpType,
                      void *exceptionParam, void *userStreamParam, void *callbackParam)
{
    if (processId == 0 || processId > INT32_MAX || (kill((pid_t)processId, 0) != 0 && errno != EPERM))
    {
        errno = 87;   /* ERROR_INVALID_PARAMETER */
        return 0;
    }
    MINIDUMP_HEADER h = { 0x504D444D, 0xA793, 0, 0, 0, (uint32_t)time(NULL), dumpType };   /* "MDMP" */
    if (write((int)hFile, &h, sizeof h) != (ssize_t)sizeof h) { errno = 6; return 0; }   /* ERROR_INVALID_HANDLE */
    return 1;
}
