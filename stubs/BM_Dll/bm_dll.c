/* Stand-in for the Baracoda Bluetooth stack's BM_Dll.dll, built as libBM_Dll.so: the NET_ entry
 * points 016's wrapper declares and 013 calls. The radio is TCP on this machine: the setting
 * BM_DLL_READERS lists the simulated readers in range, as "address=host:port" (or
 * "address=port") separated by commas, address as 00:11:22:33:44:55. An inquiry asks each one its
 * name and a connection checks the PIN against the reader's own (its GET_NAME and GET_PIN
 * commands). Stack events are posted as the registered BM_ window messages to the window
 * NET_Init names, through the coredll stand-in's queue. */
#include <arpa/inet.h>
#include <netinet/in.h>
#include <netinet/tcp.h>
#include <poll.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/ioctl.h>
#include <sys/socket.h>
#include <unistd.h>

unsigned int RegisterWindowMessage(const unsigned short *name);
int PostMessage(void *hwnd, unsigned int message, void *wParam, void *lParam);

#define MAX_READERS 16
#define GET_PIN 0x41
#define GET_NAME 0x43

typedef struct { unsigned char bda[6]; char host[64]; int port; char name[256]; int found; int bonded; char pin[17]; } reader;

static reader readers[MAX_READERS];
static int readerCount;
static void *window;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static int linkFd = -1, connecting, autoconnect, searching;
static unsigned char peer[6];
static char peerPin[17];

static void post(const char *name)
{
    unsigned short wide[64];
    int i;
    for (i = 0; name[i] && i < 63; i++) wide[i] = (unsigned char)name[i];
    wide[i] = 0;
    PostMessage(window, RegisterWindowMessage(wide), 0, 0);
}

static void narrow(const unsigned short *wide, char *out, int size)
{
    int i;
    for (i = 0; wide && wide[i] && i < size - 1; i++) out[i] = (char)wide[i];
    out[i] = 0;
}

static void loadReaders(void)
{
    const char *setting = getenv("BM_DLL_READERS");
    char entry[128];
    unsigned int b[6];
    int n, used;
    readerCount = 0;
    while (setting && *setting && readerCount < MAX_READERS) {
        reader *r = &readers[readerCount];
        if (sscanf(setting, "%127[^,]%n", entry, &used) != 1) break;
        setting += used + (setting[used] == ',');
        memset(r, 0, sizeof *r);
        strcpy(r->host, "127.0.0.1");
        if (sscanf(entry, "%x:%x:%x:%x:%x:%x=%n", &b[0], &b[1], &b[2], &b[3], &b[4], &b[5], &n) != 6) continue;
        if (strchr(entry + n, ':')) sscanf(entry + n, "%63[^:]:%d", r->host, &r->port);
        else r->port = atoi(entry + n);
        for (n = 0; n < 6; n++) r->bda[n] = (unsigned char)b[n];
        readerCount++;
    }
}

static reader *find(const unsigned char *bda)
{
    int i;
    for (i = 0; i < readerCount; i++)
        if (memcmp(readers[i].bda, bda, 6) == 0) return &readers[i];
    return NULL;
}

static int dial(reader *r)
{
    struct sockaddr_in addr;
    int fd = socket(AF_INET, SOCK_STREAM, 0), one = 1;
    memset(&addr, 0, sizeof addr);
    addr.sin_family = AF_INET;
    addr.sin_port = htons((unsigned short)r->port);
    if (fd < 0) return -1;
    if (inet_pton(AF_INET, r->host, &addr.sin_addr) != 1 || connect(fd, (struct sockaddr *)&addr, sizeof addr) != 0) {
        close(fd);
        return -1;
    }
    setsockopt(fd, IPPROTO_TCP, TCP_NODELAY, &one, sizeof one);
    return fd;
}

