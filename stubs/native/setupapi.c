/* Stand-in for setupapi.dll's device calls on non-Windows hosts: devices and the driver store read from the file named by SETUPAPI_STANDIN_DEVICES. */
#define _GNU_SOURCE
#include <ctype.h>
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } GUID;
typedef struct { GUID fmtid; uint32_t pid; } DEVPROPKEY;
typedef struct { uint32_t cbSize; GUID ClassGuid; uint32_t DevInst; uintptr_t Reserved; } SP_DEVINFO_DATA;

enum { NKEY = 11, STRING = 0x12, LIST = 0x2012, UINT32 = 7 };
static const struct { const char *name, *fmtid; uint32_t pid, type; } keys[NKEY] = {
    { "DeviceDesc", "a45c254e-df1c-4efd-8020-67d146a850e0", 2, STRING },
    { "HardwareIds", "a45c254e-df1c-4efd-8020-67d146a850e0", 3, LIST },
    { "CompatibleIds", "a45c254e-df1c-4efd-8020-67d146a850e0", 4, LIST },
    { "Driver", "a45c254e-df1c-4efd-8020-67d146a850e0", 11, STRING },
    { "Manufacturer", "a45c254e-df1c-4efd-8020-67d146a850e0", 13, STRING },
    { "FriendlyName", "a45c254e-df1c-4efd-8020-67d146a850e0", 14, STRING },
    { "ProblemCode", "4340a6c5-93fa-4706-972c-7b648008a5a7", 3, UINT32 },
    { "InstanceId", "78c34fc8-104a-4aca-9ea4-524d52996e57", 256, STRING },
    { "DriverVersion", "a8b865dd-2e3d-4094-ad97-e593a70c75d6", 3, STRING },
    { "InfPath", "a8b865dd-2e3d-4094-ad97-e593a70c75d6", 5, STRING },
    { "MatchingDeviceId", "a8b865dd-2e3d-4094-ad97-e593a70c75d6", 8, STRING },
};

typedef struct { GUID cls; char *v[NKEY]; } Dev;
typedef struct { uint32_t n; Dev *d; } Set;

static GUID guid(const char *s)
{
    GUID g = { 0 };
    sscanf(s + (*s == '{'), "%8x-%4hx-%4hx-%2hhx%2hhx-%2hhx%2hhx%2hhx%2hhx%2hhx%2hhx", &g.d1, &g.d2, &g.d3,
           &g.d4[0], &g.d4[1], &g.d4[2], &g.d4[3], &g.d4[4], &g.d4[5], &g.d4[6], &g.d4[7]);
    return g;
}

/* UTF-8 to UTF-16 units (out may be NULL to count); a list turns ';' into NUL and ends with an extra NUL. */
static uint32_t utf16(const unsigned char *s, int list, uint16_t *out)
{
    uint32_t n = 0, c;
    for (const unsigned char *p = s; *p; n++) {
        int k = *p < 0x80 ? 0 : *p < 0xE0 ? 1 : *p < 0xF0 ? 2 : 3;
        c = k ? *p++ & (0x3F >> k) : *p++;
        for (; k && *p; k--) c = c << 6 | (*p++ & 0x3F);
        if (list && c == ';') c = 0;
        if (c > 0xFFFF) { if (out) out[n] = 0xD7C0 + (c >> 10); n++; c = 0xDC00 | (c & 0x3FF); }
        if (out) out[n] = c;
    }
    if (out) out[n] = 0;
    n++;
    if (list && *s) { if (out) out[n] = 0; n++; }
    return n;
}

static FILE *open_file(void)
{
    const char *p = getenv("SETUPAPI_STANDIN_DEVICES");
    FILE *f = p ? fopen(p, "r") : NULL;
    if (!f) errno = 2;   /* ERROR_FILE_NOT_FOUND */
    return f;
}

/* Next line of the file: a section header sets *sec (1 Device, 2 DriverStore) and gives *key NULL; else key=value. */
static int next_line(FILE *f, char **line, size_t *cap, int *sec, char **key, char **val)
{
    while (getline(line, cap, f) >= 0) {
        char *s = *line + strspn(*line, " \t"), *eq;
        s[strcspn(s, "\r\n")] = 0;
        if (*s == '[') {
            *sec = !strncasecmp(s, "[Device]", 8) ? 1 : !strncasecmp(s, "[DriverStore]", 13) ? 2 : 0;
            *key = NULL;
            return 1;
        }
        if (*sec && (eq = strchr(s, '='))) {
            *eq = 0;
            *key = s;
            *val = eq + 1;
            return 1;
        }
    }
    return 0;
}

