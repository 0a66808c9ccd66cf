/*
 * Stand-in for the Windows kernel32.dll (Windows is a host that isn't here): the functions that the
 * project's code P/Invokes, answered from Linux (/proc) or plainly. Built by build.sh into
 * bin/libkernel32.so, where Mono finds it for "kernel32.dll".
 */
#include <ctype.h>
#include <dirent.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

typedef int32_t BOOL;
typedef uint32_t DWORD;
typedef uint16_t WCHAR;
typedef void *HANDLE;

#define TRUE 1
#define FALSE 0
#define MAX_PATH 260
#define INVALID_HANDLE_VALUE ((HANDLE)(intptr_t)-1)

/* Handles are small tagged blocks; CloseHandle frees them. */
#define KIND_PROCESS 0x434f5250u  /* "PROC" */
#define KIND_SNAPSHOT 0x50414e53u /* "SNAP" */

typedef struct { uint32_t kind; DWORD pid; } process_handle;

typedef struct { DWORD pid, ppid, threads; char name[MAX_PATH]; } snap_entry;
typedef struct { uint32_t kind; size_t count, next; snap_entry *entries; } snapshot_handle;

typedef struct {
    DWORD dwSize;
    DWORD cntUsage;
    DWORD th32ProcessID;
    uintptr_t th32DefaultHeapID;
    DWORD th32ModuleID;
    DWORD cntThreads;
    DWORD th32ParentProcessID;
    int32_t pcPriClassBase;
    DWORD dwFlags;
    WCHAR szExeFile[MAX_PATH];
} PROCESSENTRY32W;

/* UTF-8 to UTF-16 (with terminator); returns the length without it, or -1 if it doesn't fit. */
static long utf8_to_utf16(const char *s, WCHAR *out, size_t cap)
{
    size_t n = 0;
    const unsigned char *p = (const unsigned char *)s;
    while (*p) {
        uint32_t c = *p++;
        if (c >= 0xF0 && p[0] && p[1] && p[2]) { c = ((c & 0x07) << 18) | ((p[0] & 0x3F) << 12) | ((p[1] & 0x3F) << 6) | (p[2] & 0x3F); p += 3; }
        else if (c >= 0xE0 && p[0] && p[1]) { c = ((c & 0x0F) << 12) | ((p[0] & 0x3F) << 6) | (p[1] & 0x3F); p += 2; }
        else if (c >= 0xC0 && p[0]) { c = ((c & 0x1F) << 6) | (p[0] & 0x3F); p += 1; }
        if (c >= 0x10000) {
            if (n + 2 >= cap) return -1;
            c -= 0x10000;
            out[n++] = (WCHAR)(0xD800 + (c >> 10));
            out[n++] = (WCHAR)(0xDC00 + (c & 0x3FF));
        } else {
            if (n + 1 >= cap) return -1;
            out[n++] = (WCHAR)c;
        }
    }
    if (n >= cap) return -1;
    out[n] = 0;
    return (long)n;
}

/* Reads pid, parent pid, thread count and name from /proc/<pid>/stat. */
static int read_stat(DWORD pid, snap_entry *e)
{
    char path[64], buf[1024];
    snprintf(path, sizeof path, "/proc/%u/stat", pid);
    FILE *f = fopen(path, "r");
    if (!f) return 0;
    size_t len = fread(buf, 1, sizeof buf - 1, f);
    fclose(f);
    buf[len] = 0;
    char *open = strchr(buf, '('), *close = strrchr(buf, ')');
    if (!open || !close || close < open) return 0;
    size_t nlen = (size_t)(close - open - 1);
    if (nlen >= sizeof e->name) nlen = sizeof e->name - 1;
    memcpy(e->name, open + 1, nlen);
    e->name[nlen] = 0;
    /* after ") ": state ppid pgrp session tty_nr tpgid flags minflt cminflt majflt cmajflt utime stime
       cutime cstime priority nice num_threads */
    char state;
    unsigned ppid;
    long threads = 0;
    if (sscanf(close + 2, "%c %u %*s %*s %*s %*s %*s %*s %*s %*s %*s %*s %*s %*s %*s %*s %*s %ld",
               &state, &ppid, &threads) < 2)
        return 0;
    e->pid = pid;
    e->ppid = ppid;
    e->threads = (DWORD)threads;
    return 1;
}

HANDLE OpenProcess(DWORD dwDesiredAccess, BOOL bInheritHandle, DWORD dwProcessId)
{
    (void)dwDesiredAccess; (void)bInheritHandle;
    char path[64];
    struct stat st;
    snprintf(path, sizeof path, "/proc/%u", dwProcessId);
    if (dwProcessId == 0 || stat(path, &st) != 0) return NULL;
    process_handle *h = malloc(sizeof *h);
    if (!h) return NULL;
    h->kind = KIND_PROCESS;
    h->pid = dwProcessId;
    return h;
}

