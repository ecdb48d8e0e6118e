/*
 * Stand-in for the ERP vendor's native MI socket library (MvxSock.dll / MvxSockx64.dll), which is a
 * Windows DLL and can't be had here. Built by gcc (ZalviRo.csproj) into libMvxSockx64.so beside
 * ZalviRo.dll, where Mono finds it for 120's DllImport("MvxSockx64.dll") (64-bit processes) unchanged.
 * It holds the entry points that
 * ZalviRo.M3.MI.Client.Connection calls and talks over TCP to the stand-in MI server
 * (stubs/M3MIServer), one line a request:
 *   CONNECT user pwd mi key | ACCESS trn name=value... | TRANS command | CLOSE
 * fields separated by tabs, with \\ \t \n \r escaped. Replies: "OK\t<n>" followed by n row lines
 * (name=value...), or "OK\t<text>" for TRANS, or "ERR\t<rc>\t<message id>\t<bad field>\t<text>".
 * The caller's SERVER_ID (1024 bytes) holds a marker, the session pointer and the last error, so
 * an error of a failed connect can still be read from it.
 */
#include <errno.h>
#include <netdb.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <sys/time.h>
#include <unistd.h>

#define MARK "MVXSTDIN"

typedef struct field { char *name; char *value; } field;

typedef struct session {
    int fd;
    char buf[4096]; size_t blen, bpos;   /* read buffer of the socket */
    field *set; int nset;                /* fields set for the next Access */
    field **rows; int *rowlen; int nrows, cur; /* rows of the last Access; cur is the current one */
    char *ret; uint16_t *retw;           /* last string handed out by GetField / GetFieldW */
} session;

typedef struct sid_t {
    char mark[8];
    session *s;
    char err[256];
    char msgid[16];
    char badfield[16];
} sid_t;

static void set_error(sid_t *sid, unsigned rc, const char *msgid, const char *bad, const char *text)
{
    (void)rc;
    snprintf(sid->err, sizeof sid->err, "%s", text ? text : "");
    snprintf(sid->msgid, sizeof sid->msgid, "%s", msgid ? msgid : "");
    snprintf(sid->badfield, sizeof sid->badfield, "%s", bad ? bad : "");
}

static session *get_session(sid_t *sid)
{
    if (memcmp(sid->mark, MARK, 8) != 0 || sid->s == NULL) {
        set_error(sid, 2, "", "", "No connection to server exists");
        return NULL;
    }
    return sid->s;
}

/* escapes tab, newline, carriage return and backslash onto out */
static void put_escaped(char **out, size_t *len, size_t *cap, const char *s)
{
    for (; s && *s; s++) {
        const char *e = NULL; char one[2] = { *s, 0 };
        switch (*s) {
        case '\\': e = "\\\\"; break;
        case '\t': e = "\\t"; break;
        case '\n': e = "\\n"; break;
        case '\r': e = "\\r"; break;
        default: e = one;
        }
        size_t n = strlen(e);
        if (*len + n + 2 > *cap) { *cap = (*cap + n) * 2 + 64; *out = realloc(*out, *cap); }
        memcpy(*out + *len, e, n); *len += n; (*out)[*len] = 0;
    }
}

static void unescape(char *s)
{
    char *d = s;
    for (; *s; s++) {
        if (*s == '\\' && s[1]) {
            s++;
            *d++ = *s == 't' ? '\t' : *s == 'n' ? '\n' : *s == 'r' ? '\r' : *s;
        } else *d++ = *s;
    }
    *d = 0;
}

static int send_all(session *s, const char *line, size_t len)
{
    while (len > 0) {
        ssize_t n = send(s->fd, line, len, MSG_NOSIGNAL);
        if (n <= 0) return -1;
        line += n; len -= (size_t)n;
    }
    return 0;
}

