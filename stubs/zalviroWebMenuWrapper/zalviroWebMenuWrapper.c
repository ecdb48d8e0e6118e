/* Stands in for the engine's web-menu wrapper (zalviroWebMenuWrapper.dll, Windows only) that the Driver service (077)
 * calls to load and save the menu builder's menus: the menu files are the plain .wmu text of stubs/D7WMUX1Lib (the
 * format the portal's menu tree reads; folders and query items), turned into the builder's menu XML and back.
 * Strings come from Mono as UTF-16; an error comes back as a BSTR message, success as null. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdint.h>

static char *utf8(const uint16_t *s)
{
    size_t n = 0, i = 0;
    while (s && s[n]) n++;
    char *out = malloc(n * 3 + 1), *p = out;
    for (; i < n; i++) {
        unsigned c = s[i];
        if (c < 0x80) *p++ = (char)c;
        else if (c < 0x800) { *p++ = 0xC0 | (c >> 6); *p++ = 0x80 | (c & 0x3F); }
        else { *p++ = 0xE0 | (c >> 12); *p++ = 0x80 | ((c >> 6) & 0x3F); *p++ = 0x80 | (c & 0x3F); }
    }
    *p = 0;
    return out;
}

/* a BSTR as Mono frees it off Windows: byte length, then the UTF-16 characters (ASCII messages) */
static uint16_t *bstr(const char *msg, const char *path)
{
    char text[1024];
    snprintf(text, sizeof text, "%s: %s", msg, path);
    size_t n = strlen(text), i;
    uint32_t *mem = malloc(4 + (n + 1) * 2);
    uint16_t *s = (uint16_t *)(mem + 1);
    mem[0] = (uint32_t)(n * 2);
    for (i = 0; i <= n; i++) s[i] = (unsigned char)text[i];
    return s;
}

static char *read_all(const char *path, long *size)
{
    FILE *f = fopen(path, "rb");
    if (!f) return NULL;
    fseek(f, 0, SEEK_END); *size = ftell(f); fseek(f, 0, SEEK_SET);
    char *buf = malloc(*size + 2);
    *size = (long)fread(buf, 1, *size, f);
    buf[*size] = buf[*size + 1] = 0;
    fclose(f);
    return buf;
}

static void put_escaped(FILE *f, const char *s, size_t n)
{
    for (size_t i = 0; i < n; i++) {
        if (s[i] == '&') fputs("&amp;", f); else if (s[i] == '<') fputs("&lt;", f); else if (s[i] == '>') fputs("&gt;", f); else fputc(s[i], f);
    }
}

static void trim(const char **b, const char **e)
{
    while (*b < *e && (**b == ' ' || **b == '\t')) (*b)++;
    while (*e > *b && ((*e)[-1] == ' ' || (*e)[-1] == '\t' || (*e)[-1] == '\r')) (*e)--;
}

static void item_start(FILE *f, const char *cls, int id, const char *t, const char *te)
{
    fprintf(f, "<item classname=\"%s\"><id>%d</id><text>", cls, id);
    put_escaped(f, t, te - t);
    fputs("</text><bvisible>1</bvisible><customico></customico>", f);
}

int64_t InitD7WMU32(void) { return 0; }

uint16_t *GetAvailableOutputs(void) { return NULL; }

