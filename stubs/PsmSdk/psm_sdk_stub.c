/*
 * Stand-in for the printer SDK native libraries (the device): PSM_SDKLib.dll (SL-D700) and
 * MIVOLIX_PSM_SDK.dll (SL-D800, SL-D1000, SL-D500), which 003_D700D800Wrapper P/Invokes.
 * Built twice with gcc into PSM_SDKLib.dll.so (-DPSM_STUB_D700) and MIVOLIX_PSM_SDK.dll.so, which
 * the .NET loader finds beside the application. It exports only the entry points the code calls,
 * with the wrappers' struct layouts, and simulates printers instead of talking to a device.
 *
 * Printers: environment variable PSM_STUB_PRINTERS, else the file psm_stub_printers.txt beside
 * this library, else one printer per model. Format: entries "model:name:serial[:prints]" separated
 * by ';' or new lines, e.g. PSM_STUB_PRINTERS="SL-D700:D700-A:SER1:0;SL-D800:D800-B:SER2"; prints is
 * the paper left (default 700). The D700 library serves the models that contain "D700", the other
 * library all other models. The list is read when the instance is initialised while no printer is
 * open. PSM_STUB_DELAY_MS sets the delay of each callback (default 100 ms); callbacks fire in order
 * from one thread that the library starts.
 *
 * Paper end: a printer with no paper left is in its error state, and a moment (ten callback
 * delays) after it is opened reports the paper-end event (on_event, occurred); each printed page
 * uses one sheet, and a printer that runs out stops there (the job's later pages fail) and reports
 * the same event. PSM_ResetEvent(Ex) clears the error and reports the event over. Its text is in
 * PSM_ErrorCtrl_EN.ert beside this file.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

#define EXPORT __attribute__((visibility("default")))
typedef uint16_t WCH; /* LPWStr: UTF-16, not wchar_t (32-bit on Linux) */

enum { NO_ERROR = 0, ERR_PARAMETER = -1, ERR_INVALIDPRINTER = -2, ERR_NOTPREPAREPRINT = -9,
       ERR_EXIST_JOBS = -22, ERR_NOTINITINSTANCE = -25, ERR_NOTEXITINSTANCE = -26, ERR_PRINT_SEQUENCE = -201 };
enum { ST_STANDBY = 0, ST_PRINTING = 1, ST_ERROR = 2, ST_OPERATING = 3, ST_SLEEP = 4 };
enum { PSM_EVENTID_PAPER_END = 22101 }; /* the paper-end event, a section of PSM_ErrorCtrl_EN.ert */

typedef struct { WCH name[256]; WCH model[32]; WCH serial[32]; WCH usbid[32]; uint8_t reserve[32]; } REGISTEREDPRINTER;
typedef struct { void *h; int32_t code, fatal; int64_t time; int32_t occurred, reset, param[8]; uint8_t reserve[32]; } EVENTINFO;
typedef struct { void *h; uint32_t flag; int32_t result; uint8_t reserve[32]; } INITCOMPLETEINFO;
typedef struct { void *h; WCH document[128]; uint32_t number; uint8_t reserve[32]; } PRINTCOMPLETIONINFO;
typedef struct { void *h; uint32_t job, page; int32_t object, result, done, total; uint8_t reserve[32]; } PRINTCOMPLETIONINFO_EX;
typedef struct { void *h; int32_t sdk_total, in_spooler; uint8_t reserve[32]; } PRINTING_INFO;
typedef struct { int32_t type, remaining, width; } INFO_PAPER;
typedef struct { int32_t source, has_paper, remaining, type, size, width, length; uint8_t reserve[32]; } INFO_PAPERSOURCE;
typedef struct { WCH version[16]; void *printer_changed; uint32_t function_bit, target_bit; uint8_t reserve[28]; } SDKINSTANCEINFO;
typedef void (*NOTIFYEVENT)(EVENTINFO *);
typedef void (*NOTIFYPRINT)(PRINTCOMPLETIONINFO *);
typedef void (*NOTIFYINIT)(INITCOMPLETEINFO *);
typedef void (*NOTIFYPRINT_EX)(PRINTCOMPLETIONINFO_EX *);

