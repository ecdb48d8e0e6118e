/*
 * Stand-in for the Windows kernel32.dll functions that Back end calls by DllImport("kernel32")
 * and that Mono on Linux lacks: the private-profile (INI file) functions
 * GetPrivateProfileStringW, GetPrivateProfileIntW, GetPrivateProfileSectionW,
 * GetPrivateProfileSectionNamesW, WritePrivateProfileStringW, WritePrivateProfileSectionW,
 * GetPrivateProfileStringA (077, 102 declare it without a CharSet), OutputDebugStringW and
 * GetCurrentThreadId (006's JNI handles record their thread; here the Linux thread id).
 * GetModuleFileNameW (the program's path). GetDllDirectory, SetDllDirectory, LoadLibrary (077's web-menu wrapper).
 *
 * ZalviRo/ZalviRo.csproj builds it with gcc into libkernel32.so beside the library, and every
 * project referencing ZalviRo gets a copy in its output folder, where Mono looks for "kernel32".
 * Kernel32 functions not written here still fail (EntryPointNotFoundException).
 *
 * INI rules as on Windows: "[section]" headers and "key=value" lines, names compared without
 * regard to case, blanks around names and values ignored, a value in matching quotes returned
 * without them, default when the section, key or file is missing, NULL section/key lists names.
 * Strings come as Mono marshals CharSet.Unicode (2-byte UTF-16) and CharSet.Ansi (UTF-8).
 * A file starting with the UTF-16 LE byte order mark stays UTF-16 (what 051's UnicodeINIHelper
 * makes), one with the UTF-8 mark keeps it, any other is UTF-8 text; new files get CRLF lines.
 * Backslashes in file names are path separators and a name matches a file of another case.
 * Readers and writers lock the file (flock). OutputDebugStringW writes to syslog (LOG_DEBUG).
 */
#include <dlfcn.h>
#include <stdio.h>
#include <ctype.h>
#include <dirent.h>
#include <errno.h>
#include <fcntl.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/file.h>
#include <sys/stat.h>
#include <sys/syscall.h>
#include <syslog.h>
#include <unistd.h>

typedef uint16_t WCHAR;
typedef uint32_t DWORD;

enum { ENC_UTF8, ENC_UTF8_BOM, ENC_UTF16 };

typedef struct { WCHAR *s; size_t n; } line_t;
typedef struct { line_t *v; size_t count, cap; int enc, crlf; } ini_t;
typedef struct { WCHAR *p; size_t n, cap; } wbuf_t;

/* ---- text helpers ---- */

static void wb_add(wbuf_t *b, const WCHAR *s, size_t n)
{
    if (b->n + n + 1 > b->cap) {
        b->cap = (b->n + n + 1) * 2;
        b->p = realloc(b->p, b->cap * sizeof(WCHAR));
    }
    if (n) memcpy(b->p + b->n, s, n * sizeof(WCHAR));
    b->n += n;
}

static void wb_addc(wbuf_t *b, WCHAR c) { wb_add(b, &c, 1); }

static size_t wlen(const WCHAR *s) { size_t n = 0; if (s) while (s[n]) n++; return n; }

static WCHAR wfold(WCHAR c)
{
    if ((c >= 'A' && c <= 'Z') || (c >= 0xC0 && c <= 0xDE && c != 0xD7)) return c + 0x20;
    return c;
}

static int wieq(const WCHAR *a, size_t an, const WCHAR *b, size_t bn)
{
    if (an != bn) return 0;
    for (size_t i = 0; i < an; i++)
        if (wfold(a[i]) != wfold(b[i])) return 0;
    return 1;
}

static int wspace(WCHAR c) { return c == ' ' || c == '\t' || c == '\r' || c == '\v' || c == '\f'; }

static void trim(const WCHAR *s, size_t *b, size_t *e)
{
    while (*b < *e && wspace(s[*b])) (*b)++;
    while (*e > *b && wspace(s[*e - 1])) (*e)--;
}