/* reads one line (without its newline); NULL when the socket closed or timed out */
static char *read_line(session *s)
{
    char *line = NULL; size_t len = 0;
    for (;;) {
        if (s->bpos == s->blen) {
            ssize_t n = recv(s->fd, s->buf, sizeof s->buf, 0);
            if (n <= 0) { free(line); return NULL; }
            s->blen = (size_t)n; s->bpos = 0;
        }
        char *nl = memchr(s->buf + s->bpos, '\n', s->blen - s->bpos);
        size_t take = nl ? (size_t)(nl - (s->buf + s->bpos)) : s->blen - s->bpos;
        line = realloc(line, len + take + 1);
        memcpy(line + len, s->buf + s->bpos, take); len += take; line[len] = 0;
        s->bpos += take;
        if (nl) { s->bpos++; if (len && line[len - 1] == '\r') line[len - 1] = 0; return line; }
    }
}

/* splits a line on tabs in place; returns the number of parts */
static int split(char *line, char ***parts)
{
    int n = 1;
    for (char *p = line; *p; p++) if (*p == '\t') n++;
    *parts = malloc(sizeof(char *) * n);
    int i = 0; (*parts)[i++] = line;
    for (char *p = line; *p; p++) if (*p == '\t') { *p = 0; (*parts)[i++] = p + 1; }
    for (i = 0; i < n; i++) unescape((*parts)[i]);
    return n;
}

static void free_rows(session *s)
{
    for (int r = 0; r < s->nrows; r++) {
        for (int i = 0; i < s->rowlen[r]; i++) { free(s->rows[r][i].name); free(s->rows[r][i].value); }
        free(s->rows[r]);
    }
    free(s->rows); free(s->rowlen);
    s->rows = NULL; s->rowlen = NULL; s->nrows = 0; s->cur = 0;
}

static void clear_set(session *s)
{
    for (int i = 0; i < s->nset; i++) { free(s->set[i].name); free(s->set[i].value); }
    free(s->set); s->set = NULL; s->nset = 0;
}

static void close_session(sid_t *sid)
{
    session *s = sid->s;
    if (!s) return;
    if (s->fd >= 0) close(s->fd);
    free_rows(s); clear_set(s); free(s->ret); free(s->retw); free(s);
    sid->s = NULL;
}

/* sends a request made of parts, reads the reply line; returns 0 and the reply parts after "OK",
   or the server's rc (or 7 for a lost connection) with the error kept in sid */
static unsigned request(sid_t *sid, session *s, const char **parts, int n, char **reply, char ***rparts, int *rn)
{
    char *out = calloc(1, 64); size_t len = 0, cap = 64;
    for (int i = 0; i < n; i++) {
        if (i) { if (len + 2 > cap) out = realloc(out, cap *= 2); out[len++] = '\t'; out[len] = 0; }
        put_escaped(&out, &len, &cap, parts[i]);
    }
    if (len + 2 > cap) out = realloc(out, len + 2);
    out[len++] = '\n';
    int sent = send_all(s, out, len);
    free(out);
    char *line = sent == 0 ? read_line(s) : NULL;
    if (!line) {
        set_error(sid, 7, "", "", errno == EAGAIN || errno == EWOULDBLOCK ? "Receive timed out" : "Connection to server lost");
        return 7;
    }
    char **p; int pn = split(line, &p);
    if (strcmp(p[0], "OK") == 0) { *reply = line; *rparts = p; *rn = pn; return 0; }
    unsigned rc = pn > 1 ? (unsigned)strtoul(p[1], NULL, 10) : 7;
    set_error(sid, rc, pn > 2 ? p[2] : "", pn > 3 ? p[3] : "", pn > 4 ? p[4] : "Server error");
    free(p); free(line);
    return rc ? rc : 7;
}

unsigned short MvxSockVersion(void)
{
    return 0x0100;
}

