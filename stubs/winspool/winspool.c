/* Stand-in for winspool.drv, the Windows print spooler's API, which can't be had off Windows: only the
 * functions PrintHtml.exe (016) and the IE interop stand-in (stubs/IEInterop) call. It keeps the
 * spooler's state for this process over CUPS's printers, asked through CUPS's command-line tools:
 * the default printer starts as CUPS's default and SetDefaultPrinter switches it for this process
 * (CUPS's own default is left as it is); a printer's DEVMODE set through SetPrinter level 9 is kept
 * for the jobs this process prints there. Mono maps winspool.drv here through PrintHtml.exe.config and
 * IEInterop.dll.config; the build puts it beside PrintHtml.exe as libwinspool.so. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define DM_OUT_BUFFER 2
#define DM_ORIENTATION 0x1
#define DM_COPIES 0x100
#define DMORIENT_PORTRAIT 1
#define IDOK 1

/* The public part of DEVMODEA, as far as PrinterSettings.DEVMODE (016) declares it. */
typedef struct
{
    char dmDeviceName[32];
    int16_t dmSpecVersion, dmDriverVersion, dmSize, dmDriverExtra;
    int32_t dmFields;
    int16_t dmOrientation, dmPaperSize, dmPaperLength, dmPaperWidth, dmScale, dmCopies, dmDefaultSource,
        dmPrintQuality, dmColor, dmDuplex, dmYResolution, dmTTOption, dmCollate;
    char dmFormName[32];
    int16_t dmLogPixels, dmBitsPerPel;
    int32_t dmPelsWidth, dmPelsHeight, dmDisplayFlags, dmDisplayFrequency;
} DEVMODEA;

typedef struct
{
    char *pServerName, *pPrinterName, *pShareName, *pPortName, *pDriverName, *pComment, *pLocation;
    DEVMODEA *pDevMode;
    char *pSepFile, *pPrintProcessor, *pDatatype, *pParameters;
    void *pSecurityDescriptor;
    uint32_t Attributes, Priority, DefaultPriority, StartTime, UntilTime, Status, cJobs, AveragePPM;
} PRINTER_INFO_2A;

typedef struct
{
    DEVMODEA *pDevMode;
} PRINTER_INFO_9;

/* A printer this process has opened; a handle points at its entry, which outlives ClosePrinter. */
typedef struct printer
{
    struct printer *next;
    char *name;
    DEVMODEA devMode;
} printer;

static printer *printers;
static char defaultPrinter[256];
static int defaultRead;

/* True when CUPS has a printer (queue) of this name. */
static int PrinterExists(const char *name)
{
    char command[300];
    /* CUPS names never hold quotes or spaces, so such a name is no printer. */
    if (name == NULL || *name == 0 || strlen(name) > 255 || strpbrk(name, "'\" \t/\\#") != NULL)
        return 0;
    snprintf(command, sizeof command, "lpstat -p '%s' >/dev/null 2>&1", name);
    return system(command) == 0;
}

/* This process's default printer: CUPS's default until SetDefaultPrinter switches it; "" when none. */
static const char *DefaultPrinter(void)
{
    if (!defaultRead)
    {
        char line[512];
        FILE *lpstat = popen("LC_ALL=C lpstat -d 2>/dev/null", "r");
        defaultRead = 1;
        if (lpstat == NULL)
            return defaultPrinter;
        /* "system default destination: NAME", or "no system default destination". */
        if (fgets(line, sizeof line, lpstat) != NULL && strncmp(line, "system default destination: ", 28) == 0)
        {
            line[strcspn(line, "\r\n")] = 0;
            snprintf(defaultPrinter, sizeof defaultPrinter, "%s", line + 28);
        }
        pclose(lpstat);
    }
    return defaultPrinter;
}

/* Copies the default printer's name into buffer; with no buffer, or one too small, fails and sets size
 * to the characters needed, terminator included. Fails when there is no default. */
int32_t GetDefaultPrinter(char *buffer, uint32_t *size)
{
    const char *name = DefaultPrinter();
    uint32_t needed = (uint32_t)strlen(name) + 1;
    if (*name == 0 || size == NULL)
        return 0;
    if (buffer == NULL || *size < needed)
    {
        *size = needed;
        return 0;
    }
    memcpy(buffer, name, needed);
    *size = needed;
    return 1;
}

/* Makes an existing printer this process's default. */
int32_t SetDefaultPrinter(const char *name)
{
    if (!PrinterExists(name))
        return 0;
    DefaultPrinter();
    snprintf(defaultPrinter, sizeof defaultPrinter, "%s", name);
    return 1;
}

int32_t OpenPrinterA(const char *name, void **handle, void *defaults)
{
    printer *entry;
    *handle = NULL;
    if (!PrinterExists(name))
        return 0;
    for (entry = printers; entry != NULL && strcmp(entry->name, name) != 0; entry = entry->next)
        ;
    if (entry == NULL)
    {
        entry = calloc(1, sizeof *entry);
        entry->name = strdup(name);
        snprintf(entry->devMode.dmDeviceName, sizeof entry->devMode.dmDeviceName, "%s", name);
        entry->devMode.dmSize = sizeof(DEVMODEA);
        entry->devMode.dmFields = DM_ORIENTATION | DM_COPIES;
        entry->devMode.dmOrientation = DMORIENT_PORTRAIT;
        entry->devMode.dmCopies = 1;
        entry->next = printers;
        printers = entry;
    }
    *handle = entry;
    return 1;
}

int32_t ClosePrinter(void *handle)
{
    return handle != NULL;
}

/* Level 2 only: the PRINTER_INFO_2 with its DEVMODE and name after it in the caller's buffer; with no
 * buffer, or one too small, fails and sets needed to the bytes it takes. */
int32_t GetPrinterA(void *handle, uint32_t level, uint8_t *buffer, uint32_t size, uint32_t *needed)
{
    printer *entry = handle;
    PRINTER_INFO_2A *info = (PRINTER_INFO_2A *)buffer;
    if (entry == NULL || level != 2)
        return 0;
    *needed = sizeof(PRINTER_INFO_2A) + sizeof(DEVMODEA) + strlen(entry->name) + 1;
    if (buffer == NULL || size < *needed)
        return 0;
    memset(buffer, 0, *needed);
    info->pDevMode = (DEVMODEA *)(buffer + sizeof(PRINTER_INFO_2A));
    *info->pDevMode = entry->devMode;
    info->pPrinterName = (char *)(info->pDevMode + 1);
    strcpy(info->pPrinterName, entry->name);
    return 1;
}

/* Mode 0 returns the DEVMODE's size; DM_OUT_BUFFER copies the printer's DEVMODE to output. With no
 * input buffer taken, DM_UPDATE writes the printer's own settings back, which changes nothing. */
int32_t DocumentPropertiesA(void *window, void *handle, const char *name, DEVMODEA *output, void *input, uint32_t mode)
{
    printer *entry = handle;
    if (entry == NULL)
        return -1;
    if (mode == 0)
        return sizeof(DEVMODEA);
    if (mode & DM_OUT_BUFFER)
    {
        if (output == NULL)
            return -1;
        *output = entry->devMode;
    }
    return IDOK;
}

/* Level 9 only: the DEVMODE given becomes the printer's for this process. */
int32_t SetPrinter(void *handle, uint32_t level, uint8_t *buffer, uint32_t command)
{
    printer *entry = handle;
    PRINTER_INFO_9 *info = (PRINTER_INFO_9 *)buffer;
    if (entry == NULL || level != 9 || info == NULL || info->pDevMode == NULL)
        return 0;
    entry->devMode = *info->pDevMode;
    return 1;
}
