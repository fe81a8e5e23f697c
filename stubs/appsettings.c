/*
 * Stand-in for AppSettings/AppSettings.exe, the product's settings program, which is not in
 * this repository. Game.OpenSettings (F4) starts it beside the exe on Sudoku.exe.config.
 * It does the least the game needs of it: it reads the <add key="..." value="..."/> entries of
 * the file's appSettings and hands each one to the running game through the window messages
 * that SettingsForm registers ("<name>_SendValues", "_DefineName", "_SetupValue",
 * "_ProcessAll", <name> being the file's name before ".exe.config"), so that
 * Game.ProcessSettings applies the value at once. Mono's WinForms on X11 takes a posted
 * message as a ClientMessage "_SWF_PostMessageAtom" holding the window, the message, wParam
 * and lParam; a form's handle there is the client window inside its top-level window, which a
 * window manager puts into its own frame: every window below the root's children, at any depth, is
 * sent them, and the windows that do not know them pass them by. Built with user32.c, whose RegisterWindowMessage numbers
 * the names in the order they are registered, as SettingsForm does.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <X11/Xlib.h>

int RegisterWindowMessage(const char *name);

static Display *dpy;
static Atom post;

static void post_message(Window w, long msg, long wParam, long lParam)
{
	XEvent ev;

	memset(&ev, 0, sizeof ev);
	ev.xclient.type = ClientMessage;
	ev.xclient.window = w;
	ev.xclient.message_type = post;
	ev.xclient.format = 32;
	ev.xclient.data.l[0] = w;
	ev.xclient.data.l[1] = msg;
	ev.xclient.data.l[2] = wParam;
	ev.xclient.data.l[3] = lParam;
	XSendEvent(dpy, w, False, 0, &ev);
}

/* Hands key and value to each window inside w, at any depth. */
static void post_inside(Window w, const int *ids, const char *key, const char *value)
{
	Window root, parent, *forms;
	unsigned int inner, j;
	int n;

	if (!XQueryTree(dpy, w, &root, &parent, &forms, &inner))
		return;
	for (j = 0; j < inner; j++)
	{
		post_message(forms[j], ids[1], strlen(key), strlen(value));
		for (n = 0; key[n]; n++)
			post_message(forms[j], ids[2], 0, (unsigned char)key[n]);
		for (n = 0; value[n]; n++)
			post_message(forms[j], ids[3], 0, (unsigned char)value[n]);
		post_message(forms[j], ids[4], 0, 0);
		post_inside(forms[j], ids, key, value);
	}
	if (forms)
		XFree(forms);
}

/* The text between name=" and the next quote, copied into out. */
static int attribute(const char *tag, const char *name, char *out, int size)
{
	char key[32];
	const char *p, *q;

	snprintf(key, sizeof key, " %s=\"", name);
	if (!(p = strstr(tag, key)) || !(q = strchr(p += strlen(key), '"')) || q - p >= size)
		return 0;
	memcpy(out, p, q - p);
	out[q - p] = 0;
	return 1;
}

int main(int argc, char **argv)
{
	char base[256], names[5][300], key[256], value[1024], *text, *p, *end;
	int ids[5], i;
	const char *parts[5] = { "_DefinePost", "_SendValues", "_DefineName", "_SetupValue", "_ProcessAll" };
	unsigned int count;
	long size;
	Window root, parent, *tops;
	FILE *f;

	if (argc < 2 || !(f = fopen(argv[1], "rb")))
	{
		fprintf(stderr, "AppSettings: no settings file\n");
		return 1;
	}
	fseek(f, 0, SEEK_END);
	size = ftell(f);
	fseek(f, 0, SEEK_SET);
	text = calloc(size + 1, 1);
	fread(text, 1, size, f);
	fclose(f);

	p = strrchr(argv[1], '/');
	snprintf(base, sizeof base, "%s", p ? p + 1 : argv[1]);
	if ((p = strstr(base, ".exe.config")) || (p = strchr(base, '.')))
		*p = 0;
	for (i = 0; i < 5; i++)
	{
		snprintf(names[i], sizeof names[i], "%s%s", base, parts[i]);
		ids[i] = RegisterWindowMessage(names[i]);
	}

	if (!(dpy = XOpenDisplay(NULL)))
		return 1;
	post = XInternAtom(dpy, "_SWF_PostMessageAtom", False);
	if (!XQueryTree(dpy, DefaultRootWindow(dpy), &root, &parent, &tops, &count))
		return 1;

	p = strstr(text, "<appSettings");
	end = p ? strstr(p, "</appSettings>") : NULL;
	while (p && (p = strstr(p, "<add ")) && (!end || p < end))
	{
		char *close = strchr(p, '>');
		if (!close)
			break;
		*close = 0;
		if (attribute(p, "key", key, sizeof key) && attribute(p, "value", value, sizeof value))
		{
			for (i = 0; i < (int)count; i++)
				post_inside(tops[i], ids, key, value);
			printf("AppSettings: %s = %s\n", key, value);
		}
		p = close + 1;
	}
	XFlush(dpy);
	XCloseDisplay(dpy);
	return 0;
}
