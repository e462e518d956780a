/*
 * Stand-in for user32.dll on X11: the few functions BizRunner and SysaZo declare, doing their
 * work on the X display. A window handle is the X id of a Windows Forms control's window (Mono's
 * Control.Handle); its top-level window is the child of the root above it. No window manager runs
 * under Xvfb, so this does what one would, in a way the form can see (_NET_WM_STATE, WM_STATE).
 * Built with gcc into libuser32.so, linked with libX11 and libXtst.
 */
#include <stdint.h>
#include <string.h>
#include <stdlib.h>
#include <X11/Xlib.h>
#include <X11/Xatom.h>
#include <X11/Xutil.h>
#include <X11/extensions/XTest.h>

#define WM_CLOSE 0x0010
#define WM_SYSCOMMAND 0x0112
#define SC_MINIMIZE 0xF020
#define SC_MAXIMIZE 0xF030
#define SWP_NOSIZE 0x0001
#define SWP_NOMOVE 0x0002
#define HWND_TOPMOST (-1)

#define MOUSEEVENTF_MOVE 0x0001
#define MOUSEEVENTF_LEFTDOWN 0x0002
#define MOUSEEVENTF_LEFTUP 0x0004
#define MOUSEEVENTF_RIGHTDOWN 0x0008
#define MOUSEEVENTF_RIGHTUP 0x0010
#define MOUSEEVENTF_ABSOLUTE 0x8000

typedef struct { int32_t dx, dy; uint32_t mouseData, dwFlags, time; uintptr_t extraInfo; } MOUSEINPUT;
typedef struct { uint16_t wVk, wScan; uint32_t dwFlags, time; uintptr_t extraInfo; } KEYBDINPUT;
typedef struct { uint32_t uMsg; uint16_t wParamL, wParamH; } HARDWAREINPUT;
typedef struct { uint32_t type; union { MOUSEINPUT mi; KEYBDINPUT ki; HARDWAREINPUT hi; } u; } INPUT;

/* A window that is gone gives an X error: the call then does nothing, as user32 does for a bad handle. */
static int ignore_error(Display *dpy, XErrorEvent *error)
{
    (void)dpy; (void)error;
    return 0;
}

static Display *open_display(void)
{
    XSetErrorHandler(ignore_error);
    return XOpenDisplay(NULL);
}

static void close_display(Display *dpy)
{
    XSync(dpy, False);
    XCloseDisplay(dpy);
}

/* The top-level window of the handle: the child of the root above it. */
static Window top_level(Display *dpy, Window w)
{
    Window root, parent, *children;
    unsigned int count;
    while (XQueryTree(dpy, w, &root, &parent, &children, &count)) {
        if (children) XFree(children);
        if (parent == root || parent == 0) break;
        w = parent;
    }
    return w;
}

static void set_atoms(Display *dpy, Window w, const char *property, const char **names, int count)
{
    Atom atoms[2];
    for (int i = 0; i < count; i++) atoms[i] = XInternAtom(dpy, names[i], False);
    XChangeProperty(dpy, w, XInternAtom(dpy, property, False), XA_ATOM, 32, PropModeReplace,
                    (unsigned char *)atoms, count);
}

static int send_message(uintptr_t hwnd, int msg, int wparam)
{
    Display *dpy = open_display();
    if (!dpy) return 0;
    Window top = top_level(dpy, (Window)hwnd);
    if (msg == WM_CLOSE) {
        XEvent ev;
        memset(&ev, 0, sizeof ev);
        ev.xclient.type = ClientMessage;
        ev.xclient.window = top;
        ev.xclient.message_type = XInternAtom(dpy, "WM_PROTOCOLS", False);
        ev.xclient.format = 32;
        ev.xclient.data.l[0] = XInternAtom(dpy, "WM_DELETE_WINDOW", False);
        ev.xclient.data.l[1] = CurrentTime;
        XSendEvent(dpy, top, False, NoEventMask, &ev);
    } else if (msg == WM_SYSCOMMAND && wparam == SC_MAXIMIZE) {
        const char *maximized[] = { "_NET_WM_STATE_MAXIMIZED_VERT", "_NET_WM_STATE_MAXIMIZED_HORZ" };
        set_atoms(dpy, top, "_NET_WM_STATE", maximized, 2);
        XMoveResizeWindow(dpy, top, 0, 0, DisplayWidth(dpy, DefaultScreen(dpy)), DisplayHeight(dpy, DefaultScreen(dpy)));
    } else if (msg == WM_SYSCOMMAND && wparam == SC_MINIMIZE) {
        const char *hidden[] = { "_NET_WM_STATE_HIDDEN" };
        long iconic[2] = { IconicState, None };
        Atom wm_state = XInternAtom(dpy, "WM_STATE", False);
        set_atoms(dpy, top, "_NET_WM_STATE", hidden, 1);
        XChangeProperty(dpy, top, wm_state, wm_state, 32, PropModeReplace, (unsigned char *)iconic, 2);
        XUnmapWindow(dpy, top);
    }
    close_display(dpy);
    return 0;
}

