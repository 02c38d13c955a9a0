/* Stand-in for user32.dll on non-Windows hosts: one monitor whose modes and current mode are read from (and applied to) the file named by USER32_STANDIN_DISPLAY (lines mode=WxHxBppxHz, current=WxHxBppxHz); a desktop with no windows. */
#include <stddef.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct { char name[32]; short spec, drv, size, extra; int fields; short s[13]; char form[32]; short logpix, bpp; int w, h, flags, hz, rest[8]; } DEVMODE1;
_Static_assert(offsetof(DEVMODE1, bpp) == 104 && offsetof(DEVMODE1, w) == 108 && offsetof(DEVMODE1, hz) == 120 && sizeof(DEVMODE1) == 156, "DEVMODE1 layout");

typedef struct { int w, h, bpp, hz; } Mode;
static Mode modes[256], current;
static int count, has_current;

static int load(void) {
    const char *path = getenv("USER32_STANDIN_DISPLAY");
    FILE *f = path ? fopen(path, "r") : NULL;
    char line[256];
    Mode m;
    count = has_current = 0;
    if (!f) return 0;
    while (fgets(line, sizeof line, f)) {
        int cur = !strncmp(line, "current=", 8);
        if ((cur || !strncmp(line, "mode=", 5)) && sscanf(strchr(line, '=') + 1, "%dx%dx%dx%d", &m.w, &m.h, &m.bpp, &m.hz) == 4) {
            if (cur) current = m, has_current = 1;
            else if (count < 256) modes[count++] = m;
        }
    }
    fclose(f);
    return 1;
}

static int save(void) {
    FILE *f = fopen(getenv("USER32_STANDIN_DISPLAY"), "w");
    if (!f) return 0;
    for (int i = 0; i < count; i++) fprintf(f, "mode=%dx%dx%dx%d\n", modes[i].w, modes[i].h, modes[i].bpp, modes[i].hz);
    fprintf(f, "current=%dx%dx%dx%d\n", current.w, current.h, current.bpp, current.hz);
    return fclose(f) == 0;
}

int EnumDisplaySettings(const char *device, int index, DEVMODE1 *dm) {
    (void)device;
    if (!dm || !load()) return 0;
    Mode *m = index == -1 ? (has_current ? &current : NULL) : (index >= 0 && index < count ? &modes[index] : NULL);
    if (!m) return 0;
    dm->w = m->w, dm->h = m->h, dm->bpp = (short)m->bpp, dm->hz = m->hz;
    dm->fields = 0x40000 | 0x80000 | 0x100000 | 0x400000;
    return 1;
}

int ChangeDisplaySettings(DEVMODE1 *dm, int flags) {
    if (!dm || !load()) return -1;
    for (int i = 0; i < count; i++) {
        Mode *m = &modes[i];
        if (m->w == dm->w && m->h == dm->h && m->bpp == dm->bpp && m->hz == dm->hz) {
            if (flags & 2) return 0;
            current = *m;
            return save() ? 0 : -1;
        }
    }
    return -2;
}

int ShowWindow(void *hwnd, int cmd) { (void)hwnd, (void)cmd; return 0; }
void *GetForegroundWindow(void) { return NULL; }
void *GetActiveWindow(void) { return NULL; }
unsigned GetWindowThreadProcessId(void *hwnd, unsigned *pid) { (void)hwnd; if (pid) *pid = 0; return 0; }
