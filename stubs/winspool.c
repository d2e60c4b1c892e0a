/*
 * Stand-in for the Windows print spooler (winspool.drv) on Linux, for RawPrinterHelper.
 *
 * Mono loads it as libwinspool.drv.so from the program's folder. It implements the seven calls
 * RawPrinterHelper imports and hands the bytes of each document to the CUPS queue of the same
 * name as one raw job. Build: gcc -shared -fPIC -o libwinspool.drv.so winspool.c -lcups
 */
#include <cups/cups.h>
#include <stdlib.h>
#include <string.h>

typedef int BOOL;

/* DOCINFOA, level 1 */
typedef struct {
    const char *pDocName;
    const char *pOutputFile;
    const char *pDataType;
} DOCINFOA;

typedef struct {
    char *name;
    int job;
} PRINTER;

BOOL OpenPrinter(const char *name, PRINTER **handle, void *defaults)
{
    cups_dest_t *dest = name ? cupsGetNamedDest(CUPS_HTTP_DEFAULT, name, NULL) : NULL;
    *handle = NULL;
    if (!dest)
        return 0;
    cupsFreeDests(1, dest);
    *handle = calloc(1, sizeof(PRINTER));
    (*handle)->name = strdup(name);
    return 1;
}

BOOL StartDocPrinter(PRINTER *printer, int level, const DOCINFOA *info)
{
    const char *title = info && info->pDocName ? info->pDocName : "RAW Document";
    if (!printer || printer->job)
        return 0;
    printer->job = cupsCreateJob(CUPS_HTTP_DEFAULT, printer->name, title, 0, NULL);
    if (printer->job <= 0) {
        printer->job = 0;
        return 0;
    }
    if (cupsStartDocument(CUPS_HTTP_DEFAULT, printer->name, printer->job, title, CUPS_FORMAT_RAW, 1)
        != HTTP_STATUS_CONTINUE) {
        cupsCancelJob2(CUPS_HTTP_DEFAULT, printer->name, printer->job, 0);
        printer->job = 0;
        return 0;
    }
    return 1;
}

BOOL StartPagePrinter(PRINTER *printer)
{
    return printer && printer->job;
}

BOOL WritePrinter(PRINTER *printer, const void *bytes, int count, int *written)
{
    *written = 0;
    if (!printer || !printer->job || count < 0)
        return 0;
    if (cupsWriteRequestData(CUPS_HTTP_DEFAULT, bytes, (size_t)count) != HTTP_STATUS_CONTINUE)
        return 0;
    *written = count;
    return 1;
}

BOOL EndPagePrinter(PRINTER *printer)
{
    return printer && printer->job;
}

BOOL EndDocPrinter(PRINTER *printer)
{
    BOOL ok;
    if (!printer || !printer->job)
        return 0;
    ok = cupsFinishDocument(CUPS_HTTP_DEFAULT, printer->name) == IPP_STATUS_OK;
    printer->job = 0;
    return ok;
}

BOOL ClosePrinter(PRINTER *printer)
{
    if (!printer)
        return 0;
    free(printer->name);
    free(printer);
    return 1;
}
