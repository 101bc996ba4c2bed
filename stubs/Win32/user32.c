/* Stand-in for user32.dll (RegisterHotKey, UnregisterHotKey, OpenClipboard, CloseClipboard, SetClipboardData, GetClipboardData, GetLastInputInfo) on Linux; clipboard text reaches X through xsel. */
#include <dlfcn.h>
#include <iconv.h>
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <sys/wait.h>
#include <time.h>
#include <unistd.h>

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

#define CF_UNICODETEXT 13

/* Puts UTF-16 text on the X CLIPBOARD selection through xsel (Debian's xsel), which keeps serving it
   until another program takes the selection. Fails without xsel or a display. */
static int x_clipboard_set(const uint16_t *text)
{
    size_t n = 0, inlen, outlen;
    char *in, *out, *buf;
    int fd[2], status, fdn, written;
    iconv_t cd;
    pid_t pid;

    while (text[n])
        n++;
    inlen = n * 2, outlen = n * 3 + 1;
    in = (char *)text, out = buf = malloc(outlen);
    cd = iconv_open("UTF-8", "UTF-16LE");
    if (!buf || cd == (iconv_t)-1 || iconv(cd, &in, &inlen, &out, &outlen) == (size_t)-1 || pipe(fd)) {
        if (cd != (iconv_t)-1)
            iconv_close(cd);
        free(buf);
        return 0;
    }
    iconv_close(cd);
    pid = fork();
    if (pid == 0) {
        /* Only the pipe goes to xsel, which outlives the caller's other descriptors. */
        dup2(fd[0], 0);
        for (fdn = 3; fdn < 1024; fdn++)
            close(fdn);
        execlp("xsel", "xsel", "--clipboard", "--input", (char *)NULL);
        _exit(127);
    }
    close(fd[0]);
    written = pid > 0 && write(fd[1], buf, out - buf) == out - buf;
    close(fd[1]);
    free(buf);
    /* A started xsel is always waited for, even when the text did not reach it. */
    return pid > 0 && waitpid(pid, &status, 0) == pid && written && WIFEXITED(status) && WEXITSTATUS(status) == 0;
}

/* The clipboard owns the memory handle it is given (Marshal.AllocHGlobal is malloc under Mono).
   CF_UNICODETEXT text also goes on the X clipboard, where other programs paste it. */
void *SetClipboardData(unsigned format, void *data)
{
    if (!clip_open || format >= 32)
        return NULL;
    if (format == CF_UNICODETEXT && data && !x_clipboard_set(data))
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
   CLOCK_MONOTONIC_COARSE, the clock of Mono's Environment.TickCount. Fails without a display.
   The display stays open: a new connection counts as activity to the X server. */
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
        clock_gettime(CLOCK_MONOTONIC_COARSE, &ts);
        plii->dwTime = (uint32_t)((uint64_t)ts.tv_sec * 1000 + ts.tv_nsec / 1000000 - info->idle);
        ok = 1;
    }
    pthread_mutex_unlock(&lock);
    free(info);
    return ok;
}
