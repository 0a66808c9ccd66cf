/*
 * Stand-in for the Windows user32.dll (Windows is a host that isn't here): the window functions that
 * the project's code P/Invokes, answered plainly, since no native window manager is there to ask.
 * A non-null window counts as a visible, not minimised window. Built by build.sh into
 * bin/libuser32.so, where Mono finds it for "user32.dll".
 */
#include <stdint.h>

typedef int32_t BOOL;
typedef void *HWND;

/* No window procedure answers here: every message gives 0. */
intptr_t SendMessage(HWND hWnd, uint32_t Msg, uintptr_t wParam, intptr_t lParam)
{
    (void)hWnd; (void)Msg; (void)wParam; (void)lParam;
    return 0;
}

intptr_t SendMessageW(HWND hWnd, uint32_t Msg, uintptr_t wParam, intptr_t lParam)
{
    return SendMessage(hWnd, Msg, wParam, lParam);
}

/* Returns whether the window was visible before the call. */
BOOL ShowWindow(HWND hWnd, int nCmdShow)
{
    (void)nCmdShow;
    return hWnd != 0;
}

BOOL IsIconic(HWND hWnd)
{
    (void)hWnd;
    return 0;
}

BOOL IsWindowVisible(HWND hWnd)
{
    return hWnd != 0;
}

BOOL SetForegroundWindow(HWND hWnd)
{
    return hWnd != 0;
}

/* No window carries extended styles here (none is topmost): every index gives 0. */
int32_t GetWindowLong(HWND hWnd, int nIndex)
{
    (void)hWnd; (void)nIndex;
    return 0;
}

int32_t GetWindowLongW(HWND hWnd, int nIndex)
{
    return GetWindowLong(hWnd, nIndex);
}

/* No window manager orders or moves the windows here: succeeds for any window. */
BOOL SetWindowPos(HWND hWnd, HWND hWndInsertAfter, int X, int Y, int cx, int cy, uint32_t uFlags)
{
    (void)hWndInsertAfter; (void)X; (void)Y; (void)cx; (void)cy; (void)uFlags;
    return hWnd != 0;
}

/* No window manager to ask which window is active: none is. */
HWND GetActiveWindow(void)
{
    return 0;
}

/* No window manager holds the titles: every window's text is empty (UTF-16). */
int GetWindowTextW(HWND hWnd, uint16_t *lpString, int nMaxCount)
{
    (void)hWnd;
    if (lpString && nMaxCount > 0)
        lpString[0] = 0;
    return 0;
}
