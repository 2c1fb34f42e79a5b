/*
 * Stand-in for the Windows host (user32.dll and shell32.dll) so the project's P/Invoke calls run
 * under Mono on Linux. Mono's <dllmap> in Jp.Zendebex.Client.Core.dll.config points the imports here.
 * Plain behaviour: there are no real windows; each process id stands for one window of its process.
 */
#include <ctype.h>
#include <dirent.h>
#include <signal.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/types.h>

typedef int (*enum_windows_callback)(intptr_t handle, int parameter);

typedef struct {
    uint32_t data1;
    uint16_t data2;
    uint16_t data3;
    uint8_t data4[8];
} guid_t;

int SetForegroundWindow(intptr_t handle) { return 1; }
intptr_t GetDesktopWindow(void) { return 0; }
intptr_t GetForegroundWindow(void) { return 0; }
int IsIconic(intptr_t handle) { return 0; }
int ShowWindowAsync(intptr_t handle, int command) { return 1; }

int EnumWindows(enum_windows_callback callback, int parameter)
{
    DIR *proc = opendir("/proc");
    struct dirent *entry;
    if (proc == NULL) return 0;
    while ((entry = readdir(proc)) != NULL) {
        if (!isdigit((unsigned char) entry->d_name[0])) continue;
        if (!callback((intptr_t) atol(entry->d_name), parameter)) break;
    }
    closedir(proc);
    return 1;
}

int GetWindowThreadProcessId(intptr_t handle, int *process_id)
{
    if (process_id != NULL) *process_id = (int) handle;
    return (int) handle;
}

/* WM_CLOSE (16) asks the process owning the window to end. */
intptr_t SendMessage(intptr_t handle, int message, int wparam, int lparam)
{
    if (message == 16 && handle > 0) kill((pid_t) handle, SIGTERM);
    return 0;
}

static const struct { guid_t id; const char *folder; } known_folders[] = {
    { { 0xB4BFCC3A, 0xDB2C, 0x424C, { 0xB0, 0x29, 0x7F, 0xE9, 0x9A, 0x87, 0xC6, 0x41 } }, "Desktop" },
    { { 0xFDD39AD0, 0x238F, 0x46AF, { 0xAD, 0xB4, 0x6C, 0x85, 0x48, 0x03, 0x69, 0xC7 } }, "Documents" },
    { { 0x33E28130, 0x4E1E, 0x4676, { 0x83, 0x5A, 0x98, 0x39, 0x5C, 0x3B, 0xC3, 0xBB } }, "Pictures" },
    { { 0x4BD8D571, 0x6D19, 0x48D3, { 0xBE, 0x97, 0x42, 0x22, 0x20, 0x08, 0x0E, 0x43 } }, "Music" },
    { { 0x18989B1D, 0x99B5, 0x455B, { 0x84, 0x1C, 0xAB, 0x7C, 0x74, 0xE4, 0xDD, 0xFC } }, "Videos" },
    { { 0x374DE290, 0x123F, 0x4565, { 0x91, 0x64, 0x39, 0xC4, 0x92, 0x5E, 0x46, 0x7B } }, "Downloads" },
};

/* The six per-user folders live under $HOME; any other folder (the public ones) is not found. */
int SHGetKnownFolderPath(const guid_t *id, uint32_t flags, intptr_t token, uint16_t **path)
{
    const char *home = getenv("HOME");
    size_t i, j;
    *path = NULL;
    for (i = 0; i < sizeof(known_folders) / sizeof(known_folders[0]); i++) {
        char buffer[4096];
        size_t length;
        if (memcmp(&known_folders[i].id, id, sizeof(guid_t)) != 0) continue;
        length = (size_t) snprintf(buffer, sizeof(buffer), "%s/%s", home ? home : "", known_folders[i].folder);
        /* UTF-16 for Marshal.PtrToStringUni; freed by Marshal.FreeCoTaskMem, which is free() on Mono. */
        *path = malloc((length + 1) * sizeof(uint16_t));
        for (j = 0; j <= length; j++) (*path)[j] = (unsigned char) buffer[j];
        return 0;
    }
    return (int) 0x80070002;
}