/* .wmu text -> menu XML (document/nextid, root and its items) */
uint16_t *ExportMenuToXMLFile(const uint16_t *wmuFilePath, const uint16_t *xmlFilePath)
{
    char *wmu = utf8(wmuFilePath), *xml = utf8(xmlFilePath);
    long size;
    char *text = read_all(wmu, &size);
    uint16_t *ret = NULL;
    if (!text) { ret = bstr("The menu file can't be read", wmu); goto done; }
    FILE *f = fopen(xml, "w");
    if (!f) { ret = bstr("The XML file can't be written", xml); free(text); goto done; }
    int indents[256], depth = 0, id = 0;
    fputs("<document><root classname=\"xmlCOneMenuFolderItemData\"><id>0</id><text></text><bvisible>1</bvisible><customico></customico>"
          "<right classname=\"xmlArrayOfCOneMenuItemData\"><data>", f);
    for (char *line = text; line && *line; ) {
        char *end = strchr(line, '\n'), *next = end ? end + 1 : NULL;
        if (!end) end = line + strlen(line);
        const char *b = line, *e = end;
        int indent = 0;
        while (b < e && (*b == ' ' || *b == '\t')) { b++; indent++; }
        trim(&b, &e);
        if (b < e && *b != '#') {
            while (depth > 0 && indents[depth - 1] >= indent) { fputs("</data></right></item>", f); depth--; }
            const char *sp = b;
            while (sp < e && *sp != ' ' && *sp != '\t') sp++;
            const char *rest = sp, *re = e;
            trim(&rest, &re);
            id++;
            if (sp - b == 6 && !strncmp(b, "folder", 6) && depth < 256) {
                item_start(f, "xmlCOneMenuFolderItemData", id, rest, re);
                fputs("<right classname=\"xmlArrayOfCOneMenuItemData\"><data>", f);
                indents[depth++] = indent;
            } else if (sp - b == 5 && !strncmp(b, "query", 5)) {
                const char *eq = memchr(rest, '=', re - rest), *bar = NULL;
                for (const char *c = re; c > rest; c--) if (c[-1] == '|') { bar = c - 1; break; }
                if (!eq || !bar || bar < eq) { ret = bstr("Expected 'query <text> = <project file> | <query>' in", wmu); break; }
                const char *t = rest, *te = eq, *p = eq + 1, *pe = bar, *q = bar + 1, *qe = re;
                trim(&t, &te); trim(&p, &pe); trim(&q, &qe);
                item_start(f, "xmlCOneMenuQueryItemData", id, t, te);
                fputs("<filename>", f); put_escaped(f, p, pe - p);
                fputs("</filename><queryorreportname>", f); put_escaped(f, q, qe - q);
                fputs("</queryorreportname><bhtml>1</bhtml><bpdf>0</bpdf></item>", f);
            } else { ret = bstr("Unknown menu item in", wmu); break; }
        }
        line = next;
    }
    while (depth-- > 0) fputs("</data></right></item>", f);
    fprintf(f, "</data></right></root><nextid>%d</nextid></document>", id + 1);
    fclose(f);
    free(text);
done:
    free(wmu); free(xml);
    return ret;
}

/* the XML's text as UTF-8 (XmlDocument writes the builder's menus in UTF-16) */
static char *xml_text(char *buf, long size)
{
    if (size >= 2 && (unsigned char)buf[0] == 0xFF && (unsigned char)buf[1] == 0xFE) {
        uint16_t *w = calloc(size / 2 + 1, 2);
        memcpy(w, buf + 2, size - 2);
        char *s = utf8(w);
        free(w); free(buf);
        return s;
    }
    return buf;
}

static void put_unescaped(FILE *f, const char *s, const char *e)
{
    while (s < e) {
        if (!strncmp(s, "&amp;", 5)) { fputc('&', f); s += 5; }
        else if (!strncmp(s, "&lt;", 4)) { fputc('<', f); s += 4; }
        else if (!strncmp(s, "&gt;", 4)) { fputc('>', f); s += 4; }
        else if (!strncmp(s, "&quot;", 6)) { fputc('"', f); s += 6; }
        else if (!strncmp(s, "&apos;", 6)) { fputc('\'', f); s += 6; }
        else fputc(*s++, f);
    }
}

struct item { int folder, written; const char *t, *te, *p, *pe, *q, *qe; };

