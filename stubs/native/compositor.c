/* Stand-in for the calls that the main window makes into Windows' window compositor (user32,
   gdi32 and dwmapi). Mono's X11 windows have no layered windows, so nothing is drawn: each call
   does the bookkeeping that Windows does (a memory DC holds the object selected into it) and
   returns what Windows returns on success. Built into libuser32.so, libgdi32.so and libdwmapi.so. */
#include <stdlib.h>

typedef struct { void *selected; } dc_t;

static dc_t screen_dc;
static int stock_bitmap; /* what a new memory DC holds before anything is selected */

void *GetDC(void *hwnd) { (void)hwnd; return &screen_dc; }

int ReleaseDC(void *hwnd, void *hdc) { (void)hwnd; return hdc == &screen_dc; }

void *CreateCompatibleDC(void *hdc)
{
    dc_t *dc = malloc(sizeof *dc);
    (void)hdc;
    if (dc)
        dc->selected = &stock_bitmap;
    return dc;
}

void *SelectObject(void *hdc, void *obj)
{
    dc_t *dc = hdc;
    void *old;
    if (dc == NULL || obj == NULL)
        return NULL;
    old = dc->selected;
    dc->selected = obj;
    return old;
}

/* The bitmap handles come from Mono's GDI+, which owns and frees them. */
int DeleteObject(void *obj) { return obj != NULL; }

int DeleteDC(void *hdc)
{
    if (hdc == NULL || hdc == &screen_dc)
        return 0;
    free(hdc);
    return 1;
}

int UpdateLayeredWindow(void *hwnd, void *hdcDst, void *pptDst, void *psize, void *hdcSrc,
                        void *pptSrc, unsigned crKey, void *pblend, unsigned flags)
{
    (void)hdcDst; (void)pptDst; (void)psize; (void)pptSrc; (void)crKey; (void)pblend; (void)flags;
    return hwnd != NULL && hdcSrc != NULL;
}

/* WM_SETICON answers with the window's previous icon: none. */
long SendMessage(void *hwnd, unsigned msg, long wparam, long lparam)
{
    (void)hwnd; (void)msg; (void)wparam; (void)lparam;
    return 0;
}

static int composition = 1;

int DwmIsCompositionEnabled(int *enabled)
{
    if (enabled == NULL)
        return 0x80070057; /* E_INVALIDARG */
    *enabled = composition;
    return 0;
}

int DwmEnableComposition(unsigned action)
{
    composition = action != 0;
    return 0;
}