#define MEDIA 700 /* paper type = the driver's media number (Glossy), listed for every model by stubs/PicWrapper64 */
#define MAXP 16
#define MAXJ 64
typedef struct {
    REGISTEREDPRINTER reg; char model[32];
    int open, status, paper, ink[8], tank, pending_open, pending_ended;
    uint32_t total_prints;
    NOTIFYEVENT on_event; NOTIFYPRINT on_print; NOTIFYINIT on_init;
} PRINTER;
typedef struct { int used, printer, ended, cancelled, total, done; uint32_t id; NOTIFYPRINT_EX on_done; } JOB;
typedef struct EV { struct EV *next; int kind, printer, slot, copies; uint32_t id, number; } EV; /* kind: 0 init, 1 page, 2 job,
                                                                                                   3 paper end (number: occurred, copies: delays) */

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t wake = PTHREAD_COND_INITIALIZER;
static PRINTER printers[MAXP];
static JOB jobs[MAXJ];
static EV *head, *tail;
static int count, instances, worker;
static uint32_t next_id = 1;

#ifdef PSM_STUB_D700
#define HANDLE_BASE 0x7000
#else
#define HANDLE_BASE 0x8000
#endif

static void put(WCH *dst, const char *src, int size)
{
    int i = 0;
    for (; src[i] && i < size - 1; i++) dst[i] = (unsigned char)src[i];
    dst[i] = 0;
}

static int serves(const char *model)
{
#ifdef PSM_STUB_D700
    return strstr(model, "D700") != NULL;
#else
    return strstr(model, "D700") == NULL;
#endif
}

static void add_printer(char *entry)
{
    char *model = strtok(entry, ":"), *name = strtok(NULL, ":"), *serial = strtok(NULL, ":\r"), *prints = strtok(NULL, ":\r");
    if (!model || !name || count >= MAXP || !serves(model)) return;
    PRINTER *p = &printers[count];
    memset(p, 0, sizeof *p);
    snprintf(p->model, sizeof p->model, "%s", model);
    put(p->reg.name, name, 256);
    put(p->reg.model, model, 32);
    put(p->reg.serial, serial ? serial : "0000", 32);
    char usb[32];
    snprintf(usb, sizeof usb, "USB%03d", count + 1);
    put(p->reg.usbid, usb, 32);
    p->paper = prints ? atoi(prints) : 700;
    p->status = p->paper ? ST_STANDBY : ST_ERROR;
    for (int i = 0; i < 8; i++) p->ink[i] = i < 6 ? 80 : -1;
    p->tank = 90;
    count++;
}

static void load_printers(void)
{
    static char text[8192];
    const char *env = getenv("PSM_STUB_PRINTERS");
    text[0] = 0;
    if (env && *env) snprintf(text, sizeof text, "%s", env);
    else {
        Dl_info info;
        if (dladdr((void *)load_printers, &info) && info.dli_fname) {
            char path[1024];
            snprintf(path, sizeof path, "%s", info.dli_fname);
            char *slash = strrchr(path, '/');
            snprintf(slash ? slash + 1 : path, sizeof path - (slash ? slash + 1 - path : 0), "psm_stub_printers.txt");
            FILE *f = fopen(path, "r");
            if (f) { size_t n = fread(text, 1, sizeof text - 1, f); text[n] = 0; fclose(f); }
        }
    }
    if (!text[0]) snprintf(text, sizeof text, "SL-D700:SL-D700:D700SIM01;SL-D800:SL-D800:D800SIM01;SL-D1000:SL-D1000:D1000SIM01;SL-D500:SL-D500:D500SIM01");
    count = 0;
    char *save, *entry = strtok_r(text, ";\n", &save);
    for (; entry; entry = strtok_r(NULL, ";\n", &save)) add_printer(entry);
}

static int find(void *h) /* index of an open printer, or -1; call under lock */
{
    intptr_t i = ((intptr_t)h - HANDLE_BASE) / 0x10 - 1;
    if (instances == 0 || (intptr_t)h != HANDLE_BASE + (i + 1) * 0x10 || i < 0 || i >= count || !printers[i].open) return -1;
    return (int)i;
}

static int find_job(int printer, uint32_t id)
{
    for (int i = 0; i < MAXJ; i++)
        if (jobs[i].used && jobs[i].id == id && jobs[i].printer == printer) return i;
    return -1;
}