/* UTF-8 to UTF-16; a byte that is no valid UTF-8 is taken as Latin-1 (old ANSI files). */
static void utf8_to_w(wbuf_t *b, const unsigned char *p, size_t n)
{
    for (size_t i = 0; i < n; ) {
        unsigned c = p[i], need = 0, cp = c;
        if (c >= 0xF0 && c < 0xF5) { need = 3; cp = c & 7; }
        else if (c >= 0xE0 && c < 0xF0) { need = 2; cp = c & 15; }
        else if (c >= 0xC2 && c < 0xE0) { need = 1; cp = c & 31; }
        size_t k = 1;
        if (need && i + need < n)
            for (; k <= need && (p[i + k] & 0xC0) == 0x80; k++) cp = (cp << 6) | (p[i + k] & 63);
        int ok = k == need + 1 && (need == 1 || (need == 2 && cp >= 0x800 && (cp < 0xD800 || cp > 0xDFFF))
                                   || (need == 3 && cp >= 0x10000 && cp <= 0x10FFFF));
        if (need && ok) {
            if (cp >= 0x10000) { wb_addc(b, 0xD800 + ((cp - 0x10000) >> 10)); wb_addc(b, 0xDC00 + (cp & 0x3FF)); }
            else wb_addc(b, (WCHAR)cp);
            i += k;
        } else {
            wb_addc(b, (WCHAR)c);
            i++;
        }
    }
}

/* UTF-16 to UTF-8 (embedded zeros kept); *out is malloc'd and zero-terminated. */
static size_t w_to_utf8(const WCHAR *s, size_t n, char **out)
{
    unsigned char *o = malloc(n * 3 + 1), *q = o;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) *q++ = c;
        else if (c < 0x800) { *q++ = 0xC0 | (c >> 6); *q++ = 0x80 | (c & 63); }
        else if (c < 0x10000) { *q++ = 0xE0 | (c >> 12); *q++ = 0x80 | ((c >> 6) & 63); *q++ = 0x80 | (c & 63); }
        else { *q++ = 0xF0 | (c >> 18); *q++ = 0x80 | ((c >> 12) & 63); *q++ = 0x80 | ((c >> 6) & 63); *q++ = 0x80 | (c & 63); }
    }
    *q = 0;
    *out = (char *)o;
    return q - o;
}

static WCHAR *a_to_w(const char *s)
{
    if (!s) return NULL;
    wbuf_t b = { 0 };
    utf8_to_w(&b, (const unsigned char *)s, strlen(s));
    wb_addc(&b, 0);
    return b.p;
}

/* ---- file name: backslashes become slashes, each missing part is looked up ignoring case ---- */

static char *file_path(const WCHAR *file)
{
    char *p;
    w_to_utf8(file, wlen(file), &p);
    for (char *c = p; *c; c++) if (*c == '\\') *c = '/';
    for (char *c = p; *c; ) {
        while (*c == '/') c++;
        if (!*c) break;
        size_t len = strcspn(c, "/");
        char save = c[len];
        c[len] = 0;
        if (access(p, F_OK) != 0) {
            const char *dir = ".";
            char hold = 0;
            if (c > p) {
                if (c - 1 == p) dir = "/";
                else { hold = c[-1]; c[-1] = 0; dir = p; }
            }
            DIR *d = opendir(dir);
            if (hold) c[-1] = hold;
            struct dirent *de;
            int found = 0;
            while (d && !found && (de = readdir(d)))
                if (strlen(de->d_name) == len && strcasecmp(de->d_name, c) == 0) {
                    memcpy(c, de->d_name, len);
                    found = 1;
                }
            if (d) closedir(d);
            if (!found) { c[len] = save; break; }
        }
        c[len] = save;
        c += len;
    }
    return p;
}

/* ---- loading and saving ---- */

