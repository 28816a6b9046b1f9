/* Stand-in for Windows' kernel32.dll: the entry points Vision calls through [DllImport("kernel32.dll")]
   (CalraRio.Win32.Kernel, WinAPIHelper). Built with gcc into libkernel32.so by Win32Native.csproj and
   reached through Mono's dllmap (Assembly-CSharp.dll.config).
   The thread's last error is kept here and mirrored into errno, which is what Mono reads back after a call
   declared SetLastError = true (Marshal.GetLastWin32Error). */
#include <errno.h>
#include <stdint.h>
#include <string.h>
#include <sys/stat.h>

static __thread uint32_t last_error;

void SetLastError(uint32_t code)
{
    last_error = code;
    errno = (int)code;
}

uint32_t GetLastError(void)
{
    return last_error;
}

typedef struct { uint32_t low, high; } FILETIME;

typedef struct
{
    uint32_t FileAttributes;
    FILETIME CreationTime, LastAccessTime, LastWriteTime;
    uint32_t VolumeSerialNumber, FileSizeHigh, FileSizeLow, NumberOfLinks, FileIndexHigh, FileIndexLow;
} BY_HANDLE_FILE_INFORMATION;

/* 100 ns ticks since 1601-01-01 */
static FILETIME filetime(struct timespec t)
{
    uint64_t v = ((uint64_t)t.tv_sec + 11644473600ULL) * 10000000ULL + (uint64_t)t.tv_nsec / 100;
    FILETIME f = { (uint32_t)v, (uint32_t)(v >> 32) };
    return f;
}

/* Under Mono a FileStream's handle is the file descriptor: the file index is its inode, the volume its device. */
int GetFileInformationByHandle(intptr_t handle, BY_HANDLE_FILE_INFORMATION *info)
{
    struct stat st;
    if (fstat((int)handle, &st) != 0)
    {
        SetLastError(6); /* ERROR_INVALID_HANDLE */
        return 0;
    }
    memset(info, 0, sizeof *info);
    info->FileAttributes = S_ISDIR(st.st_mode) ? 0x10 : 0x80; /* FILE_ATTRIBUTE_DIRECTORY : FILE_ATTRIBUTE_NORMAL */
    if (!(st.st_mode & 0222))
        info->FileAttributes |= 0x1; /* FILE_ATTRIBUTE_READONLY */
    info->CreationTime = filetime(st.st_ctim);
    info->LastAccessTime = filetime(st.st_atim);
    info->LastWriteTime = filetime(st.st_mtim);
    info->VolumeSerialNumber = (uint32_t)st.st_dev;
    info->FileSizeHigh = (uint32_t)((uint64_t)st.st_size >> 32);
    info->FileSizeLow = (uint32_t)st.st_size;
    info->NumberOfLinks = (uint32_t)st.st_nlink;
    info->FileIndexHigh = (uint32_t)((uint64_t)st.st_ino >> 32);
    info->FileIndexLow = (uint32_t)st.st_ino;
    return 1;
}
