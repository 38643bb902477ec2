/* Stand-in for the Windows spooler (winspool.drv): the raw-printing calls only.
 * Each document's raw bytes go to a file in the folder STANDIN_SPOOL_DIR names,
 * called <printer>.<n>.raw (n = 1, 2, ... the first free number).
 * Opening a printer fails when the name is empty or STANDIN_SPOOL_DIR is unset. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

typedef struct { char *name; FILE *doc; } PRINTER;
typedef struct { char *pDocName; char *pOutputFile; char *pDatatype; } DOC_INFO_1A;

int OpenPrinterA(const char *name, PRINTER **handle, void *defaults)
{
    (void)defaults;
    if (!name || !*name || !getenv("STANDIN_SPOOL_DIR")) return 0;
    PRINTER *p = calloc(1, sizeof *p);
    p->name = strdup(name);
    *handle = p;
    return 1;
}

unsigned int StartDocPrinterA(PRINTER *p, unsigned int level, DOC_INFO_1A *info)
{
    (void)level; (void)info;
    const char *dir = getenv("STANDIN_SPOOL_DIR");
    char path[4096];
    if (!p || p->doc || !dir) return 0;
    for (unsigned int n = 1; ; n++) {
        snprintf(path, sizeof path, "%s/%s.%u.raw", dir, p->name, n);
        if (access(path, F_OK) != 0) {
            p->doc = fopen(path, "wb");
            return p->doc ? n : 0;
        }
    }
}

int StartPagePrinter(PRINTER *p) { return p && p->doc != NULL; }
int EndPagePrinter(PRINTER *p) { return p && p->doc != NULL; }

int WritePrinter(PRINTER *p, const void *buf, unsigned int count, unsigned int *written)
{
    *written = 0;
    if (!p || !p->doc) return 0;
    *written = fwrite(buf, 1, count, p->doc);
    return *written == count;
}

int EndDocPrinter(PRINTER *p)
{
    if (!p || !p->doc) return 0;
    int ok = fclose(p->doc) == 0;
    p->doc = NULL;
    return ok;
}

int ClosePrinter(PRINTER *p)
{
    if (!p) return 0;
    if (p->doc) fclose(p->doc);
    free(p->name);
    free(p);
    return 1;
}
