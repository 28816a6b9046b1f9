/* Stand-in for Windows' user32.dll: the entry points Vision calls through [DllImport("user32.dll")]
   (CalraRio.Win32.User32 and MessageBox, ApplicationLauncher.EnumWindows). Built with gcc into libuser32.so by
   Win32Native.csproj and reached through Mono's dllmap (Assembly-CSharp.dll.config).
   The process has one top-level window, the player's, whose state (position, size, style, shown/minimized/
   maximized) is kept here and changed by the calls as Windows would. A message box prints its caption, text and
   buttons to stdout and answers at once with its default button. The mouse (the cursor's screen position and the left
   button) is moved and pressed by the host, as the user's hand does (SetCursorPos, mouse_event). */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/syscall.h>
#include <unistd.h>

void SetLastError(uint32_t code); /* libkernel32.so */
uint32_t GetLastError(void);

#define ERROR_INVALID_WINDOW_HANDLE 1400
#define ERROR_INVALID_INDEX 1413

typedef struct { int32_t left, top, right, bottom; } RECT;

typedef struct
{
    intptr_t hwnd;
    uint32_t pid, tid;
    int32_t x, y, width, height;
    int32_t style, exstyle;
    int visible, minimized, maximized;
} WINDOW;

static WINDOW player;
static pthread_once_t player_once = PTHREAD_ONCE_INIT;

/* The player's window as Unity opens it: 1024x768, captioned, shown. */
static void create_player_window(void)
{
    player.hwnd = 0x000A0B2C;
    player.pid = (uint32_t)getpid();
    player.tid = (uint32_t)syscall(SYS_gettid);
    player.x = 0;
    player.y = 0;
    player.width = 1024;
    player.height = 768;
    player.style = 0x10CF0000; /* WS_OVERLAPPEDWINDOW | WS_VISIBLE */
    player.visible = 1;
}

static WINDOW *window(intptr_t hwnd)
{
    pthread_once(&player_once, create_player_window);
    if (hwnd == player.hwnd)
        return &player;
    SetLastError(ERROR_INVALID_WINDOW_HANDLE);
    return NULL;
}

typedef int (*WNDENUMPROC)(intptr_t hwnd, uint32_t lParam);

int EnumWindows(WNDENUMPROC proc, uint32_t lParam)
{
    window(0);
    if (!proc(player.hwnd, lParam))
    {
        SetLastError(GetLastError()); /* what the callback left is what the caller reads */
        return 0;
    }
    return 1;
}

intptr_t GetForegroundWindow(void)
{
    window(0);
    return player.hwnd;
}

intptr_t GetParent(intptr_t hwnd)
{
    window(hwnd);
    return 0; /* the only window is top-level */
}

uint32_t GetWindowThreadProcessId(intptr_t hwnd, uint32_t *pid)
{
    WINDOW *w = window(hwnd);
    if (!w)
        return 0;
    if (pid)
        *pid = w->pid;
    return w->tid;
}

int ShowWindow(intptr_t hwnd, int cmd)
{
    WINDOW *w = window(hwnd);
    if (!w)
        return 0;
    int was = w->visible;
    switch (cmd)
    {
    case 0: w->visible = 0; break;                                          /* SW_HIDE */
    case 1: case 9: w->visible = 1; w->minimized = w->maximized = 0; break; /* SW_SHOWNORMAL, SW_RESTORE */
    case 2: case 6: case 7: w->visible = 1; w->minimized = 1; break;        /* SW_SHOWMINIMIZED, SW_MINIMIZE, SW_SHOWMINNOACTIVE */
    case 3: w->visible = 1; w->minimized = 0; w->maximized = 1; break;      /* SW_MAXIMIZE */
    default: w->visible = 1; break;                                         /* SW_SHOW... */
    }
    return was;
}

int32_t SetWindowLong(intptr_t hwnd, int index, int32_t value)
{
    WINDOW *w = window(hwnd);
    if (!w)
        return 0;
    int32_t *field = index == -16 ? &w->style : index == -20 ? &w->exstyle : NULL; /* GWL_STYLE, GWL_EXSTYLE */
    if (!field)
    {
        SetLastError(ERROR_INVALID_INDEX);
        return 0;
    }
    int32_t old = *field;
    *field = value;
    return old;
}

int SetWindowPos(intptr_t hwnd, intptr_t after, int x, int y, int cx, int cy, uint32_t flags)
{
    WINDOW *w = window(hwnd);
    if (!w)
        return 0;
    if (!(flags & 0x2)) /* SWP_NOMOVE */
    {
        w->x = x;
        w->y = y;
    }
    if (!(flags & 0x1)) /* SWP_NOSIZE */
    {
        w->width = cx;
        w->height = cy;
    }
    if (flags & 0x40) /* SWP_SHOWWINDOW */
        w->visible = 1;
    if (flags & 0x80) /* SWP_HIDEWINDOW */
        w->visible = 0;
    return 1;
}

