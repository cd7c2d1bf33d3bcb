/* Stand-in for Windows' user32.dll on Linux/X11, not part of the Windows program.
 * It holds only the two calls that ForegroundTracker makes, so that Mono can record the focused
 * window under X: GetForegroundWindow = the window with the X input focus (0 for none or PointerRoot),
 * GetWindowThreadProcessId = the pid of the X client that owns that window (X-Resource extension).
 * Built as libuser32.so beside the exe by ScreenTimeMeterPC.csproj when not on Windows. */
#include <X11/Xlib.h>
#include <X11/extensions/XRes.h>
#include <stdint.h>

static Display *display;

static Display *open_display(void)
{
    if (display == NULL)
    {
        display = XOpenDisplay(NULL);
    }
    return display;
}

void *GetForegroundWindow(void)
{
    Display *dpy = open_display();
    Window focus = None;
    int revert;
    if (dpy == NULL)
    {
        return NULL;
    }
    XGetInputFocus(dpy, &focus, &revert);
    if (focus == None || focus == PointerRoot)
    {
        return NULL;
    }
    return (void *)(uintptr_t)focus;
}

uint32_t GetWindowThreadProcessId(void *window, uint32_t *processId)
{
    Display *dpy = open_display();
    XResClientIdSpec spec;
    XResClientIdValue *values = NULL;
    long count = 0;
    uint32_t pid = 0;
    if (dpy != NULL && window != NULL)
    {
        spec.client = (XID)(uintptr_t)window;
        spec.mask = XRES_CLIENT_ID_PID_MASK;
        if (XResQueryClientIds(dpy, 1, &spec, &count, &values) == Success)
        {
            for (long i = 0; i < count; i++)
            {
                pid_t value = XResGetClientPid(&values[i]);
                if (value > 0)
                {
                    pid = (uint32_t)value;
                }
            }
            XResClientIdsDestroy(count, values);
        }
    }
    if (processId != NULL)
    {
        *processId = pid;
    }
    return pid == 0 ? 0 : 1;
}
