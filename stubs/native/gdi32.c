/* Stand-in for gdi32.dll's D3DKMT calls on non-Windows hosts: adapters read from the file named by GDI32_STANDIN_ADAPTERS; D3DKMTCreateDevice records the caller as an active GSC context, which the FWU escape reports. */
#include <stddef.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

typedef int NTSTATUS;
#define BAD ((NTSTATUS)0xC000000D)

typedef struct { uint32_t h, low; int32_t high; uint32_t sources; int32_t precise; } ADAPTERINFO;
typedef struct { uint32_t num; ADAPTERINFO a[16]; } ENUMADAPTERS;
typedef struct { uint32_t low; int32_t high; uint32_t h; } OPENFROMLUID;
typedef struct { uint32_t h, type; uint8_t *data; uint32_t size; } QUERYINFO;
typedef struct { uint32_t h, legacy, vsync, device; } CREATEDEVICE; /* leading members; the rest is unused */
typedef struct { uint32_t h, device, type, flags; uint8_t *data; uint32_t size, context; } ESCAPE;
_Static_assert(sizeof(ENUMADAPTERS) == 324 && sizeof(QUERYINFO) == 24 && offsetof(ESCAPE, size) == 24 && sizeof(ESCAPE) == 32, "D3DKMT layout");

/* v: luid low, high; ids vendor, device, subvendor, subsystem, revision, bus type; address bus, device, function; memory video, system, shared; flags */
typedef struct { uint64_t v[15]; char str[4][260]; } Adapter;
static Adapter ad[16];
static int n;
typedef struct { uint64_t low, high; uint32_t pid; char name[260]; } Ctx;
static Ctx ctx[64];
static uint32_t nctx;

static void load(void) {
    static const char *nums[] = {"luid", "ids", "address", "memory", "flags"}, *strs[] = {"adapter", "bios", "dac", "chip"};
    static const int at[] = {0, 2, 8, 11, 14, 15};
    const char *path = getenv("GDI32_STANDIN_ADAPTERS");
    FILE *f = path ? fopen(path, "r") : NULL;
    char line[600], *v, *end;
    Adapter *a = NULL;
    n = 0;
    while (f && fgets(line, sizeof line, f)) {
        line[strcspn(line, "\r\n")] = 0;
        if (!strcmp(line, "[adapter]")) a = n < 16 ? memset(&ad[n++], 0, sizeof *a) : NULL;
        if (!a || !(v = strchr(line, '='))) continue;
        *v++ = 0;
        for (int i = 0; i < 4; i++)
            if (!strcmp(line, strs[i])) snprintf(a->str[i], 260, "%s", v);
        for (int i = 0; i < 5; i++)
            for (int j = at[i]; !strcmp(line, nums[i]) && j < at[i + 1]; j++, v = end)
                a->v[j] = strtoull(v, &end, 0);
    }
    if (f) fclose(f);
}

static Adapter *get(uint32_t h) {
    load();
    return h >= 1 && h <= (uint32_t)n ? &ad[h - 1] : NULL;
}

/* 260 UTF-16 units from UTF-8 text, as CharSet.Unicode ByValTStr SizeConst=260 reads them */
static void utf16(const char *s, uint8_t *out) {
    const unsigned char *p = (const unsigned char *)s;
    uint16_t u[260] = {0};
    for (int i = 0; *p && i < 259; i++) {
        unsigned c = *p++;
        if (c >= 0xE0 && p[0] && p[1]) c = (c & 0x0F) << 12 | (p[0] & 0x3F) << 6 | (p[1] & 0x3F), p += 2;
        else if (c >= 0xC0 && p[0]) c = (c & 0x1F) << 6 | (p[0] & 0x3F), p++;
        u[i] = (uint16_t)c;
    }
    memcpy(out, u, sizeof u);
}