static void close_printer(int i) /* under lock: drops its jobs and the pages waiting */
{
    PRINTER *p = &printers[i];
    p->open = 0; p->pending_open = p->pending_ended = 0; p->status = p->paper ? ST_STANDBY : ST_ERROR;
    for (int k = 0; k < MAXJ; k++)
        if (jobs[k].printer == i) jobs[k].used = 0;
}

static int of_job(const EV *e) { return e->kind == 1 || e->kind == 2; } /* pages and job ends belong to a job */

static void *run(void *arg)
{
    (void)arg;
    const char *d = getenv("PSM_STUB_DELAY_MS");
    long ms = d ? atol(d) : 100;
    for (;;) {
        pthread_mutex_lock(&lock);
        while (!head) pthread_cond_wait(&wake, &lock);
        EV *e = head;
        head = e->next;
        if (!head) tail = NULL;
        int valid = e->printer < count && printers[e->printer].open && (!of_job(e) || (jobs[e->slot].used && jobs[e->slot].id == e->id));
        int live = valid && (e->kind != 1 || !jobs[e->slot].cancelled);
        pthread_mutex_unlock(&lock);
        long wait = e->kind == 3 ? ms * e->copies : ms;
        struct timespec delay = { wait / 1000, (wait % 1000) * 1000000L };
        if (live) nanosleep(&delay, NULL);

        pthread_mutex_lock(&lock);
        valid = valid && printers[e->printer].open && (!of_job(e) || (jobs[e->slot].used && jobs[e->slot].id == e->id));
        if (!valid) { pthread_mutex_unlock(&lock); free(e); continue; } /* printer closed meanwhile */
        PRINTER *p = &printers[e->printer];
        void *h = (void *)(intptr_t)(HANDLE_BASE + (e->printer + 1) * 0x10);
        NOTIFYINIT on_init = NULL; NOTIFYPRINT on_print = NULL; NOTIFYPRINT_EX on_done = NULL; NOTIFYEVENT on_event = NULL;
        EVENTINFO event = { h, PSM_EVENTID_PAPER_END, 0, (int64_t)time(NULL), (int32_t)e->number, 1, {0}, {0} };
        INITCOMPLETEINFO init = { h, e->id, 1, {0} };
        PRINTCOMPLETIONINFO page = { h, {0}, e->number, {0} };
        PRINTCOMPLETIONINFO_EX ex = { h, e->id, e->number, e->kind == 2 ? 0 : 1, 0, 0, 0, {0} };
        JOB *j = &jobs[e->slot];
        if (e->kind == 0) {
            if (p->status == ST_OPERATING) p->status = ST_STANDBY;
            on_init = p->open ? p->on_init : NULL;
        } else if (e->kind == 3) {
            on_event = p->on_event;
        } else if (e->kind == 1) {
            if (j->ended) p->pending_ended -= e->copies; else p->pending_open -= e->copies;
            if (!j->cancelled && !p->paper) { /* out of paper: the page fails */
                ex.result = 2; ex.done = j->done; ex.total = j->total;
                on_done = j->on_done;
            } else if (!j->cancelled) {
                j->done += e->copies;
                p->total_prints += e->copies;
                p->paper = p->paper > e->copies ? p->paper - e->copies : 0;
                ex.done = j->done; ex.total = j->total;
                on_done = p->open ? j->on_done : NULL;
                on_print = p->open ? p->on_print : NULL;
                if (!p->paper) { p->status = ST_ERROR; event.occurred = 1; on_event = p->on_event; } /* ran out: stops here */
            }
        } else {
            ex.result = j->cancelled ? 1 : j->done < j->total ? 2 : 0; ex.done = j->done; ex.total = j->total;
            on_done = p->open ? j->on_done : NULL;
            j->used = 0;
        }
        if (p->status == ST_PRINTING && p->pending_open + p->pending_ended == 0) p->status = ST_STANDBY;
        pthread_mutex_unlock(&lock);
        free(e);
        if (on_init) on_init(&init);
        if (on_done) on_done(&ex);
        if (on_print) on_print(&page);
        if (on_event) on_event(&event);
    }
    return NULL;
}

