/*
 * STAND-IN for the native device manager library (DeviceManagerDll.dll), which is not part of
 * this project. It is not the real device manager: it talks to no USB or ADB device and runs no
 * adb.exe. It exports, with cdecl, only the functions that NorriTia calls, so that the program
 * starts: a started manager reports from a thread of its own that ADB is starting, that it has
 * started, and that the ADB scan found no device; every device and list query answers 0 or NULL.
 */
#include <stdint.h>
#include <stddef.h>

#ifdef _WIN32
#include <windows.h>
#define EXPORT __declspec(dllexport)
#define CDECL __cdecl
#else
#include <pthread.h>
#define EXPORT __attribute__((visibility("default")))
#define CDECL
#endif

/* Message codes and wParam states as MsgCallbackHandler reads them. */
#define UM_ADB_INIT 1283
#define UM_ADB_SCAN 1292
#define STATE_RUNNING 1
#define STATE_COMPLETED 2
#define MAX_MANAGERS 16

typedef int (CDECL *DeviceManagerCallback)(void *handle, uint32_t msg, uint32_t wparam, uint32_t lparam);

typedef struct
{
    int used;
    volatile int started;
    DeviceManagerCallback callback;
    void *callback_handle;
} Manager;

/* A handle is an index into this table plus one, so it fits the uint32 the program keeps. */
static Manager managers[MAX_MANAGERS];

static Manager *manager_of(uint32_t handle)
{
    if (handle == 0 || handle > MAX_MANAGERS || !managers[handle - 1].used)
    {
        return NULL;
    }
    return &managers[handle - 1];
}

static void report(Manager *m, uint32_t msg, uint32_t state, uint32_t lparam)
{
    if (m->started)
    {
        m->callback(m->callback_handle, msg, state, lparam);
    }
}

/* ADB starting, ADB started, then a finished scan whose device count (high half of lParam) is 0. */
#ifdef _WIN32
static DWORD WINAPI run(LPVOID arg)
#else
static void *run(void *arg)
#endif
{
    Manager *m = (Manager *)arg;
    report(m, UM_ADB_INIT, STATE_RUNNING, 0);
    report(m, UM_ADB_INIT, STATE_COMPLETED, 0);
    report(m, UM_ADB_SCAN, STATE_COMPLETED, 0);
    return 0;
}

EXPORT uint32_t CDECL DeviceManagerCreate(void)
{
    for (uint32_t i = 0; i < MAX_MANAGERS; i++)
    {
        if (!managers[i].used)
        {
            managers[i].used = 1;
            managers[i].started = 0;
            return i + 1;
        }
    }
    return 0;
}

EXPORT int CDECL DeviceManagerStart(uint32_t handle, DeviceManagerCallback callback, void *callback_handle, void *hwnd)
{
    Manager *m = manager_of(handle);
    (void)hwnd;
    if (m == NULL || callback == NULL)
    {
        return -2; /* RETCODE_INVALID_PARAM */
    }
    m->callback = callback;
    m->callback_handle = callback_handle;
    m->started = 1;
#ifdef _WIN32
    HANDLE thread = CreateThread(NULL, 0, run, m, 0, NULL);
    if (thread == NULL)
    {
        return -1;
    }
    CloseHandle(thread);
#else
    pthread_t thread;
    if (pthread_create(&thread, NULL, run, m) != 0)
    {
        return -1;
    }
    pthread_detach(thread);
#endif
    return 0;
}

/* A report still pending from its thread is dropped. */
EXPORT int CDECL DeviceManagerStop(uint32_t handle)
{
    Manager *m = manager_of(handle);
    if (m == NULL)
    {
        return -2;
    }
    m->started = 0;
    return 0;
}

/* Frees the handle. */
EXPORT void CDECL DeviceManagerClose(uint32_t handle)
{
    Manager *m = manager_of(handle);
    if (m != NULL)
    {
        m->started = 0;
        m->used = 0;
    }
}

/* No adb.exe is run, so the path is not kept. */
EXPORT void CDECL DeviceManagerSetADBPath(uint32_t handle, const char *path)
{
    (void)handle;
    (void)path;
}

EXPORT int CDECL DeviceIsReady(uint32_t device) { (void)device; return 0; }
EXPORT int CDECL DeviceIsInterfaceEnabled(uint32_t device) { (void)device; return 0; }
EXPORT int CDECL DeviceIsDriverInstalled(uint32_t device) { (void)device; return 0; }
EXPORT int CDECL DeviceIsDriverStarted(uint32_t device) { (void)device; return 0; }
EXPORT const char *CDECL DeviceGetUSBSerial(uint32_t device) { (void)device; return NULL; }
EXPORT uint32_t CDECL DeviceGetVid(uint32_t device) { (void)device; return 0; }
EXPORT uint32_t CDECL DeviceGetPid(uint32_t device) { (void)device; return 0; }
EXPORT int CDECL DeviceListLength(uint32_t list) { (void)list; return 0; }
EXPORT uint32_t CDECL DeviceListGetByIndex(uint32_t list, int index) { (void)list; (void)index; return 0; }
