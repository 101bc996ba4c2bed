/* Stand-in for user32.dll (RegisterHotKey, UnregisterHotKey, OpenClipboard, CloseClipboard, SetClipboardData, GetClipboardData, GetLastInputInfo) on Linux. */
#include <dlfcn.h>
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <time.h>

typedef struct { void *wnd; int id; unsigned mods, vk; } HotKey;
static HotKey keys[256];
static int nkeys;
static void *clip[32];  /* clipboard handle per format */
static int clip_open;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

/* A hot key is known by its window and id; the same pair or the same key combination is refused. */
int RegisterHotKey(void *wnd, int id, unsigned mods, unsigned vk)
{
    int i, ok;
    pthread_mutex_lock(&lock);
    ok = nkeys < 256;
    for (i = 0; i < nkeys && ok; i++)
        if ((keys[i].wnd == wnd && keys[i].id == id) || (keys[i].mods == mods && keys[i].vk == vk))
            ok = 0;
    if (ok)
        keys[nkeys++] = (HotKey){ wnd, id, mods, vk };
    pthread_mutex_unlock(&lock);
    return ok;
}

int UnregisterHotKey(void *wnd, int id)
{
    int i, ok = 0;
    pthread_mutex_lock(&lock);
    for (i = 0; i < nkeys; i++)
        if (keys[i].wnd == wnd && keys[i].id == id) {
            keys[i] = keys[--nkeys];
            ok = 1;
            break;
        }
    pthread_mutex_unlock(&lock);
    return ok;
}

/* One opener at a time; the text handles stay after CloseClipboard. */
int OpenClipboard(void *owner)
{
    int ok;
    (void)owner;
    pthread_mutex_lock(&lock);
    ok = !clip_open;
    clip_open = 1;
    pthread_mutex_unlock(&lock);
    return ok;
}

int CloseClipboard(void)
{
    int ok;
    pthread_mutex_lock(&lock);
    ok = clip_open;
    clip_open = 0;
    pthread_mutex_unlock(&lock);
    return ok;
}

/* The clipboard owns the memory handle it is given (Marshal.AllocHGlobal is malloc under Mono). */
void *SetClipboardData(unsigned format, void *data)
{
    if (!clip_open || format >= 32)
        return NULL;
    pthread_mutex_lock(&lock);
    if (clip[format] != data)
        free(clip[format]);
    clip[format] = data;
    pthread_mutex_unlock(&lock);
    return data;
}

void *GetClipboardData(unsigned format)
{
    return clip_open && format < 32 ? clip[format] : NULL;
}

typedef struct { uint32_t cbSize, dwTime; } LASTINPUTINFO;
typedef struct { unsigned long window; int state, kind; unsigned long til_or_since, idle, eventMask; } XSSInfo;

/* Last keyboard or mouse input of the X session (MIT-SCREEN-SAVER idle time), in milliseconds of
   CLOCK_MONOTONIC, the clock of Mono's Environment.TickCount. Fails without a display. The display
   stays open: a new connection counts as activity to the X server. */
int GetLastInputInfo(LASTINPUTINFO *plii)
{
    static void *dpy, *(*alloc)(void);
    static int (*query)(void *, unsigned long, XSSInfo *);
    static unsigned long (*root)(void *);
    XSSInfo *info;
    struct timespec ts;
    int ok = 0;

    if (!plii || plii->cbSize != sizeof *plii)
        return 0;
    pthread_mutex_lock(&lock);
    if (!dpy) {
        void *x11 = dlopen("libX11.so.6", RTLD_NOW), *xss = dlopen("libXss.so.1", RTLD_NOW);
        void *(*open)(const char *) = x11 ? (void *(*)(const char *))dlsym(x11, "XOpenDisplay") : NULL;
        root = x11 ? (unsigned long (*)(void *))dlsym(x11, "XDefaultRootWindow") : NULL;
        alloc = xss ? (void *(*)(void))dlsym(xss, "XScreenSaverAllocInfo") : NULL;
        query = xss ? (int (*)(void *, unsigned long, XSSInfo *))dlsym(xss, "XScreenSaverQueryInfo") : NULL;
        dpy = open && root && alloc && query ? open(NULL) : NULL;
    }
    info = dpy ? alloc() : NULL;
    if (info && query(dpy, root(dpy), info)) {
        clock_gettime(CLOCK_MONOTONIC, &ts);
        plii->dwTime = (uint32_t)((uint64_t)ts.tv_sec * 1000 + ts.tv_nsec / 1000000 - info->idle);
        ok = 1;
    }
    pthread_mutex_unlock(&lock);
    free(info);
    return ok;
}