int SendMessage(uintptr_t hwnd, int msg, int wparam, int lparam)
{
    (void)lparam;
    return send_message(hwnd, msg, wparam);
}

int PostMessage(uintptr_t hwnd, int msg, int wparam, int lparam)
{
    (void)lparam;
    send_message(hwnd, msg, wparam);
    return 1;
}

void *SetWindowPos(uintptr_t hwnd, int after, int x, int y, int cx, int cy, unsigned int flags)
{
    Display *dpy = open_display();
    if (!dpy) return NULL;
    Window top = top_level(dpy, (Window)hwnd);
    if (!(flags & SWP_NOMOVE)) XMoveWindow(dpy, top, x, y);
    if (!(flags & SWP_NOSIZE)) XResizeWindow(dpy, top, cx > 0 ? cx : 1, cy > 0 ? cy : 1);
    if (after == HWND_TOPMOST) XRaiseWindow(dpy, top);
    close_display(dpy);
    return (void *)1;
}

/* The top-level window with that WM_CLASS class and WM_NAME title (either may be NULL), else 0. */
uintptr_t FindWindow(const char *class_name, const char *title)
{
    Display *dpy = open_display();
    if (!dpy) return 0;
    Window root, parent, *children = NULL, found = 0;
    unsigned int count = 0;
    XQueryTree(dpy, DefaultRootWindow(dpy), &root, &parent, &children, &count);
    for (unsigned int i = 0; i < count && !found; i++) {
        char *name = NULL;
        XClassHint hint = { NULL, NULL };
        XFetchName(dpy, children[i], &name);
        XGetClassHint(dpy, children[i], &hint);
        if ((!title || (name && strcmp(name, title) == 0)) &&
            (!class_name || (hint.res_class && strcmp(hint.res_class, class_name) == 0)))
            found = children[i];
        if (name) XFree(name);
        if (hint.res_name) XFree(hint.res_name);
        if (hint.res_class) XFree(hint.res_class);
    }
    if (children) XFree(children);
    close_display(dpy);
    return found;
}

/* 0 hides the window, anything else shows it; returns whether it was shown before. */
int ShowWindow(uintptr_t hwnd, int cmd)
{
    Display *dpy = open_display();
    if (!dpy) return 0;
    XWindowAttributes attributes;
    int was_shown = XGetWindowAttributes(dpy, (Window)hwnd, &attributes) && attributes.map_state != IsUnmapped;
    if (cmd == 0) XUnmapWindow(dpy, (Window)hwnd);
    else XMapWindow(dpy, (Window)hwnd);
    close_display(dpy);
    return was_shown;
}

/* The mouse inputs, through XTest: moves (absolute, 0..65535 over the screen) and the left and
   right buttons. Returns how many inputs it did. */
unsigned int SendInput(unsigned int count, INPUT *inputs, int size)
{
    Display *dpy = open_display();
    if (!dpy) return 0;
    int width = DisplayWidth(dpy, DefaultScreen(dpy)), height = DisplayHeight(dpy, DefaultScreen(dpy));
    unsigned int done = 0;
    for (unsigned int i = 0; i < count; i++) {
        INPUT *input = (INPUT *)((char *)inputs + (size_t)i * size);
        if (input->type != 0) continue;
        MOUSEINPUT *mi = &input->u.mi;
        if ((mi->dwFlags & MOUSEEVENTF_MOVE) && (mi->dwFlags & MOUSEEVENTF_ABSOLUTE))
            XTestFakeMotionEvent(dpy, -1, (int)(((long)mi->dx * (width - 1) + 32767) / 65535),
                                 (int)(((long)mi->dy * (height - 1) + 32767) / 65535), CurrentTime);
        if (mi->dwFlags & MOUSEEVENTF_LEFTDOWN) XTestFakeButtonEvent(dpy, 1, True, CurrentTime);
        if (mi->dwFlags & MOUSEEVENTF_LEFTUP) XTestFakeButtonEvent(dpy, 1, False, CurrentTime);
        if (mi->dwFlags & MOUSEEVENTF_RIGHTDOWN) XTestFakeButtonEvent(dpy, 3, True, CurrentTime);
        if (mi->dwFlags & MOUSEEVENTF_RIGHTUP) XTestFakeButtonEvent(dpy, 3, False, CurrentTime);
        done++;
    }
    close_display(dpy);
    return done;
}