int GetWindowRect(intptr_t hwnd, RECT *rect)
{
    WINDOW *w = window(hwnd);
    if (!w)
        return 0;
    rect->left = w->x;
    rect->top = w->y;
    rect->right = w->x + w->width;
    rect->bottom = w->y + w->height;
    return 1;
}

int ReleaseCapture(void)
{
    return 1; /* nothing holds the mouse */
}

/* ---- the mouse ---- */

static int32_t cursor_x, cursor_y;
static int left_down, dragging;

/* While a drag (below) runs, the window follows the cursor. */
int SetCursorPos(int x, int y)
{
    WINDOW *w = window(GetForegroundWindow());
    if (dragging)
    {
        w->x += x - cursor_x;
        w->y += y - cursor_y;
    }
    cursor_x = x;
    cursor_y = y;
    return 1;
}

void mouse_event(uint32_t flags, uint32_t dx, uint32_t dy, uint32_t data, uintptr_t extra)
{
    if (flags & 0x0002) /* MOUSEEVENTF_LEFTDOWN */
        left_down = 1;
    if (flags & 0x0004) /* MOUSEEVENTF_LEFTUP: ends a drag */
        left_down = dragging = 0;
}

/* WM_SYSCOMMAND SC_MOVE (|HTCAPTION) starts Windows' drag loop, which moves the window with the cursor until the left
   button is up; here the loop runs on as the host moves the cursor, and the call returns at once. */
intptr_t SendMessage(intptr_t hwnd, uint32_t msg, int32_t wparam, intptr_t lparam)
{
    if (window(hwnd) && msg == 0x0112 && (wparam & 0xFFF0) == 0xF010)
        dragging = left_down;
    return 0;
}

/* ---- message box ---- */

static void put_utf8(const uint16_t *s)
{
    for (; s && *s; s++)
    {
        uint32_t c = *s;
        if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*++s - 0xDC00);
        if (c < 0x80)
            putchar((int)c);
        else if (c < 0x800)
            printf("%c%c", 0xC0 | (c >> 6), 0x80 | (c & 0x3F));
        else if (c < 0x10000)
            printf("%c%c%c", 0xE0 | (c >> 12), 0x80 | ((c >> 6) & 0x3F), 0x80 | (c & 0x3F));
        else
            printf("%c%c%c%c", 0xF0 | (c >> 18), 0x80 | ((c >> 12) & 0x3F), 0x80 | ((c >> 6) & 0x3F), 0x80 | (c & 0x3F));
    }
}

static const char *const button_names[] = { "", "OK", "Cancel", "Abort", "Retry", "Ignore", "Yes", "No", "", "", "Try Again", "Continue" };

/* The buttons of each MB_ type (MB_OK .. MB_CANCELTRYCONTINUE) as the IDs they answer with, left to right. */
static const int button_sets[7][4] = {
    { 1 }, { 1, 2 }, { 3, 4, 5 }, { 6, 7, 2 }, { 6, 7 }, { 4, 2 }, { 2, 10, 11 },
};

int MessageBoxW(intptr_t owner, const uint16_t *text, const uint16_t *caption, uint32_t type)
{
    const int *buttons = button_sets[(type & 0xF) < 7 ? (type & 0xF) : 0];
    int count = 0;
    while (count < 4 && buttons[count])
        count++;
    int def = (type >> 8) & 0xF; /* MB_DEFBUTTON1..4; one past the buttons falls back to the first */
    int answer = buttons[def < count ? def : 0];
    const char *chosen = getenv("MESSAGEBOX_ANSWER");
    for (int i = 0; chosen && i < count; i++)
        if (strcmp(button_names[buttons[i]], chosen) == 0)
            answer = buttons[i];
    unsetenv("MESSAGEBOX_ANSWER");
    static pthread_mutex_t out = PTHREAD_MUTEX_INITIALIZER;
    pthread_mutex_lock(&out);
    printf("[MessageBox] ");
    put_utf8(caption);
    printf(": ");
    put_utf8(text);
    printf(" [");
    for (int i = 0; i < count; i++)
        printf(i ? " | %s" : "%s", button_names[buttons[i]]);
    printf("] -> %s\n", button_names[answer]);
    fflush(stdout);
    pthread_mutex_unlock(&out);
    return answer;
}