/* Sends a command with no payload and reads its reply's payload as text; -1 when no reply. */
static int ask(int fd, unsigned char cmd, char *text, int size)
{
    unsigned char frame[4] = { cmd, 0, 0, cmd }, reply[300];
    struct pollfd p = { fd, POLLIN, 0 };
    int got = 0, len;
    if (send(fd, frame, 4, MSG_NOSIGNAL) != 4) return -1;
    while (got < 3 || got < 4 + ((reply[1] << 8) | reply[2])) {
        if (poll(&p, 1, 1000) <= 0) return -1;
        len = (int)recv(fd, reply + got, sizeof reply - got, 0);
        if (len <= 0) return -1;
        got += len;
    }
    len = (reply[1] << 8) | reply[2];
    if (reply[0] != cmd || len >= size) return -1;
    memcpy(text, reply + 3, len);
    text[len] = 0;
    return len;
}

/* Opens a linkFd to a reader whose PIN is pin; the linkFd is returned, or -1. */
static int pair(reader *r, const char *pin)
{
    char readerPin[32];
    int fd = dial(r);
    if (fd < 0) return -1;
    if (ask(fd, GET_PIN, readerPin, sizeof readerPin) < 0 || strcmp(readerPin, pin) != 0) {
        close(fd);
        return -1;
    }
    return fd;
}

int NET_Init(int hWnd)
{
    window = (void *)(long)hWnd;
    loadReaders();
    post("BM_STACK_UP");
    return 0;
}

int NET_Clean(void)
{
    return 0;
}

int NET_Bond(unsigned char *bda, const unsigned short *pin)
{
    char p[17];
    reader *r = find(bda);
    int fd;
    narrow(pin, p, sizeof p);
    if (r == NULL || (fd = pair(r, p)) < 0) return 0;
    close(fd);
    r->bonded = 1;
    strcpy(r->pin, p);
    return 1;
}

int NET_UnBond(unsigned char *bda)
{
    reader *r = find(bda);
    if (r == NULL || !r->bonded) return 0;
    r->bonded = 0;
    return 1;
}

static void *inquiry(void *unused)
{
    int i, fd;
    for (i = 0; i < readerCount && searching; i++) {
        fd = dial(&readers[i]);
        readers[i].found = fd >= 0 && ask(fd, GET_NAME, readers[i].name, sizeof readers[i].name) >= 0;
        if (fd >= 0) close(fd);
    }
    searching = 0;
    post("BM_INQUIRY_COMPLETE");
    return NULL;
}

int NET_StartFindDevices(int flush, unsigned char *cod)
{
    pthread_t t;
    int i;
    if (searching) return 0;
    for (i = 0; i < readerCount; i++) readers[i].found = 0;
    searching = 1;
    post("BM_INQUIRY_STARTED");
    if (pthread_create(&t, NULL, inquiry, NULL) != 0) return 0;
    pthread_detach(t);
    return 1;
}

void NET_StopFindDevices(void)
{
    searching = 0;
}

int NET_GetInquiryCount(void)
{
    int i, n = 0;
    for (i = 0; i < readerCount; i++) n += readers[i].found;
    return n;
}

/* The id-th reader the last inquiry found. */
int NET_GetNext(int id, unsigned char *name, unsigned char *bda, unsigned char *cl)
{
    int i;
    for (i = 0; i < readerCount; i++) {
        if (!readers[i].found || id-- > 0) continue;
        if (name) strcpy((char *)name, readers[i].name);
        if (bda) memcpy(bda, readers[i].bda, 6);
        return 0;
    }
    return 1;
}

static void *connectPeer(void *unused)
{
    reader *r;
    int fd;
    pthread_mutex_lock(&lock);
    r = find(peer);
    pthread_mutex_unlock(&lock);
    fd = r ? pair(r, peerPin) : -1;
    pthread_mutex_lock(&lock);
    connecting = 0;
    linkFd = fd;
    pthread_mutex_unlock(&lock);
    post(fd >= 0 ? "BM_DEVICE_CONNECTED" : "BM_DEVICE_DISCONNECTED");
    return NULL;
}