static void ini_insert(ini_t *ini, size_t at, const WCHAR *s, size_t n)
{
    if (ini->count == ini->cap) {
        ini->cap = ini->cap ? ini->cap * 2 : 16;
        ini->v = realloc(ini->v, ini->cap * sizeof(line_t));
    }
    memmove(ini->v + at + 1, ini->v + at, (ini->count - at) * sizeof(line_t));
    ini->v[at].s = malloc((n + 1) * sizeof(WCHAR));
    if (n) memcpy(ini->v[at].s, s, n * sizeof(WCHAR));
    ini->v[at].n = n;
    ini->count++;
}

static void ini_delete(ini_t *ini, size_t from, size_t to)
{
    for (size_t i = from; i < to; i++) free(ini->v[i].s);
    memmove(ini->v + from, ini->v + to, (ini->count - to) * sizeof(line_t));
    ini->count -= to - from;
}

static void ini_free(ini_t *ini)
{
    ini_delete(ini, 0, ini->count);
    free(ini->v);
}

static int ini_load(ini_t *ini, int fd)
{
    memset(ini, 0, sizeof *ini);
    ini->crlf = 1;
    struct stat st;
    if (fstat(fd, &st) != 0) return 0;
    unsigned char *raw = malloc(st.st_size + 1);
    size_t n = 0;
    ssize_t r;
    while (n < (size_t)st.st_size && (r = pread(fd, raw + n, st.st_size - n, n)) > 0) n += r;
    wbuf_t t = { 0 };
    if (n >= 2 && raw[0] == 0xFF && raw[1] == 0xFE) {
        ini->enc = ENC_UTF16;
        for (size_t i = 2; i + 1 < n; i += 2) wb_addc(&t, raw[i] | (raw[i + 1] << 8));
    } else if (n >= 3 && raw[0] == 0xEF && raw[1] == 0xBB && raw[2] == 0xBF) {
        ini->enc = ENC_UTF8_BOM;
        utf8_to_w(&t, raw + 3, n - 3);
    } else {
        utf8_to_w(&t, raw, n);
    }
    free(raw);
    size_t start = 0;
    for (size_t i = 0; i < t.n; i++)
        if (t.p[i] == '\n') {
            size_t e = i;
            if (start == 0 && ini->count == 0) ini->crlf = e > start && t.p[e - 1] == '\r';
            if (e > start && t.p[e - 1] == '\r') e--;
            ini_insert(ini, ini->count, t.p + start, e - start);
            start = i + 1;
        }
    if (start < t.n) ini_insert(ini, ini->count, t.p + start, t.n - start);
    free(t.p);
    return 1;
}

static int ini_save(ini_t *ini, int fd)
{
    wbuf_t t = { 0 };
    for (size_t i = 0; i < ini->count; i++) {
        wb_add(&t, ini->v[i].s, ini->v[i].n);
        if (ini->crlf) wb_addc(&t, '\r');
        wb_addc(&t, '\n');
    }
    unsigned char *out;
    size_t n;
    if (ini->enc == ENC_UTF16) {
        out = malloc(2 + t.n * 2);
        out[0] = 0xFF; out[1] = 0xFE;
        for (size_t i = 0; i < t.n; i++) { out[2 + 2 * i] = t.p[i] & 0xFF; out[3 + 2 * i] = t.p[i] >> 8; }
        n = 2 + t.n * 2;
    } else {
        char *u;
        size_t un = w_to_utf8(t.p, t.n, &u);
        size_t bom = ini->enc == ENC_UTF8_BOM ? 3 : 0;
        out = malloc(un + bom);
        memcpy(out, "\xEF\xBB\xBF", bom);
        memcpy(out + bom, u, un);
        free(u);
        n = un + bom;
    }
    free(t.p);
    int ok = ftruncate(fd, 0) == 0;
    for (size_t w = 0; ok && w < n; ) {
        ssize_t r = pwrite(fd, out + w, n - w, w);
        if (r <= 0) ok = 0; else w += r;
    }
    free(out);
    return ok;
}