NTSTATUS D3DKMTEnumAdapters(ENUMADAPTERS *e) {
    if (!e) return BAD;
    load();
    memset(e, 0, sizeof *e);
    for (e->num = 0; e->num < (uint32_t)n; e->num++) {
        Adapter *a = &ad[e->num];
        e->a[e->num] = (ADAPTERINFO){e->num + 1, (uint32_t)a->v[0], (int32_t)a->v[1], (a->v[14] & 2) ? 1 : 0, 0};
    }
    return 0;
}

NTSTATUS D3DKMTOpenAdapterFromLuid(OPENFROMLUID *o) {
    load();
    for (int i = 0; o && i < n; i++)
        if (ad[i].v[0] == o->low && (int32_t)ad[i].v[1] == o->high) return o->h = i + 1, 0;
    return BAD;
}

NTSTATUS D3DKMTCloseAdapter(uint32_t *h) { return h && get(*h) ? 0 : BAD; }

NTSTATUS D3DKMTQueryAdapterInfo(QUERYINFO *q) {
    Adapter *a = q ? get(q->h) : NULL;
    uint32_t b[520] = {0}, size;
    if (!a || !q->data) return BAD;
    switch (q->type) {
    case 3: memcpy(b, a->v + 11, size = 24); break;                       /* GETSEGMENTSIZE */
    case 4: b[0] = a->v[0], b[1] = a->v[1], b[2] = a->v[2] | a->v[3] << 16, b[3] = a->v[5], size = 16; break; /* ADAPTERGUID */
    case 6: b[0] = a->v[8], b[1] = a->v[9], b[2] = a->v[10], size = 12; break; /* ADAPTERADDRESS */
    case 8: for (int i = 0; i < 4; i++) utf16(a->str[i], (uint8_t *)b + 520 * i); size = 2080; break; /* ADAPTERREGISTRYINFO */
    case 15: b[0] = a->v[14], size = 4; break;                           /* ADAPTERTYPE */
    case 30: b[0] = 1, size = 4; break;                                  /* PHYSICALADAPTERCOUNT */
    case 31:                                                             /* PHYSICALADAPTERDEVICEIDS */
        if (q->size < 4 || *(uint32_t *)q->data != 0) return BAD;
        for (int i = 0; i < 6; i++) b[i + 1] = a->v[2 + i];
        size = 28;
        break;
    default: return BAD;
    }
    if (q->size != size) return BAD;
    memcpy(q->data, b, size);
    return 0;
}

NTSTATUS D3DKMTCreateDevice(CREATEDEVICE *c) {
    Adapter *a = c ? get(c->h) : NULL;
    if (!a || nctx == 64) return BAD;
    Ctx *x = &ctx[nctx++];
    FILE *f = fopen("/proc/self/comm", "r");
    *x = (Ctx){a->v[0], a->v[1], (uint32_t)getpid(), ""};
    if (f && fgets(x->name, sizeof x->name, f)) x->name[strcspn(x->name, "\n")] = 0;
    if (f) fclose(f);
    c->device = nctx;
    return 0;
}

/* FWU data: header (Size at 0 = data size - 16, escape code at 8), FWU code at 16, count at 20, records of 4 + 520 bytes from 24 */
NTSTATUS D3DKMTEscape(ESCAPE *e) {
    Adapter *a = e ? get(e->h) : NULL;
    uint8_t *d = e ? e->data : NULL;
    uint32_t k = 0, code, cap;
    if (!a || !d || e->type != 0 || e->size < 24 || *(uint32_t *)d != e->size - 16 || *(uint32_t *)(d + 8) != 29) return BAD;
    code = *(uint32_t *)(d + 16), cap = (e->size - 24) / 524;
    if (code != 2 && code != 3) return BAD;
    for (uint32_t i = 0; i < nctx; i++) {
        if (ctx[i].low != a->v[0] || ctx[i].high != a->v[1]) continue;
        if (code == 3 && k < cap) {
            memcpy(d + 24 + 524 * k, &ctx[i].pid, 4);
            utf16(ctx[i].name, d + 28 + 524 * k);
        }
        k++;
    }
    k = code == 3 && k > cap ? cap : k;
    memcpy(d + 20, &k, 4);
    return 0;
}
