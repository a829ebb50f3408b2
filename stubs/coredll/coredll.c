/* Stand-in for Windows CE's coredll.dll, built as libcoredll.so for Mono's DllImport.
 * Serial port: the calls of 013's Lowlevel/Comm.cs. "COMn:" is a TCP link to the simulated
 * reader that the setting COREDLL_COMn names ("port" or "host:port" on this machine).
 * Reads never block: they return what has arrived, as a port with zero read timeouts does.
 * Window messages: RegisterWindowMessage, and the message queue that PostMessage fills and
 * GetMessage drains (the Microsoft.WindowsCE.Forms stand-in's MessageWindow pumps it).
 * CreateProcess starts the named program when this machine has it (found on PATH). */
#include <arpa/inet.h>
#include <netinet/in.h>
#include <netinet/tcp.h>
#include <poll.h>
#include <pthread.h>
#include <spawn.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/ioctl.h>
#include <sys/socket.h>
#include <time.h>
#include <unistd.h>

#define INVALID_HANDLE_VALUE (-1)
#define PURGE_RXCLEAR 8

typedef struct { int allAbove; int cbInQue; int cbOutQue; } COMSTAT;

int CreateFile(const char *name, int access, int share, int security, int disposition, int flags, int tmpl)
{
    int port;
    char key[32], host[64] = "127.0.0.1";
    const char *setting;
    struct sockaddr_in addr;
    int fd, one = 1;

    if (sscanf(name, "COM%d:", &port) != 1) return INVALID_HANDLE_VALUE;
    snprintf(key, sizeof key, "COREDLL_COM%d", port);
    setting = getenv(key);
    if (setting == NULL) return INVALID_HANDLE_VALUE;
    if (strchr(setting, ':') == NULL) port = atoi(setting);
    else if (sscanf(setting, "%63[^:]:%d", host, &port) != 2) return INVALID_HANDLE_VALUE;

    memset(&addr, 0, sizeof addr);
    addr.sin_family = AF_INET;
    addr.sin_port = htons((unsigned short)port);
    if (inet_pton(AF_INET, host, &addr.sin_addr) != 1) return INVALID_HANDLE_VALUE;
    fd = socket(AF_INET, SOCK_STREAM, 0);
    if (fd < 0) return INVALID_HANDLE_VALUE;
    if (connect(fd, (struct sockaddr *)&addr, sizeof addr) != 0) {
        close(fd);
        return INVALID_HANDLE_VALUE;
    }
    setsockopt(fd, IPPROTO_TCP, TCP_NODELAY, &one, sizeof one);
    return fd;
}

int CloseHandle(int handle)
{
    return close(handle) == 0;
}

static int available(int handle)
{
    int n = 0;
    if (ioctl(handle, FIONREAD, &n) != 0) return -1;
    return n;
}

int ReadFile(int handle, unsigned char *buffer, int count, int *read, void *overlapped)
{
    int n = available(handle);
    struct pollfd p = { handle, POLLIN, 0 };
    *read = 0;
    if (n < 0) return 0;
    if (n == 0) {
        /* Nothing queued: a closed link reads as an error, an idle one as no data. */
        if (poll(&p, 1, 0) > 0 && (p.revents & (POLLIN | POLLHUP | POLLERR))) {
            char c;
            if (recv(handle, &c, 1, MSG_PEEK | MSG_DONTWAIT) <= 0) return 0;
        }
        return 1;
    }
    if (n > count) n = count;
    n = (int)recv(handle, buffer, (size_t)n, 0);
    if (n < 0) return 0;
    *read = n;
    return 1;
}

int WriteFile(int handle, const unsigned char *buffer, int count, int *written, void *overlapped)
{
    int n = (int)send(handle, buffer, (size_t)count, MSG_NOSIGNAL);
    *written = n < 0 ? 0 : n;
    return n == count;
}

int ClearCommError(int handle, int *errors, COMSTAT *stat)
{
    int n = available(handle);
    *errors = 0;
    stat->cbInQue = n < 0 ? 0 : n;
    stat->cbOutQue = 0;
    return n >= 0;
}