/* Opens and locks the file; for writing it is created when missing. Returns the fd or -1. */
static int ini_open(const WCHAR *file, int write, ini_t *ini)
{
    memset(ini, 0, sizeof *ini);
    ini->crlf = 1;
    if (!file) { errno = ENOENT; return -1; }
    char *path = file_path(file);
    int fd = open(path, write ? O_RDWR | O_CREAT : O_RDONLY, 0666);
    free(path);
    if (fd < 0) return -1;
    flock(fd, write ? LOCK_EX : LOCK_SH);
    ini_load(ini, fd);
    return fd;
}

static void ini_close(ini_t *ini, int fd)
{
    if (fd >= 0) { flock(fd, LOCK_UN); close(fd); }
    ini_free(ini);
}

/* ---- lines ---- */

/* A "[name]" header: gives the trimmed name. */
static int is_section(const line_t *l, size_t *b, size_t *e)
{
    size_t i = 0, n = l->n;
    trim(l->s, &i, &n);
    if (i >= n || l->s[i] != '[') return 0;
    size_t j = i + 1;
    while (j < n && l->s[j] != ']') j++;
    *b = i + 1; *e = j;
    trim(l->s, b, e);
    return 1;
}

/* A key line (not blank, no header, no ';' comment): gives the trimmed key and value. */
static int is_key(const line_t *l, size_t *kb, size_t *ke, size_t *vb, size_t *ve)
{
    size_t i = 0, n = l->n;
    trim(l->s, &i, &n);
    if (i >= n || l->s[i] == ';' || l->s[i] == '[') return 0;
    size_t eq = i;
    while (eq < n && l->s[eq] != '=') eq++;
    *kb = i; *ke = eq;
    trim(l->s, kb, ke);
    *vb = eq < n ? eq + 1 : n; *ve = n;
    trim(l->s, vb, ve);
    return 1;
}

static long find_section(ini_t *ini, const WCHAR *name, size_t *end)
{
    size_t b, e, nn = wlen(name);
    for (size_t i = 0; i < ini->count; i++)
        if (is_section(&ini->v[i], &b, &e) && wieq(ini->v[i].s + b, e - b, name, nn)) {
            size_t j = i + 1;
            while (j < ini->count && !is_section(&ini->v[j], &b, &e)) j++;
            *end = j;
            return (long)i;
        }
    return -1;
}

static long find_key(ini_t *ini, size_t from, size_t to, const WCHAR *key)
{
    size_t kb, ke, vb, ve, kn = wlen(key);
    for (size_t i = from; i < to; i++)
        if (is_key(&ini->v[i], &kb, &ke, &vb, &ve) && wieq(ini->v[i].s + kb, ke - kb, key, kn))
            return (long)i;
    return -1;
}

/* ---- reading ---- */

/* The whole answer of GetPrivateProfileString: one value, or a list of names each ending in 0. */
static void profile_get(const WCHAR *app, const WCHAR *key, const WCHAR *def, const WCHAR *file,
                        wbuf_t *out, int *list, int *found)
{
    ini_t ini;
    int fd = ini_open(file, 0, &ini);
    size_t b, e, vb, ve, end;
    *list = !app || !key;
    *found = 0;
    if (!app) {
        for (size_t i = 0; i < ini.count; i++)
            if (is_section(&ini.v[i], &b, &e)) { wb_add(out, ini.v[i].s + b, e - b); wb_addc(out, 0); }
    } else {
        long s = find_section(&ini, app, &end);
        if (s >= 0 && !key) {
            for (size_t i = s + 1; i < end; i++)
                if (is_key(&ini.v[i], &b, &e, &vb, &ve)) { wb_add(out, ini.v[i].s + b, e - b); wb_addc(out, 0); }
        } else if (s >= 0) {
            long k = find_key(&ini, s + 1, end, key);
            if (k >= 0) {
                is_key(&ini.v[k], &b, &e, &vb, &ve);
                const WCHAR *v = ini.v[k].s;
                if (ve - vb >= 2 && (v[vb] == '"' || v[vb] == '\'') && v[ve - 1] == v[vb]) { vb++; ve--; }
                wb_add(out, v + vb, ve - vb);
                *found = 1;
            }
        }
        if (key && !*found) {
            size_t dn = wlen(def);
            while (dn && def[dn - 1] == ' ') dn--;
            wb_add(out, def, dn);
        }
    }
    ini_close(&ini, fd);
}

