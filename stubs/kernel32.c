/*
 * Stand-in for Windows' kernel32.dll on Linux, for ToolBox's calls only: SetErrorMode
 * (ErrorModeContext), GetShortPathName (PathEx.GetShortPath) and QueryPerformanceCounter
 * (Kernel32.ReadCycleCounter), with GetErrorMode so that a test can see the mode.
 * Mono loads it as libkernel32.so through ToolBox.dll.config.
 */
#include <string.h>
#include <time.h>
#include <unistd.h>

static unsigned int error_mode = 0;

/* Keeps the process's error mode and returns the one before. */
unsigned int SetErrorMode(unsigned int mode)
{
    unsigned int old = __atomic_exchange_n(&error_mode, mode, __ATOMIC_SEQ_CST);
    return old;
}

unsigned int GetErrorMode(void)
{
    return __atomic_load_n(&error_mode, __ATOMIC_SEQ_CST);
}

/*
 * A Linux file system has no 8.3 names, so the short path of an existing path is the path
 * itself: its length on success, the size needed when the buffer is too small, 0 when the
 * path does not exist.
 */
unsigned int GetShortPathName(const char *longPath, char *shortPath, unsigned int bufSize)
{
    size_t length;

    if (longPath == NULL || access(longPath, F_OK) != 0)
        return 0;
    length = strlen(longPath);
    if (shortPath == NULL || length + 1 > bufSize)
        return (unsigned int)(length + 1);
    memcpy(shortPath, longPath, length + 1);
    return (unsigned int)length;
}

/* Stores a monotonic clock's count in nanoseconds. */
int QueryPerformanceCounter(long long *count)
{
    struct timespec now;

    if (count == NULL || clock_gettime(CLOCK_MONOTONIC, &now) != 0)
        return 0;
    *count = (long long)now.tv_sec * 1000000000LL + now.tv_nsec;
    return 1;
}
