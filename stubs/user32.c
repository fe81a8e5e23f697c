/*
 * Stand-in for the Windows User32.dll under Mono on Linux (X11): only the entry points
 * that the two programs call (001_part/src/main.cs, 002_Sudoku Program.cs, SettingsForm.cs, Game.cs).
 * Built as libUser32.so and libuser32.so beside each exe; windows are X11 windows,
 * which are also the handles of Mono's WinForms.
 */
#include <stdlib.h>
#include <string.h>
#include <X11/Xlib.h>
#include <X11/Xatom.h>
#include <X11/Xutil.h>

typedef struct { int x, y; } POINT;

static Display *display(void)
{
	static Display *dpy;
	if (!dpy)
		dpy = XOpenDisplay(NULL);
	return dpy;
}

static int has_caption(Display *dpy, Window w, const char *caption)
{
	Atom type, utf8 = XInternAtom(dpy, "UTF8_STRING", False);
	int format, same = 0;
	unsigned long count, after;
	unsigned char *text = NULL;
	char *name = NULL;

	if (XGetWindowProperty(dpy, w, XInternAtom(dpy, "_NET_WM_NAME", False), 0, 1024, False, utf8,
			&type, &format, &count, &after, &text) == Success && text)
	{
		same = strcmp((char *)text, caption) == 0;
		XFree(text);
	}
	if (!same && XFetchName(dpy, w, &name) && name)
	{
		same = strcmp(name, caption) == 0;
		XFree(name);
	}
	return same;
}

static Window find_window(Display *dpy, Window parent, const char *className, const char *caption)
{
	Window root, up, *children = NULL, found = 0;
	unsigned int count, i;
	XClassHint hint;

	if (caption && has_caption(dpy, parent, caption))
	{
		if (!className)
			return parent;
		if (XGetClassHint(dpy, parent, &hint))
		{
			if (hint.res_class && strcmp(hint.res_class, className) == 0)
				found = parent;
			XFree(hint.res_name);
			XFree(hint.res_class);
			if (found)
				return found;
		}
	}
	if (!XQueryTree(dpy, parent, &root, &up, &children, &count))
		return 0;
	for (i = 0; i < count && !found; i++)
		found = find_window(dpy, children[i], className, caption);
	if (children)
		XFree(children);
	return found;
}

void *FindWindow(const char *className, const char *caption)
{
	Display *dpy = display();
	if (!dpy)
		return NULL;
	return (void *)find_window(dpy, DefaultRootWindow(dpy), className, caption);
}

int SetForegroundWindow(void *hWnd)
{
	Display *dpy = display();
	if (!dpy || !hWnd)
		return 0;
	XRaiseWindow(dpy, (Window)hWnd);
	XSetInputFocus(dpy, (Window)hWnd, RevertToParent, CurrentTime);
	XFlush(dpy);
	return 1;
}

int IsIconic(void *hWnd)
{
	Display *dpy = display();
	Atom type, state;
	int format, iconic = 0;
	unsigned long count, after;
	unsigned char *data = NULL;

	if (!dpy || !hWnd)
		return 0;
	state = XInternAtom(dpy, "WM_STATE", False);
	if (XGetWindowProperty(dpy, (Window)hWnd, state, 0, 2, False, state,
			&type, &format, &count, &after, &data) == Success && data)
	{
		iconic = count > 0 && ((long *)data)[0] == IconicState;
		XFree(data);
	}
	return iconic;
}

int ShowWindow(void *hWnd, int cmdShow)
{
	Display *dpy = display();
	if (!dpy || !hWnd)
		return 0;
	if (cmdShow == 0)	/* SW_HIDE */
		XUnmapWindow(dpy, (Window)hWnd);
	else
		XMapRaised(dpy, (Window)hWnd);
	XFlush(dpy);
	return 1;
}

/* Each name its own message id, from 0xC000 as on Windows; the same id for the same name. */
int RegisterWindowMessage(const char *name)
{
	static char **names;
	static int count;
	int i;

	if (!name || !*name)
		return 0;
	for (i = 0; i < count; i++)
		if (strcmp(names[i], name) == 0)
			return 0xC000 + i;
	names = realloc(names, (count + 1) * sizeof(char *));
	names[count] = strdup(name);
	return 0xC000 + count++;
}

/* SPI_GETDESKWALLPAPER (0x73): this desktop has no wallpaper file, so the path is empty. */
int SystemParametersInfo(unsigned int action, unsigned int param, char *inOut, unsigned int flags)
{
	if (action != 0x73 || !inOut || param == 0)
		return 0;
	inOut[0] = 0;
	return 1;
}

/* The deepest window under a screen point. */
void *WindowFromPoint(POINT point)
{
	Display *dpy = display();
	Window root, window, child;
	int x, y;

	if (!dpy)
		return NULL;
	root = window = DefaultRootWindow(dpy);
	while (XTranslateCoordinates(dpy, root, window, point.x, point.y, &x, &y, &child) && child)
		window = child;
	return window == root ? NULL : (void *)window;
}