/* Copies a value (cut to size - 1) or a list (cut to size - 2, ending in two zeros). */
static DWORD copy_w(WCHAR *buf, DWORD size, const WCHAR *s, size_t n, int list)
{
    if (!buf || !size) return 0;
    if (list && size < 2) { buf[0] = 0; return 0; }
    size_t k = n;
    if (list && n + 1 > size) k = size - 2;
    else if (!list && n > size - 1) k = size - 1;
    if (k) memcpy(buf, s, k * sizeof(WCHAR));
    buf[k] = 0;
    if (list && k + 1 < size) buf[k + 1] = 0;
    return (DWORD)k;
}

DWORD GetPrivateProfileStringW(const WCHAR *app, const WCHAR *key, const WCHAR *def,
                               WCHAR *ret, DWORD size, const WCHAR *file)
{
    wbuf_t out = { 0 };
    int list, found;
    profile_get(app, key, def, file, &out, &list, &found);
    DWORD n = copy_w(ret, size, out.p, out.n, list);
    free(out.p);
    return n;
}

DWORD GetPrivateProfileStringA(const char *app, const char *key, const char *def,
                               char *ret, DWORD size, const char *file)
{
    WCHAR *wa = a_to_w(app), *wk = a_to_w(key), *wd = a_to_w(def), *wf = a_to_w(file);
    wbuf_t out = { 0 };
    int list, found;
    profile_get(wa, wk, wd, wf, &out, &list, &found);
    char *u;
    size_t n = w_to_utf8(out.p, out.n, &u), k = n;
    DWORD r = 0;
    if (ret && size && !(list && size < 2)) {
        if (list && n + 1 > size) k = size - 2;
        else if (!list && n > size - 1) k = size - 1;
        while (k < n && k > 0 && ((unsigned char)u[k] & 0xC0) == 0x80) k--;
        memcpy(ret, u, k);
        ret[k] = 0;
        if (list && k + 1 < size) ret[k + 1] = 0;
        r = (DWORD)k;
    } else if (ret && size) {
        ret[0] = 0;
    }
    free(u); free(out.p); free(wa); free(wk); free(wd); free(wf);
    return r;
}

uint32_t GetPrivateProfileIntW(const WCHAR *app, const WCHAR *key, int def, const WCHAR *file)
{
    wbuf_t out = { 0 };
    int list, found;
    profile_get(app, key, NULL, file, &out, &list, &found);
    long long v = def;
    if (found && out.n) {
        size_t i = 0;
        int neg = 0, base = 10;
        while (i < out.n && wspace(out.p[i])) i++;
        if (i < out.n && (out.p[i] == '-' || out.p[i] == '+')) neg = out.p[i++] == '-';
        if (i + 1 < out.n && out.p[i] == '0' && (out.p[i + 1] == 'x' || out.p[i + 1] == 'X')) { base = 16; i += 2; }
        v = 0;
        for (; i < out.n; i++) {
            WCHAR c = out.p[i];
            int d = c >= '0' && c <= '9' ? c - '0' : base == 16 && c < 128 && isxdigit(c) ? tolower(c) - 'a' + 10 : -1;
            if (d < 0) break;
            v = v * base + d;
        }
        if (neg) v = -v;
    }
    free(out.p);
    return (uint32_t)v;
}