static void queue(int kind, int printer, int slot, uint32_t id, uint32_t number, int copies) /* under lock */
{
    EV *e = calloc(1, sizeof *e);
    e->kind = kind; e->printer = printer; e->slot = slot; e->id = id; e->number = number; e->copies = copies;
    if (tail) tail->next = e; else head = e;
    tail = e;
    if (!worker) {
        pthread_t t;
        worker = pthread_create(&t, NULL, run, NULL) == 0;
        if (worker) pthread_detach(t);
    }
    pthread_cond_signal(&wake);
}

/* ---- instance ---- */

EXPORT int PSM_InitInstance(void)
{
    pthread_mutex_lock(&lock);
    int open = 0;
    for (int i = 0; i < count; i++) open |= printers[i].open;
    if (instances++ == 0 || !open) load_printers();
    pthread_mutex_unlock(&lock);
    return NO_ERROR;
}

#ifndef PSM_STUB_D700
EXPORT int PSM_InitInstanceEx(SDKINSTANCEINFO *info)
{
    return info ? PSM_InitInstance() : ERR_PARAMETER;
}
#endif

EXPORT int PSM_ExitInstance(void)
{
    int r = NO_ERROR;
    pthread_mutex_lock(&lock);
    if (instances == 0) r = ERR_NOTEXITINSTANCE;
    else if (--instances == 0) for (int i = 0; i < count; i++) close_printer(i);
    pthread_mutex_unlock(&lock);
    return r;
}

EXPORT int PSM_EnumRegisteredPrinters(REGISTEREDPRINTER *out, uint32_t cb_buf, intptr_t *needed)
{
    if (!needed) return ERR_PARAMETER;
    pthread_mutex_lock(&lock);
    int r = instances ? NO_ERROR : ERR_NOTINITINSTANCE;
    if (r == NO_ERROR) {
        *needed = (intptr_t)(count * sizeof(REGISTEREDPRINTER));
        if (out && cb_buf < (uint32_t)*needed) r = ERR_PARAMETER;
        else if (out) for (int i = 0; i < count; i++) out[i] = printers[i].reg;
    }
    pthread_mutex_unlock(&lock);
    return r;
}

/* ---- printer control ---- */

EXPORT int PSM_OpenPrinter(const WCH *name, void **handle, NOTIFYEVENT on_event, NOTIFYPRINT on_print,
                           void *on_maintenance, NOTIFYINIT on_init)
{
    (void)on_maintenance; /* the stand-in performs no maintenance */
    if (!name || !handle) return ERR_PARAMETER;
    pthread_mutex_lock(&lock);
    int r = instances ? ERR_INVALIDPRINTER : ERR_NOTINITINSTANCE;
    for (int i = 0; r == ERR_INVALIDPRINTER && i < count; i++) {
        int k = 0;
        while (k < 256 && name[k] && name[k] == printers[i].reg.name[k]) k++;
        if (k < 256 && name[k] == printers[i].reg.name[k]) {
            PRINTER *p = &printers[i];
            p->open = 1; p->on_event = on_event; p->on_print = on_print; p->on_init = on_init;
            *handle = (void *)(intptr_t)(HANDLE_BASE + (i + 1) * 0x10);
            if (p->status == ST_ERROR) queue(3, i, 0, 0, 1, 10);
            r = NO_ERROR;
        }
    }
    pthread_mutex_unlock(&lock);
    return r;
}

EXPORT int PSM_ClosePrinter(void *h)
{
    pthread_mutex_lock(&lock);
    int i = find(h);
    if (i >= 0) close_printer(i);
    pthread_mutex_unlock(&lock);
    return i >= 0 ? NO_ERROR : ERR_INVALIDPRINTER;
}

EXPORT int PSM_GetPrinterStatus(void *h, int32_t *status)
{
    if (!status) return ERR_PARAMETER;
    pthread_mutex_lock(&lock);
    int i = find(h);
    if (i >= 0) *status = printers[i].status;
    pthread_mutex_unlock(&lock);
    return i >= 0 ? NO_ERROR : ERR_INVALIDPRINTER;
}

static void fill_pack(PRINTER *p, INFO_PAPER *paper, int32_t *ink, int32_t *tank)
{
    paper->type = MEDIA; paper->remaining = p->paper;
    paper->width = strstr(p->model, "D1000") ? 210 : 152;
    memcpy(ink, p->ink, sizeof p->ink);
    *tank = p->tank;
}

