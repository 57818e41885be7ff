/* Stand-in for the Windows window functions the library calls through User32.dll. No window
 * exists here: FindWindow finds none, and a posted or sent text is printed as one line, as the
 * tool window would show it. Built by Stubs.csproj as libUser32.dll.so. */
#include <stdint.h>
#include <stdio.h>

intptr_t FindWindow(const char *className, const char *windowName)
{
    return 0;
}

static int ShowText(intptr_t lParam)
{
    if (lParam != 0)
    {
        printf("%s\n", (const char *)lParam);
        fflush(stdout);
    }
    return 1;
}

int PostMessage(int hWnd, int msg, intptr_t wParam, intptr_t lParam)
{
    return ShowText(lParam);
}

int SendMessage(int hWnd, int msg, intptr_t wParam, intptr_t lParam)
{
    return ShowText(lParam);
}
