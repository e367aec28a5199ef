/* Stand-in for user32.dll and the till window behind it: SendMessage with WM_COPYDATA writes the
 * message's bytes, unchanged, to the file named by TILL_OUTPUT (appending), or to standard output. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>

typedef struct { void *dwData; int32_t cbData; void *lpData; } COPYDATASTRUCT;

intptr_t SendMessage(void *hWnd, int32_t msg, void *wParam, COPYDATASTRUCT *lParam)
{
    if (msg != 0x4A)
        return 0;
    const char *path = getenv("TILL_OUTPUT");
    FILE *out = path ? fopen(path, "ab") : stdout;
    if (out == NULL)
        return 0;
    fwrite(lParam->lpData, 1, (size_t)lParam->cbData, out);
    if (path)
        fclose(out);
    else
        fflush(out);
    return 1;
}