void *SetupDiGetClassDevsW(const GUID *classGuid, const uint16_t *enumerator, void *hwndParent, uint32_t flags)
{
    FILE *f = open_file();
    if (!f) return (void *)-1;
    Set *set = calloc(1, sizeof *set);
    char *line = NULL, *key, *val;
    size_t cap = 0;
    int sec = 0;
    while (next_line(f, &line, &cap, &sec, &key, &val)) {
        if (sec != 1) continue;
        if (!key) { set->d = realloc(set->d, ++set->n * sizeof *set->d); memset(&set->d[set->n - 1], 0, sizeof *set->d); continue; }
        Dev *d = &set->d[set->n - 1];
        if (!strcasecmp(key, "ClassGuid")) d->cls = guid(val);
        for (int i = 0; i < NKEY; i++)
            if (!strcasecmp(key, keys[i].name)) { free(d->v[i]); d->v[i] = strdup(val); }
    }
    free(line);
    fclose(f);
    return set;
}

static int bad_set(Set *set)
{
    if (set && set != (void *)-1) return 0;
    errno = 6;   /* ERROR_INVALID_HANDLE */
    return 1;
}

int SetupDiEnumDeviceInfo(Set *set, uint32_t index, SP_DEVINFO_DATA *data)
{
    if (bad_set(set)) return 0;
    if (!data || data->cbSize != sizeof *data) { errno = 87; return 0; }   /* ERROR_INVALID_PARAMETER */
    if (index >= set->n) { errno = 259; return 0; }   /* ERROR_NO_MORE_ITEMS */
    data->ClassGuid = set->d[index].cls;
    data->DevInst = index + 1;
    return 1;
}

int SetupDiGetDevicePropertyW(Set *set, const SP_DEVINFO_DATA *data, const DEVPROPKEY *key, uint32_t *type,
                              uint8_t *buffer, uint32_t size, uint32_t *required, uint32_t flags)
{
    if (bad_set(set)) return 0;
    if (!data || !key || data->cbSize != sizeof *data || data->DevInst == 0 || data->DevInst > set->n) { errno = 87; return 0; }
    Dev *d = &set->d[data->DevInst - 1];
    int i = 0;
    for (; i < NKEY; i++) {
        GUID g = guid(keys[i].fmtid);
        if (keys[i].pid == key->pid && !memcmp(&g, &key->fmtid, sizeof g) && d->v[i]) break;
    }
    if (type) *type = i < NKEY ? keys[i].type : 0;
    if (required) *required = 0;
    if (i == NKEY) { errno = 1168; return 0; }   /* ERROR_NOT_FOUND */
    uint32_t need = keys[i].type == UINT32 ? 4 : 2 * utf16((unsigned char *)d->v[i], keys[i].type == LIST, NULL);
    if (required) *required = need;
    if (!buffer || size < need) { errno = 122; return 0; }   /* ERROR_INSUFFICIENT_BUFFER */
    if (keys[i].type == UINT32) {
        uint32_t v = strtoul(d->v[i], NULL, 0);
        memcpy(buffer, &v, 4);
    } else {
        uint16_t *tmp = malloc(need);
        utf16((unsigned char *)d->v[i], keys[i].type == LIST, tmp);
        memcpy(buffer, tmp, need);
        free(tmp);
    }
    return 1;
}

int SetupDiDestroyDeviceInfoList(Set *set)
{
    if (bad_set(set)) return 0;
    for (uint32_t i = 0; i < set->n; i++)
        for (int k = 0; k < NKEY; k++) free(set->d[i].v[k]);
    free(set->d);
    free(set);
    return 1;
}

int SetupGetInfDriverStoreLocationW(const uint16_t *fileName, const void *alternatePlatformInfo, const uint16_t *localeName,
                                    uint16_t *buffer, uint32_t bufferSize, uint32_t *requiredSize)
{
    if (requiredSize) *requiredSize = 0;
    if (!fileName) { errno = 87; return 0; }
    const uint16_t *name = fileName;
    for (const uint16_t *p = fileName; *p; p++)
        if (*p == '\\' || *p == '/') name = p + 1;
    FILE *f = open_file();
    if (!f) return 0;
    char *line = NULL, *key, *val;
    size_t cap = 0;
    int sec = 0, ok = 0;
    uint16_t k[1024];
    while (!ok && next_line(f, &line, &cap, &sec, &key, &val)) {
        if (sec != 2 || !key || utf16((unsigned char *)key, 0, NULL) > 1024) continue;
        utf16((unsigned char *)key, 0, k);
        int j = 0;
        while (k[j] && (k[j] < 128 ? tolower(k[j]) : k[j]) == (name[j] < 128 ? tolower(name[j]) : name[j])) j++;
        ok = !k[j] && !name[j];
    }
    fclose(f);
    if (!ok) { free(line); errno = 2; return 0; }   /* ERROR_FILE_NOT_FOUND */
    uint32_t need = utf16((unsigned char *)val, 0, NULL);
    if (requiredSize) *requiredSize = need;
    if (!buffer || bufferSize < need) ok = 0, errno = 122;   /* ERROR_INSUFFICIENT_BUFFER */
    else utf16((unsigned char *)val, 0, buffer);
    free(line);
    return ok;
}