unsigned MvxSockConnect(sid_t *sid, const char *host, int port, const char *user, const char *pwd,
                        const char *mi, const char *key)
{
    memset(sid, 0, sizeof *sid);
    memcpy(sid->mark, MARK, 8);
    char portstr[16]; snprintf(portstr, sizeof portstr, "%d", port);
    struct addrinfo hints = { 0 }, *res = NULL, *a;
    hints.ai_family = AF_UNSPEC; hints.ai_socktype = SOCK_STREAM;
    int gai = getaddrinfo(host ? host : "", portstr, &hints, &res);
    if (gai != 0) {
        char msg[200]; snprintf(msg, sizeof msg, "Unknown host %s: %s", host ? host : "", gai_strerror(gai));
        set_error(sid, 2, "", "", msg);
        return 2;
    }
    int fd = -1, err = 0;
    for (a = res; a; a = a->ai_next) {
        fd = socket(a->ai_family, a->ai_socktype, a->ai_protocol);
        if (fd < 0) { err = errno; continue; }
        if (connect(fd, a->ai_addr, a->ai_addrlen) == 0) break;
        err = errno; close(fd); fd = -1;
    }
    freeaddrinfo(res);
    if (fd < 0) {
        char msg[200]; snprintf(msg, sizeof msg, "Can't connect to %s:%d: %s", host, port, strerror(err));
        set_error(sid, 2, "", "", msg);
        return 2;
    }
    session *s = calloc(1, sizeof *s);
    s->fd = fd;
    sid->s = s;
    const char *parts[] = { "CONNECT", user ? user : "", pwd ? pwd : "", mi ? mi : "", key ? key : "" };
    char *reply; char **rp; int rn;
    unsigned rc = request(sid, s, parts, 5, &reply, &rp, &rn);
    if (rc) { close_session(sid); return rc; }
    free(rp); free(reply);
    return 0;
}

unsigned MvxSockClose(sid_t *sid)
{
    session *s = get_session(sid);
    if (!s) return 2;
    const char *parts[] = { "CLOSE" };
    char *reply; char **rp; int rn;
    if (request(sid, s, parts, 1, &reply, &rp, &rn) == 0) { free(rp); free(reply); }
    close_session(sid);
    return 0;
}

unsigned MvxSockSetMaxWait(sid_t *sid, unsigned milli)
{
    session *s = get_session(sid);
    if (!s) return 2;
    struct timeval tv = { milli / 1000, (milli % 1000) * 1000 };
    if (setsockopt(s->fd, SOL_SOCKET, SO_RCVTIMEO, &tv, sizeof tv) != 0) {
        set_error(sid, 7, "", "", strerror(errno));
        return 7;
    }
    return 0;
}

/* copies text into the caller's buffer of *size characters and tells its length in *size */
static unsigned put_reply(sid_t *sid, const char *text, char *ret, unsigned *size)
{
    size_t len = strlen(text);
    if (*size == 0 || len >= *size) {
        set_error(sid, 3, "", "", "Receive buffer is too small");
        return 3;
    }
    memcpy(ret, text, len + 1);
    *size = (unsigned)len;
    return 0;
}

unsigned MvxSockTrans(sid_t *sid, const char *send, char *ret, unsigned *size)
{
    session *s = get_session(sid);
    if (!s) return 2;
    const char *parts[] = { "TRANS", send ? send : "" };
    char *reply; char **rp; int rn;
    unsigned rc = request(sid, s, parts, 2, &reply, &rp, &rn);
    if (rc) return rc;
    rc = put_reply(sid, rn > 1 ? rp[1] : "", ret, size);
    free(rp); free(reply);
    return rc;
}

void MvxSockClearFields(sid_t *sid)
{
    session *s = get_session(sid);
    if (s) clear_set(s);
}

void MvxSockSetField(sid_t *sid, const char *name, const char *value)
{
    session *s = get_session(sid);
    if (!s || !name) return;
    for (int i = 0; i < s->nset; i++)
        if (strcmp(s->set[i].name, name) == 0) { free(s->set[i].value); s->set[i].value = strdup(value ? value : ""); return; }
    s->set = realloc(s->set, sizeof(field) * (s->nset + 1));
    s->set[s->nset].name = strdup(name);
    s->set[s->nset].value = strdup(value ? value : "");
    s->nset++;
}

/* with a transaction name runs it on the server and makes its first row current; with NULL moves
   on to the next row */
