/*
 * Stand-in for the Windows user32.dll function GetKeyState, which Back end calls by
 * DllImport("user32") (098's Kernel, 051's KeyStateInfo: is Ctrl held while a button is clicked,
 * 003) and which Mono on Linux lacks. ZalviRo/ZalviRo.csproj builds it with gcc into libuser32.so
 * beside each program, as it does kernel32.c.
 *
 * The state is read from the X server of $DISPLAY (libX11, opened with dlopen, so nothing more is
 * linked): the high bit (0x8000) is set while the key is down. Keys known here: Shift, Control and
 * Alt (either side, or the side named), letters and digits. Other keys, no X server, and the toggle
 * bit (Caps Lock state) read as 0, "up".
 */
#include <dlfcn.h>
#include <stddef.h>

typedef void *(*XOpenDisplay_t)(const char *);
typedef int (*XQueryKeymap_t)(void *, char[32]);
typedef unsigned char (*XKeysymToKeycode_t)(void *, unsigned long);

static void *display;
static XQueryKeymap_t query_keymap;
static XKeysymToKeycode_t keysym_to_keycode;

static int open_x(void)
{
    static int tried;
    if (!tried) {
        tried = 1;
        void *x11 = dlopen("libX11.so.6", RTLD_LAZY);
        if (x11) {
            XOpenDisplay_t open_display = (XOpenDisplay_t)dlsym(x11, "XOpenDisplay");
            query_keymap = (XQueryKeymap_t)dlsym(x11, "XQueryKeymap");
            keysym_to_keycode = (XKeysymToKeycode_t)dlsym(x11, "XKeysymToKeycode");
            if (open_display && query_keymap && keysym_to_keycode)
                display = open_display(NULL);
        }
    }
    return display != NULL;
}

/* The X keysyms of a Windows virtual key; returns how many (0 for a key not known here). */
static int keysyms(int vk, unsigned long syms[2])
{
    switch (vk) {
    case 0x10: syms[0] = 0xffe1; syms[1] = 0xffe2; return 2; /* VK_SHIFT: Shift_L, Shift_R */
    case 0x11: syms[0] = 0xffe3; syms[1] = 0xffe4; return 2; /* VK_CONTROL: Control_L, Control_R */
    case 0x12: syms[0] = 0xffe9; syms[1] = 0xffea; return 2; /* VK_MENU: Alt_L, Alt_R */
    case 0xa0: syms[0] = 0xffe1; return 1;
    case 0xa1: syms[0] = 0xffe2; return 1;
    case 0xa2: syms[0] = 0xffe3; return 1;
    case 0xa3: syms[0] = 0xffe4; return 1;
    case 0xa4: syms[0] = 0xffe9; return 1;
    case 0xa5: syms[0] = 0xffea; return 1;
    }
    if ((vk >= '0' && vk <= '9') || (vk >= 'A' && vk <= 'Z')) {
        syms[0] = (unsigned long)(vk >= 'A' ? vk - 'A' + 'a' : vk); /* keysyms of a-z, 0-9 are their ASCII codes */
        return 1;
    }
    return 0;
}

short GetKeyState(int nVirtKey)
{
    unsigned long syms[2];
    char keys[32];
    int n = keysyms(nVirtKey, syms);
    if (n == 0 || !open_x())
        return 0;
    query_keymap(display, keys);
    for (int i = 0; i < n; i++) {
        unsigned char code = keysym_to_keycode(display, syms[i]);
        if (code && (keys[code / 8] & (1 << (code % 8))))
            return (short)0x8000;
    }
    return 0;
}