int PurgeComm(int handle, int flags)
{
    unsigned char drop[256];
    if (flags & PURGE_RXCLEAR)
        while (recv(handle, drop, sizeof drop, MSG_DONTWAIT) > 0) { }
    return 1;
}

/* Line settings and timeouts mean nothing on the TCP link: the device-control block is left as it is. */
int GetCommState(int handle, void *dcb) { return 1; }
int SetCommState(int handle, void *dcb) { return 1; }
int SetupComm(int handle, int inQueue, int outQueue) { return 1; }
int SetCommTimeouts(int handle, void *timeouts) { return 1; }

/* ---------- window messages ---------- */

typedef struct { void *hwnd; unsigned int message; void *wParam; void *lParam; unsigned int time; int x, y; } MSG;
typedef struct node { MSG msg; struct node *next; } node;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t posted = PTHREAD_COND_INITIALIZER;
static node *head, *tail;
static char *names[256];
static int nameCount;

#define WM_QUIT 0x0012

/* Registered ids start at 0xC000, as on Windows; the same name always gives the same id. */
unsigned int RegisterWindowMessage(const unsigned short *name)
{
    char ascii[128];
    int i, id = 0;
    for (i = 0; name[i] && i < 127; i++) ascii[i] = (char)name[i];
    ascii[i] = 0;
    pthread_mutex_lock(&lock);
    for (i = 0; i < nameCount; i++)
        if (strcmp(names[i], ascii) == 0) id = 0xC000 + i;
    if (id == 0 && nameCount < 256) {
        names[nameCount] = strdup(ascii);
        id = 0xC000 + nameCount++;
    }
    pthread_mutex_unlock(&lock);
    return (unsigned int)id;
}

int PostMessage(void *hwnd, unsigned int message, void *wParam, void *lParam)
{
    node *n = calloc(1, sizeof *n);
    if (n == NULL) return 0;
    n->msg.hwnd = hwnd;
    n->msg.message = message;
    n->msg.wParam = wParam;
    n->msg.lParam = lParam;
    pthread_mutex_lock(&lock);
    if (tail) tail->next = n; else head = n;
    tail = n;
    pthread_cond_broadcast(&posted);
    pthread_mutex_unlock(&lock);
    return 1;
}

/* Waits for the next message to hwnd; returns 0 for WM_QUIT, and -1 when none came within
 * 100 ms, so that the caller's thread returns to the runtime now and then (a process that ends
 * does not wait on it). */
int GetMessage(MSG *msg, void *hwnd, unsigned int min, unsigned int max)
{
    node *n, *prev;
    struct timespec until;
    clock_gettime(CLOCK_REALTIME, &until);
    until.tv_nsec += 100000000;
    if (until.tv_nsec >= 1000000000) { until.tv_sec++; until.tv_nsec -= 1000000000; }
    pthread_mutex_lock(&lock);
    for (;;) {
        for (prev = NULL, n = head; n && n->msg.hwnd != hwnd; prev = n, n = n->next) { }
        if (n) break;
        if (pthread_cond_timedwait(&posted, &lock, &until) != 0) {
            pthread_mutex_unlock(&lock);
            return -1;
        }
    }
    if (prev) prev->next = n->next; else head = n->next;
    if (tail == n) tail = prev;
    pthread_mutex_unlock(&lock);
    *msg = n->msg;
    free(n);
    return msg->message != WM_QUIT;
}

/* ---------- processes ---------- */

typedef struct { int process, thread, processId, threadId; } PROCESS_INFORMATION;
extern char **environ;

/* The command line is handed on as one argument; returns 0 when the program cannot start. */
int CreateProcess(const char *image, const char *cmdLine, void *pa, void *ta, int inherit, int flags,
                  void *env, void *dir, unsigned char *si, PROCESS_INFORMATION *pi)
{
    pid_t pid;
    char *argv[3] = { (char *)image, (char *)cmdLine, NULL };
    if (cmdLine == NULL || *cmdLine == 0) argv[1] = NULL;
    if (posix_spawnp(&pid, image, NULL, NULL, argv, environ) != 0) return 0;
    if (pi) {
        pi->process = pi->processId = (int)pid;
        pi->thread = pi->threadId = 0;
    }
    return 1;
}