/* menu XML -> .wmu text: the root's items, folders indented by two spaces a level */
uint16_t *MenuXMLToWMUFile(const uint16_t *xmlFilePath, const uint16_t *wmuFilePath)
{
    char *xml = utf8(xmlFilePath), *wmu = utf8(wmuFilePath);
    long size;
    char *buf = read_all(xml, &size);
    uint16_t *ret = NULL;
    if (!buf) { ret = bstr("The XML file can't be read", xml); goto done; }
    char *s = xml_text(buf, size);
    FILE *f = fopen(wmu, "w");
    if (!f) { ret = bstr("The menu file can't be written", wmu); free(s); goto done; }
    /* open elements: whether each is a menu item, where its content starts, its name */
    struct { int item; const char *content; char name[64]; } open[512];
    struct item items[256];
    int depth = 0, level = 0;
    for (const char *c = s; (c = strchr(c, '<')) != NULL; ) {
        if (c[1] == '?' || c[1] == '!') { c++; continue; }
        const char *gt = strchr(c, '>');
        if (!gt) break;
        if (c[1] == '/') {
            if (depth > 0) {
                depth--;
                const char *b = open[depth].content, *e = c;
                if (open[depth].item) {
                    struct item *it = &items[--level];
                    if (!it->written && level > 0) {   /* the root (level 0) is not written */
                        fprintf(f, "%*s", 2 * (level - 1), "");
                        if (it->folder) { fputs("folder ", f); put_unescaped(f, it->t, it->te); }
                        else {
                            fputs("query ", f); put_unescaped(f, it->t, it->te); fputs(" = ", f);
                            put_unescaped(f, it->p, it->pe); fputs(" | ", f); put_unescaped(f, it->q, it->qe);
                        }
                        fputc('\n', f);
                    }
                } else if (level > 0 && depth > 0 && open[depth - 1].item) {
                    struct item *it = &items[level - 1];
                    if (!strcmp(open[depth].name, "text")) { it->t = b; it->te = e; }
                    else if (!strcmp(open[depth].name, "filename")) { it->p = b; it->pe = e; }
                    else if (!strcmp(open[depth].name, "queryorreportname")) { it->q = b; it->qe = e; }
                }
            }
            c = gt + 1;
            continue;
        }
        int selfclosing = gt[-1] == '/';
        const char *n = c + 1, *ne = n;
        while (ne < gt && *ne != ' ' && *ne != '/' && *ne != '>') ne++;
        const char *cls = strstr(c, "classname=\"");
        int is_item = 0, folder = 0;
        if (cls && cls < gt) {
            cls += 11;
            is_item = !strncmp(cls, "xmlCOneMenu", 11);
            folder = !strncmp(cls, "xmlCOneMenuFolderItemData", 25);
            if (is_item && !folder && strncmp(cls, "xmlCOneMenuQueryItemData", 24)) {
                ret = bstr("Only folders and query items can be kept in", wmu);
                break;
            }
        }
        if (!strncmp(n, "right", 5) && ne - n == 5 && level > 1 && open[depth - 1].item) {
            struct item *it = &items[level - 1];   /* a folder is written before its items */
            fprintf(f, "%*sfolder ", 2 * (level - 2), "");
            put_unescaped(f, it->t, it->te);
            fputc('\n', f);
            it->written = 1;
        }
        if (is_item) {
            if (level >= 256) { ret = bstr("The menu is too deep", wmu); break; }
            memset(&items[level], 0, sizeof items[level]);
            items[level].folder = folder;
            items[level].t = items[level].te = items[level].p = items[level].pe = items[level].q = items[level].qe = gt;
            level++;
        }
        if (!selfclosing && depth < 512) {
            open[depth].item = is_item;
            open[depth].content = gt + 1;
            snprintf(open[depth].name, sizeof open[depth].name, "%.*s", (int)(ne - n), n);
            depth++;
        } else if (selfclosing && is_item) {
            level--;
        }
        c = gt + 1;
    }
    fclose(f);
    free(s);
done:
    free(xml); free(wmu);
    return ret;
}