DWORD GetPrivateProfileSectionW(const WCHAR *app, WCHAR *ret, DWORD size, const WCHAR *file)
{
    ini_t ini;
    int fd = ini_open(file, 0, &ini);
    wbuf_t out = { 0 };
    size_t b, e, vb, ve, end;
    long s = app ? find_section(&ini, app, &end) : -1;
    for (size_t i = s + 1; s >= 0 && i < end; i++)
        if (is_key(&ini.v[i], &b, &e, &vb, &ve)) {
            size_t eq = e;
            while (eq < ini.v[i].n && ini.v[i].s[eq] != '=') eq++;
            wb_add(&out, ini.v[i].s + b, e - b);
            if (eq < ini.v[i].n) { wb_addc(&out, '='); wb_add(&out, ini.v[i].s + vb, ve - vb); }
            wb_addc(&out, 0);
        }
    ini_close(&ini, fd);
    DWORD n = copy_w(ret, size, out.p, out.n, 1);
    free(out.p);
    return n;
}

DWORD GetPrivateProfileSectionNamesW(WCHAR *ret, DWORD size, const WCHAR *file)
{
    wbuf_t out = { 0 };
    int list, found;
    profile_get(NULL, NULL, NULL, file, &out, &list, &found);
    DWORD n = copy_w(ret, size, out.p, out.n, 1);
    free(out.p);
    return n;
}

/* ---- writing ---- */

static void add_key_line(ini_t *ini, size_t at, const WCHAR *key, const WCHAR *val)
{
    wbuf_t l = { 0 };
    wb_add(&l, key, wlen(key));
    wb_addc(&l, '=');
    wb_add(&l, val, wlen(val));
    ini_insert(ini, at, l.p, l.n);
    free(l.p);
}

/* Adds "[app]" at the end of the file, after a blank line; gives where its lines go. */
static size_t add_section(ini_t *ini, const WCHAR *app)
{
    if (ini->count && ini->v[ini->count - 1].n) ini_insert(ini, ini->count, NULL, 0);
    wbuf_t l = { 0 };
    wb_addc(&l, '[');
    wb_add(&l, app, wlen(app));
    wb_addc(&l, ']');
    ini_insert(ini, ini->count, l.p, l.n);
    free(l.p);
    return ini->count;
}

/* Where new lines of the section go: after its last line that is not blank. */
static size_t section_tail(ini_t *ini, long s, size_t end)
{
    size_t at = end;
    while (at > (size_t)s + 1) {
        size_t i = 0, n = ini->v[at - 1].n;
        trim(ini->v[at - 1].s, &i, &n);
        if (i < n) break;
        at--;
    }
    return at;
}

int WritePrivateProfileStringW(const WCHAR *app, const WCHAR *key, const WCHAR *val, const WCHAR *file)
{
    if (!app) return 0;
    ini_t ini;
    int fd = ini_open(file, 1, &ini);
    if (fd < 0) { ini_free(&ini); return 0; }
    size_t end;
    long s = find_section(&ini, app, &end);
    if (!key) {
        if (s >= 0) ini_delete(&ini, s, end);
    } else if (!val) {
        long k = s >= 0 ? find_key(&ini, s + 1, end, key) : -1;
        if (k >= 0) ini_delete(&ini, k, k + 1);
    } else if (s < 0) {
        add_key_line(&ini, add_section(&ini, app), key, val);
    } else {
        long k = find_key(&ini, s + 1, end, key);
        if (k >= 0) {
            ini_delete(&ini, k, k + 1);
            add_key_line(&ini, k, key, val);
        } else {
            add_key_line(&ini, section_tail(&ini, s, end), key, val);
        }
    }
    int ok = ini_save(&ini, fd);
    ini_close(&ini, fd);
    return ok;
}