EXPORT int PSM_GetPrinterInformation(void *h, int32_t id, void *out)
{
    if (!out) return ERR_PARAMETER;
    pthread_mutex_lock(&lock);
    int i = find(h), r = i >= 0 ? NO_ERROR : ERR_INVALIDPRINTER;
    PRINTER *p = &printers[i >= 0 ? i : 0];
    if (r == NO_ERROR) switch (id) {
    case 0: /* PSM_INFO_PRINTER: model, serial */
        memcpy(out, p->reg.model, 64); memcpy((char *)out + 64, p->reg.serial, 64); break;
    case 1: /* PSM_INFO_FIRMWAREVERSION: version, PSM_FIRMWARE_VERSION_SAME */
        memset(out, 0, 68); put(out, "1.00", 32); break;
    case 7: *(uint32_t *)out = p->total_prints; break;
    case 9: /* PSM_INFO_PACK1: paper, ink, tank */
        fill_pack(p, out, (int32_t *)((char *)out + 12), (int32_t *)((char *)out + 44)); break;
    case 11: *(int32_t *)out = 0; break; /* printer life not ended */
    default: r = ERR_PARAMETER;
    }
    pthread_mutex_unlock(&lock);
    return r;
}

#ifndef PSM_STUB_D700
EXPORT int PSM_GetPrinterInformationEx(void *h, int32_t id, void *out, uint32_t cb_buf, intptr_t *needed)
{
    if (!needed) return ERR_PARAMETER;
    pthread_mutex_lock(&lock);
    int i = find(h), r = i >= 0 ? NO_ERROR : ERR_INVALIDPRINTER;
    if (r == NO_ERROR && id == 1010) { /* PSM_INFO_PAPERSOURCE: the roll, a D1000's roll and cassette, a D500's cassette */
        PRINTER *p = &printers[i];
        int n = strstr(p->model, "D1000") ? 2 : 1, d500 = strstr(p->model, "D500") != NULL;
        *needed = n * (intptr_t)sizeof(INFO_PAPERSOURCE);
        if (out && cb_buf < (uint32_t)*needed) r = ERR_PARAMETER;
        else if (out) for (int k = 0; k < n; k++) {
            /* this SDK gives sizes in tenths of a millimetre: a D1000 has an 8" roll and an A4 cassette,
               a D500 a 6x8" cassette */
            INFO_PAPERSOURCE s = { k || d500 ? 0x0102 : 541, 1, k ? 50 : p->paper, MEDIA, 0,
                                   k ? 2100 : n == 2 ? 2032 : 1520, k ? 2970 : d500 ? 2032 : 0, {0} };
            ((INFO_PAPERSOURCE *)out)[k] = s;
        }
    } else if (r == NO_ERROR) r = ERR_PARAMETER;
    pthread_mutex_unlock(&lock);
    return r;
}
#endif

EXPORT int PSM_GetPrintingInformation(void *h, PRINTING_INFO *out)
{
    if (!out) return ERR_PARAMETER;
    pthread_mutex_lock(&lock);
    int i = find(h);
    if (i >= 0) {
        memset(out, 0, sizeof *out);
        out->h = h; out->sdk_total = printers[i].pending_open; out->in_spooler = printers[i].pending_ended;
    }
    pthread_mutex_unlock(&lock);
    return i >= 0 ? NO_ERROR : ERR_INVALIDPRINTER;
}

EXPORT int PSM_InitializePrinter(void *h, uint16_t flag)
{
    if (flag != 0 && flag != 2 && flag != 4) return ERR_PARAMETER;
    pthread_mutex_lock(&lock);
    int i = find(h), r = i >= 0 ? NO_ERROR : ERR_INVALIDPRINTER;
    if (r == NO_ERROR && printers[i].pending_open + printers[i].pending_ended > 0) r = ERR_EXIST_JOBS;
    if (r == NO_ERROR) { if (printers[i].status != ST_ERROR) printers[i].status = ST_OPERATING; queue(0, i, 0, flag, 0, 0); }
    pthread_mutex_unlock(&lock);
    return r;
}

