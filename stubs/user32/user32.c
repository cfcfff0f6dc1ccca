/*
 * Stand-in for Windows' user32.dll under Mono on Linux, built as libuser32.so: just the entry
 * points that the screensaver's Win32API class declares. Mono's window handles are X11 window
 * ids, so questions about windows (does it exist, its top-level window, reparenting, the focused
 * window and the process that owns it) go to the X server; window longs and registered message
 * ids are kept in small tables here.
 */
#include <X11/Xlib.h>
#include <X11/Xatom.h>
#include <stdlib.h>
#include <string.h>

static Display *dpy;
static int failed;

static int on_error(Display *d, XErrorEvent *e)
{
    failed = 1;
    return 0;
}

/* Runs one X request on our own connection; X errors only mark it as failed. */
#define X_CALL(call) do { \
        XErrorHandler old; \
        if (!dpy) dpy = XOpenDisplay(NULL); \
        failed = !dpy; \
        if (dpy) { old = XSetErrorHandler(on_error); call; XSync(dpy, False); XSetErrorHandler(old); } \
    } while (0)

int RegisterWindowMessage(const char *name)
{
    static char *names[256];
    int i;
    for (i = 0; i < 256 && names[i]; i++)
        if (strcmp(names[i], name) == 0)
            return 0xC000 + i;
    if (i == 256)
        return 0;
    names[i] = strdup(name);
    return 0xC000 + i;
}

int IsWindow(Window w)
{
    XWindowAttributes wa;
    if (w == 0)
        return 0;
    X_CALL(XGetWindowAttributes(dpy, w, &wa));
    return !failed;
}

/* The parent of w, or 0; *root gets the screen's root window. */
static Window parent_of(Window w, Window *root)
{
    Window parent = 0, *children = NULL;
    unsigned int n;
    X_CALL(XQueryTree(dpy, w, root, &parent, &children, &n));
    if (children)
        XFree(children);
    return failed ? 0 : parent;
}

/* GA_ROOT: the top-level window that holds w (the child of the root window). */
Window GetAncestor(Window w, unsigned int flags)
{
    Window root = 0, parent;
    while ((parent = parent_of(w, &root)) != 0 && parent != root)
        w = parent;
    return parent ? w : 0;
}

static struct { Window w; int index; unsigned int value; } longs[256];

static int long_slot(Window w, int index)
{
    int i;
    for (i = 0; i < 256 && longs[i].w; i++)
        if (longs[i].w == w && longs[i].index == index)
            return i;
    if (i < 256) {
        longs[i].w = w;
        longs[i].index = index;
    }
    return i < 256 ? i : 255;
}

unsigned int GetWindowLongPtr(Window w, int index)
{
    return longs[long_slot(w, index)].value;
}

unsigned int SetWindowLongPtr(Window w, int index, unsigned int value)
{
    int i = long_slot(w, index);
    unsigned int old = longs[i].value;
    longs[i].value = value;
    return old;
}

/* Puts the top-level window that holds child inside parent; answers the old parent, or 0. */
Window SetParent(Window child, Window parent)
{
    Window root = 0, top = GetAncestor(child, 0), old;
    if (!top)
        return 0;
    old = parent_of(top, &root);
    X_CALL(XReparentWindow(dpy, top, parent, 0, 0));
    return failed ? 0 : old;
}

Window GetForegroundWindow(void)
{
    Window w = 0;
    int revert;
    X_CALL(XGetInputFocus(dpy, &w, &revert));
    return (failed || w == PointerRoot) ? 0 : w;
}

/* Mono runs a program's windows on one thread: the owning process (_NET_WM_PID) stands for it. */
int GetWindowThreadProcessId(Window w, int *process)
{
    Atom type;
    int format, pid = 0;
    unsigned long n, after;
    unsigned char *data = NULL;
    Window top = w ? GetAncestor(w, 0) : 0;
    if (top)
        X_CALL(XGetWindowProperty(dpy, top, XInternAtom(dpy, "_NET_WM_PID", False), 0, 1, False,
                                  XA_CARDINAL, &type, &format, &n, &after, &data));
    if (data) {
        if (!failed && n == 1)
            pid = (int)*(unsigned long *)data;
        XFree(data);
    }
    if (process)
        *process = pid;
    return pid;
}

int AttachThreadInput(int attach, int attach_to, int do_attach)
{
    return 1;
}