BOOL CloseHandle(HANDLE hObject)
{
    if (!hObject || hObject == INVALID_HANDLE_VALUE) return FALSE;
    uint32_t kind = *(uint32_t *)hObject;
    if (kind == KIND_SNAPSHOT) {
        snapshot_handle *s = hObject;
        free(s->entries);
    } else if (kind != KIND_PROCESS) {
        return FALSE;
    }
    *(uint32_t *)hObject = 0;
    free(hObject);
    return TRUE;
}

/* Every process here is a native one: none runs under WOW64. */
BOOL IsWow64Process(HANDLE hProcess, BOOL *Wow64Process)
{
    if (!hProcess || *(uint32_t *)hProcess != KIND_PROCESS || !Wow64Process) return FALSE;
    *Wow64Process = FALSE;
    return TRUE;
}

BOOL QueryFullProcessImageNameW(HANDLE hProcess, DWORD dwFlags, WCHAR *lpExeName, DWORD *lpdwSize)
{
    (void)dwFlags;
    if (!hProcess || *(uint32_t *)hProcess != KIND_PROCESS || !lpExeName || !lpdwSize) return FALSE;
    char link[64], target[4096];
    snprintf(link, sizeof link, "/proc/%u/exe", ((process_handle *)hProcess)->pid);
    ssize_t len = readlink(link, target, sizeof target - 1);
    if (len <= 0) return FALSE;
    target[len] = 0;
    long n = utf8_to_utf16(target, lpExeName, *lpdwSize);
    if (n < 0) return FALSE;
    *lpdwSize = (DWORD)n;
    return TRUE;
}

/* TH32CS_SNAPPROCESS: the processes running now, read from /proc. */
HANDLE CreateToolhelp32Snapshot(DWORD dwFlags, DWORD th32ProcessID)
{
    (void)th32ProcessID;
    if (!(dwFlags & 0x2)) return INVALID_HANDLE_VALUE;
    DIR *dir = opendir("/proc");
    if (!dir) return INVALID_HANDLE_VALUE;
    snapshot_handle *s = calloc(1, sizeof *s);
    size_t cap = 0;
    struct dirent *d;
    while (s && (d = readdir(dir)) != NULL) {
        if (!isdigit((unsigned char)d->d_name[0])) continue;
        if (s->count == cap) {
            cap = cap ? cap * 2 : 256;
            snap_entry *grown = realloc(s->entries, cap * sizeof *grown);
            if (!grown) break;
            s->entries = grown;
        }
        if (read_stat((DWORD)strtoul(d->d_name, NULL, 10), &s->entries[s->count]))
            s->count++;
    }
    closedir(dir);
    if (!s) return INVALID_HANDLE_VALUE;
    s->kind = KIND_SNAPSHOT;
    return s;
}

static BOOL fill_entry(snapshot_handle *s, PROCESSENTRY32W *pe)
{
    if (s->next >= s->count) return FALSE;
    snap_entry *e = &s->entries[s->next++];
    memset(&pe->cntUsage, 0, sizeof *pe - sizeof pe->dwSize);
    pe->th32ProcessID = e->pid;
    pe->th32ParentProcessID = e->ppid;
    pe->cntThreads = e->threads;
    if (utf8_to_utf16(e->name, pe->szExeFile, MAX_PATH) < 0) pe->szExeFile[0] = 0;
    return TRUE;
}

BOOL Process32FirstW(HANDLE hSnapshot, PROCESSENTRY32W *lppe)
{
    if (!hSnapshot || hSnapshot == INVALID_HANDLE_VALUE || *(uint32_t *)hSnapshot != KIND_SNAPSHOT) return FALSE;
    if (!lppe || lppe->dwSize < sizeof *lppe) return FALSE;
    ((snapshot_handle *)hSnapshot)->next = 0;
    return fill_entry(hSnapshot, lppe);
}

BOOL Process32NextW(HANDLE hSnapshot, PROCESSENTRY32W *lppe)
{
    if (!hSnapshot || hSnapshot == INVALID_HANDLE_VALUE || *(uint32_t *)hSnapshot != KIND_SNAPSHOT) return FALSE;
    if (!lppe || lppe->dwSize < sizeof *lppe) return FALSE;
    return fill_entry(hSnapshot, lppe);
}

/* A process here shares its parent's terminal from the start: attaching and freeing succeed. */
BOOL AttachConsole(DWORD dwProcessId)
{
    (void)dwProcessId;
    return TRUE;
}

BOOL FreeConsole(void)
{
    return TRUE;
}