EXPORT int PSM_PreparePrint(void *h)
{
    pthread_mutex_lock(&lock);
    int i = find(h), r = i >= 0 ? NO_ERROR : ERR_INVALIDPRINTER;
    if (r == NO_ERROR && printers[i].status == ST_ERROR) r = ERR_NOTPREPAREPRINT;
    if (r == NO_ERROR && printers[i].status == ST_SLEEP) printers[i].status = ST_STANDBY;
    pthread_mutex_unlock(&lock);
    return r;
}

static int reset_event(void *h, int button)
{
    if (button < 1 || button > 4) return ERR_PARAMETER;
    pthread_mutex_lock(&lock);
    int i = find(h);
    if (i >= 0 && printers[i].status == ST_ERROR) { printers[i].status = ST_STANDBY; queue(3, i, 0, 0, 0, 1); }
    pthread_mutex_unlock(&lock);
    return i >= 0 ? NO_ERROR : ERR_INVALIDPRINTER;
}

EXPORT int PSM_ResetEvent(void *h, int32_t code) { (void)code; return reset_event(h, 1); }
EXPORT int PSM_ResetEventEx(void *h, int32_t code, int32_t button) { (void)code; return reset_event(h, button); }

/* ---- printing ---- */

EXPORT int PSM_BeginJob(void *h, void *devmode, intptr_t *job_id, NOTIFYPRINT_EX on_done, void *dc, void *reserve)
{
    (void)devmode; (void)dc; (void)reserve;
    if (!job_id) return ERR_PARAMETER;
    pthread_mutex_lock(&lock);
    int i = find(h), r = i >= 0 ? ERR_PRINT_SEQUENCE : ERR_INVALIDPRINTER;
    for (int k = 0; i >= 0 && k < MAXJ && r != NO_ERROR; k++)
        if (!jobs[k].used) {
            jobs[k] = (JOB){ 1, i, 0, 0, 0, 0, next_id++, on_done };
            *job_id = jobs[k].id;
            r = NO_ERROR;
        }
    pthread_mutex_unlock(&lock);
    return r;
}

EXPORT int PSM_PrintRequest(void *h, uint32_t job_id, int32_t image_type, void *image, void *rect, int32_t copies,
                            intptr_t *print_id, void *devmode, int32_t disable_draw, void *draw, void *optional)
{
    (void)rect; (void)devmode; (void)disable_draw; (void)draw; (void)optional;
    if (!print_id || !image || copies < 1 || image_type < 0 || image_type > 1) return ERR_PARAMETER;
    pthread_mutex_lock(&lock);
    int i = find(h), r = i >= 0 ? ERR_PRINT_SEQUENCE : ERR_INVALIDPRINTER;
    int k = i >= 0 ? find_job(i, job_id) : -1;
    if (k >= 0 && !jobs[k].ended && !jobs[k].cancelled) {
        uint32_t id = next_id++;
        *print_id = id;
        jobs[k].total += copies;
        printers[i].pending_open += copies;
        if (printers[i].status != ST_ERROR) printers[i].status = ST_PRINTING;
        queue(1, i, k, job_id, id, copies);
        r = NO_ERROR;
    }
    pthread_mutex_unlock(&lock);
    return r;
}

static int finish_job(void *h, uint32_t job_id, int cancel)
{
    pthread_mutex_lock(&lock);
    int i = find(h), r = i >= 0 ? ERR_PRINT_SEQUENCE : ERR_INVALIDPRINTER;
    int k = i >= 0 ? find_job(i, job_id) : -1;
    if (k >= 0 && !jobs[k].cancelled && (cancel || !jobs[k].ended)) {
        if (!jobs[k].ended) { /* the pages still to print move from the SDK to the spooler */
            int waiting = jobs[k].total - jobs[k].done;
            printers[i].pending_open -= waiting; printers[i].pending_ended += waiting;
        }
        jobs[k].cancelled = cancel;
        if (!jobs[k].ended) queue(2, i, k, job_id, 0, 0);
        jobs[k].ended = 1;
        r = NO_ERROR;
    }
    pthread_mutex_unlock(&lock);
    return r;
}

EXPORT int PSM_EndJob(void *h, uint32_t job_id) { return finish_job(h, job_id, 0); }
EXPORT int PSM_CancelJob(void *h, uint32_t job_id) { return finish_job(h, job_id, 1); }