/* Replaces the lines of a section by "key=value\0...\0\0"; a NULL list deletes the section. */
int WritePrivateProfileSectionW(const WCHAR *app, const WCHAR *str, const WCHAR *file)
{
    if (!app) return 0;
    ini_t ini;
    int fd = ini_open(file, 1, &ini);
    if (fd < 0) { ini_free(&ini); return 0; }
    size_t end;
    long s = find_section(&ini, app, &end);
    if (!str) {
        if (s >= 0) ini_delete(&ini, s, end);
    } else {
        size_t at;
        if (s < 0) at = add_section(&ini, app);
        else { at = s + 1; ini_delete(&ini, at, section_tail(&ini, s, end)); }
        for (const WCHAR *p = str; *p; p += wlen(p) + 1) ini_insert(&ini, at++, p, wlen(p));
    }
    int ok = ini_save(&ini, fd);
    ini_close(&ini, fd);
    return ok;
}

void OutputDebugStringW(const WCHAR *s)
{
    char *u;
    w_to_utf8(s, wlen(s), &u);
    syslog(LOG_USER | LOG_DEBUG, "%s", u);
    free(u);
}

DWORD GetCurrentThreadId(void)
{
    return (DWORD)syscall(SYS_gettid);
}

/*
 * GetModuleFileNameW of the process (hModule NULL): under Mono the process is mono itself, so the
 * program is the first .exe on its command line (made absolute), else /proc/self/exe. Other
 * modules are not known (0). Truncates to nSize - 1 characters and returns nSize, as Windows does.
 */
DWORD GetModuleFileNameW(void *hModule, WCHAR *lpFilename, DWORD nSize)
{
    char buf[4096], path[4096], *found = NULL;
    if (hModule || !lpFilename || !nSize) return 0;
    int fd = open("/proc/self/cmdline", O_RDONLY);
    ssize_t n = fd < 0 ? -1 : read(fd, buf, sizeof buf - 1);
    if (fd >= 0) close(fd);
    for (ssize_t i = 0; n > 0 && i < n; i += strlen(buf + i) + 1) {
        buf[n] = 0;
        size_t l = strlen(buf + i);
        if (l > 4 && !strcasecmp(buf + i + l - 4, ".exe")) { found = realpath(buf + i, path); break; }
    }
    if (!found) {
        ssize_t k = readlink("/proc/self/exe", path, sizeof path - 1);
        if (k < 0) return 0;
        path[k] = 0;
    }
    WCHAR *w = a_to_w(path);
    DWORD len = (DWORD)wlen(w), r = len < nSize ? len : nSize;
    memcpy(lpFilename, w, (r < nSize ? r : nSize - 1) * sizeof(WCHAR));
    lpFilename[r < nSize ? r : nSize - 1] = 0;
    free(w);
    return r;
}

/*
 * The DLL search path and LoadLibrary, as 077 uses them before it calls the web-menu wrapper: Mono finds a
 * DllImport's library by its own rules (ZalviRo.dll.config), so the search path is kept and not used, and
 * LoadLibrary answers a handle (dlopen) for a library Mono can open.
 */
static char dll_directory[4096];

int GetDllDirectory(DWORD nBufferLength, char *lpBuffer)
{
    size_t n = strlen(dll_directory);
    if (lpBuffer && nBufferLength > n) { memcpy(lpBuffer, dll_directory, n + 1); return (int)n; }
    return (int)n + 1;
}

int SetDllDirectory(const char *lpPathName)
{
    snprintf(dll_directory, sizeof dll_directory, "%s", lpPathName ? lpPathName : "");
    return 1;
}

void *LoadLibrary(const WCHAR *lpLibFileName)
{
    char *name = NULL;
    size_t n = w_to_utf8(lpLibFileName, wlen(lpLibFileName), &name), l = strlen(name);
    char so[4200];
    if (l > 4 && !strcasecmp(name + l - 4, ".dll")) name[l - 4] = 0;
    snprintf(so, sizeof so, "lib%s.so", name);
    void *h = dlopen(so, RTLD_LAZY);
    free(name);
    (void)n;
    return h ? h : (void *)1;
}