static int startConnect(void)
{
    pthread_t t;
    if (linkFd >= 0 || connecting) return 1;
    connecting = 1;
    post("BM_DEVICE_CONNECTING");
    if (pthread_create(&t, NULL, connectPeer, NULL) != 0) {
        connecting = 0;
        return 1;
    }
    pthread_detach(t);
    return 0;
}

int NET_ConnectByAddr(unsigned char *bda, const unsigned short *pin, unsigned char scn)
{
    int ret;
    if (find(bda) == NULL) return 1;
    pthread_mutex_lock(&lock);
    memcpy(peer, bda, 6);
    narrow(pin, peerPin, sizeof peerPin);
    ret = startConnect();
    pthread_mutex_unlock(&lock);
    return ret;
}

/* Ends the linkFd; the reader going away or a local disconnect both report BM_DEVICE_DISCONNECTED. */
static void drop(void)
{
    if (linkFd < 0) return;
    close(linkFd);
    linkFd = -1;
    post("BM_DEVICE_DISCONNECTED");
}

int NET_Disconnect(void)
{
    pthread_mutex_lock(&lock);
    drop();
    pthread_mutex_unlock(&lock);
    return 0;
}

/* The peer that auto-connect connects to, with the PIN of its bond. */
int NET_SetPeerAddr(unsigned char *bda)
{
    reader *r = find(bda);
    if (r == NULL) return 1;
    pthread_mutex_lock(&lock);
    memcpy(peer, bda, 6);
    strcpy(peerPin, r->pin);
    pthread_mutex_unlock(&lock);
    return 0;
}

static void *autoconnectLoop(void *unused)
{
    while (autoconnect) {
        pthread_mutex_lock(&lock);
        if (find(peer)) startConnect();
        pthread_mutex_unlock(&lock);
        sleep(1);
    }
    return NULL;
}

int NET_Autoconnect(int op)
{
    pthread_t t;
    int was = autoconnect;
    autoconnect = op;
    if (op && !was && pthread_create(&t, NULL, autoconnectLoop, NULL) == 0) pthread_detach(t);
    return 0;
}

void NET_StopReading(void)
{
}

/* Bytes queued on the linkFd; a linkFd the reader closed is dropped here. */
static int queued(void)
{
    int n = 0;
    char c;
    if (linkFd < 0) return 0;
    if (ioctl(linkFd, FIONREAD, &n) != 0) n = 0;
    if (n == 0 && recv(linkFd, &c, 1, MSG_PEEK | MSG_DONTWAIT) == 0) drop();
    return n;
}

unsigned int NET_GetReadBufferLen(void)
{
    int n;
    pthread_mutex_lock(&lock);
    n = queued();
    pthread_mutex_unlock(&lock);
    return (unsigned int)n;
}

int NET_RawRead(unsigned char *buffer, unsigned int size, unsigned int *read, unsigned int tmo)
{
    unsigned int waited;
    int n = 0;
    *read = 0;
    for (waited = 0;; waited += 10) {
        pthread_mutex_lock(&lock);
        if (queued() > 0) n = (int)recv(linkFd, buffer, size, MSG_DONTWAIT);
        pthread_mutex_unlock(&lock);
        if (n > 0 || waited >= tmo || linkFd < 0) break;
        usleep(10000);
    }
    if (n > 0) *read = (unsigned int)n;
    return 0;
}

int NET_RawWrite(unsigned char *buffer, unsigned short size)
{
    int n = -1;
    pthread_mutex_lock(&lock);
    if (linkFd >= 0) n = (int)send(linkFd, buffer, size, MSG_NOSIGNAL);
    pthread_mutex_unlock(&lock);
    return n == size ? 0 : 1;
}

void NET_CleanBuffer(void)
{
    unsigned char junk[256];
    pthread_mutex_lock(&lock);
    while (linkFd >= 0 && recv(linkFd, junk, sizeof junk, MSG_DONTWAIT) > 0) { }
    pthread_mutex_unlock(&lock);
}