unsigned MvxSockAccess(sid_t *sid, const char *trn)
{
    session *s = get_session(sid);
    if (!s) return 2;
    if (trn == NULL) {
        if (s->cur < s->nrows) s->cur++;
        return 0;
    }
    free_rows(s);
    int n = 2 + s->nset;
    const char **parts = malloc(sizeof(char *) * n);
    char **pairs = malloc(sizeof(char *) * (s->nset + 1));
    parts[0] = "ACCESS"; parts[1] = trn;
    for (int i = 0; i < s->nset; i++) {
        pairs[i] = malloc(strlen(s->set[i].name) + strlen(s->set[i].value) + 2);
        sprintf(pairs[i], "%s=%s", s->set[i].name, s->set[i].value);
        parts[2 + i] = pairs[i];
    }
    char *reply; char **rp; int rn;
    unsigned rc = request(sid, s, parts, n, &reply, &rp, &rn);
    for (int i = 0; i < s->nset; i++) free(pairs[i]);
    free(pairs); free(parts);
    if (rc) return rc;
    int count = rn > 1 ? atoi(rp[1]) : 0;
    free(rp); free(reply);
    s->rows = calloc(count + 1, sizeof(field *));
    s->rowlen = calloc(count + 1, sizeof(int));
    for (int r = 0; r < count; r++) {
        char *line = read_line(s);
        if (!line) { set_error(sid, 7, "", "", "Connection to server lost"); free_rows(s); return 7; }
        char **p; int pn = split(line, &p);
        s->rows[r] = calloc(pn, sizeof(field));
        for (int i = 0; i < pn; i++) {
            char *eq = strchr(p[i], '=');
            if (!eq) continue;
            *eq = 0;
            s->rows[r][s->rowlen[r]].name = strdup(p[i]);
            s->rows[r][s->rowlen[r]].value = strdup(eq + 1);
            s->rowlen[r]++;
        }
        s->nrows++;
        free(p); free(line);
    }
    s->cur = 0;
    return 0;
}

/* Windows BOOL: true while the current row is one of the last Access's rows */
int MvxSockMore(sid_t *sid)
{
    session *s = get_session(sid);
    return s && s->cur < s->nrows;
}

static const char *field_value(sid_t *sid, const char *name)
{
    session *s = get_session(sid);
    if (!s || !name || s->cur >= s->nrows) return NULL;
    for (int i = 0; i < s->rowlen[s->cur]; i++)
        if (strcmp(s->rows[s->cur][i].name, name) == 0) return s->rows[s->cur][i].value;
    return "";
}

char *MvxSockGetField(sid_t *sid, const char *name)
{
    const char *v = field_value(sid, name);
    if (!v) return NULL;
    session *s = sid->s;
    free(s->ret);
    s->ret = strdup(v);
    return s->ret;
}

/* UTF-16 copy of the field's UTF-8 value */
uint16_t *MvxSockGetFieldW(sid_t *sid, const char *name)
{
    const unsigned char *v = (const unsigned char *)field_value(sid, name);
    if (!v) return NULL;
    session *s = sid->s;
    free(s->retw);
    s->retw = malloc(sizeof(uint16_t) * (strlen((const char *)v) * 2 + 1));
    size_t n = 0;
    while (*v) {
        uint32_t c = *v++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (more) c &= 0x3F >> more;
        for (; more && (*v & 0xC0) == 0x80; more--) c = (c << 6) | (*v++ & 0x3F);
        if (c >= 0x10000) {
            c -= 0x10000;
            s->retw[n++] = (uint16_t)(0xD800 + (c >> 10));
            s->retw[n++] = (uint16_t)(0xDC00 + (c & 0x3FF));
        } else s->retw[n++] = (uint16_t)c;
    }
    s->retw[n] = 0;
    return s->retw;
}

static intptr_t copy_out(const char *text, char *msg, int size)
{
    if (size <= 0) return 0;
    snprintf(msg, (size_t)size, "%s", text);
    return (intptr_t)msg;
}

intptr_t MvxSockGetLastError(sid_t *sid, char *msg, int size)
{
    return copy_out(memcmp(sid->mark, MARK, 8) == 0 ? sid->err : "", msg, size);
}

intptr_t MvxSockGetLastMessageID(sid_t *sid, char *msg, int size)
{
    return copy_out(memcmp(sid->mark, MARK, 8) == 0 ? sid->msgid : "", msg, size);
}

intptr_t MvxSockGetLastBadField(sid_t *sid, char *msg, int size)
{
    return copy_out(memcmp(sid->mark, MARK, 8) == 0 ? sid->badfield : "", msg, size);
}
