/* Stand-in for the native caption-hub client library "caption-ai-client": an in-process hub keyed by its loopback URL. */
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef void (*event_cb)(const char *event_name, const char *data);
typedef void (*connected_cb)(const char *nsp);
typedef void (*disconnected_cb)(int type, const char *detail);
typedef void (*connect_error_cb)(const char *json_result);

enum { OK = 0, ERR_UNREACHABLE = -1, ERR_UNAUTHORIZED = -2, ERR_NOT_CONNECTED = -3, ERR_NO_ROOM = -4, ERR_INVALID = -5,
       ERR_BUFFER = -6, ERR_MEETING = -7 };
enum { MAX_EVENTS = 16, MAX_ACCOUNTS = 64, MAX_TOKENS = 4096, MAX_PENDING = 256, S = 256 };

typedef struct client {
    struct hub *hub;
    int connected, in_room, caption_on, mic_on, cloud_ss, stt_on;
    long audio_bytes;
    char uid[S], name[S], auth_type[64], room[S], locale[64];
    char *cloud_config, *cloud_status;
    struct { char name[64]; event_cb cb; } events[MAX_EVENTS];
    connected_cb on_connected;
    disconnected_cb on_disconnected;
    connect_error_cb on_connect_error;
    struct client *next;
} client;

typedef struct meeting {
    char room[S], starter[S];
    char *config;
    struct meeting *next;
} meeting;

typedef struct hub {
    char url[S];
    struct { char uid[S], token[S]; } accounts[MAX_ACCOUNTS];
    int account_count;
    client *clients;
    meeting *meetings;
    struct hub *next;
} hub;

/* A notification gathered under the lock and delivered after it is released. */
typedef struct { event_cb cb; char event[64]; char *data; } pending;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static hub *hubs;
static char azure_tokens[MAX_TOKENS][64];
static char azure_token_owner[MAX_TOKENS][64];
static int azure_token_count;
static pending queue[MAX_PENDING];
static int queued;

static char *dup_str(const char *s) { return strdup(s ? s : ""); }

static int is_loopback(const char *url)
{
    const char *host = strstr(url ? url : "", "://");
    if (!host) return 0;
    host += 3;
    return !strncmp(host, "127.0.0.1", 9) || !strncmp(host, "localhost", 9) || !strncmp(host, "[::1]", 5);
}

static hub *find_hub(const char *url, int create)
{
    for (hub *h = hubs; h; h = h->next)
        if (!strcmp(h->url, url)) return h;
    if (!create) return NULL;
    hub *h = calloc(1, sizeof(hub));
    snprintf(h->url, S, "%s", url);
    h->next = hubs;
    hubs = h;
    return h;
}

static void enqueue(client *c, const char *event, const char *data)
{
    for (int i = 0; i < MAX_EVENTS; i++)
        if (c->events[i].cb && !strcmp(c->events[i].name, event) && queued < MAX_PENDING)
        {
            queue[queued].cb = c->events[i].cb;
            snprintf(queue[queued].event, 64, "%s", event);
            queue[queued++].data = dup_str(data);
        }
}

/* Releases the lock, then hands the gathered notifications to the registered callbacks. */
static void unlock_and_deliver(void)
{
    pending batch[MAX_PENDING];
    int n = queued;
    memcpy(batch, queue, sizeof(pending) * n);
    queued = 0;
    pthread_mutex_unlock(&lock);
    for (int i = 0; i < n; i++)
    {
        batch[i].cb(batch[i].event, batch[i].data);
        free(batch[i].data);
    }
}

static int room_caption_status(hub *h, const char *room)
{
    for (client *m = h->clients; m; m = m->next)
        if (m->in_room && m->caption_on && !strcmp(m->room, room)) return 1;
    return 0;
}

static void room_locales(hub *h, const char *room, char *out, size_t size)
{
    size_t len = snprintf(out, size, "[");
    for (client *m = h->clients; m; m = m->next)
    {
        if (!m->in_room || !m->caption_on || strcmp(m->room, room)) continue;
        char quoted[80];
        snprintf(quoted, sizeof quoted, "\"%s\"", m->locale);
        if (strstr(out, quoted)) continue;
        len += snprintf(out + len, size - len, "%s%s", len > 1 ? "," : "", quoted);
    }
    snprintf(out + len, size - len, "]");
}

/* The hub's cloud speech service runs for a member while the room wants captions and the member's mic is on. */
static void update_cloud_stt(client *c)
{
    int on = c->cloud_ss && c->in_room && c->mic_on && room_caption_status(c->hub, c->room);
    if (on != c->stt_on)
    {
        c->stt_on = on;
        enqueue(c, "notifySpeechServiceStatus", on ? "1" : "0");
    }
}

/* Tells every member of the room its caption status and wanted locales after a member's captions changed. */
static void room_changed(hub *h, const char *room, int old_status, const char *old_locales)
{
    char status[4], locales[1024];
    snprintf(status, sizeof status, "%d", room_caption_status(h, room));
    room_locales(h, room, locales, sizeof locales);
    for (client *m = h->clients; m; m = m->next)
    {
        if (!m->in_room || strcmp(m->room, room)) continue;
        if (atoi(status) != old_status) enqueue(m, "notifyCaptionStatus", status);
        if (strcmp(locales, old_locales)) enqueue(m, "notifyLocales", locales);
        update_cloud_stt(m);
    }
}

static void notify_meeting(hub *h, const char *room, int status, int reason)
{
    char data[64];
    snprintf(data, sizeof data, "{\"status\":%d,\"reason\":%d}", status, reason);
    for (client *m = h->clients; m; m = m->next)
        if (m->in_room && !strcmp(m->room, room)) enqueue(m, "notifyMeetingStatus", data);
}

static meeting **find_meeting(hub *h, const char *room)
{
    meeting **p = &h->meetings;
    while (*p && strcmp((*p)->room, room)) p = &(*p)->next;
    return p;
}

static void end_meeting(meeting **p)
{
    meeting *m = *p;
    *p = m->next;
    free(m->config);
    free(m);
}

static int write_result(char *buffer, int length, const char *json)
{
    if ((int)strlen(json) >= length) return ERR_BUFFER;
    strcpy(buffer, json);
    return OK;
}

static int leave_room(client *c)
{
    if (!c->in_room) return ERR_NO_ROOM;
    char room[S], locales[1024];
    snprintf(room, S, "%s", c->room);
    int old_status = room_caption_status(c->hub, room);
    room_locales(c->hub, room, locales, sizeof locales);
    c->in_room = 0;
    update_cloud_stt(c);
    room_changed(c->hub, room, old_status, locales);
    return OK;
}

/* ---- the client library's functions ---- */

void *CAC_createCaptionAIClient(void) { return calloc(1, sizeof(client)); }

void CAC_setOnConnectedCb(client *c, connected_cb cb) { c->on_connected = cb; }
void CAC_setOnDisonnectedCb(client *c, disconnected_cb cb) { c->on_disconnected = cb; }
void CAC_setOnConnectErrorCb(client *c, connect_error_cb cb) { c->on_connect_error = cb; }
int CAC_azureTokenLength(void) { return 512; }
int CAC_captionStatusLength(void) { return 128; }

int CAC_connect(client *c, const char *server_url, const char *uid, const char *name, const char *auth_key,
                const char *auth_value, const char *auth_type, int attempts, unsigned delay_ms)
{
    char reason[S + 64] = "";
    int res = OK;
    pthread_mutex_lock(&lock);
    hub *h = is_loopback(server_url) ? find_hub(server_url, 1) : NULL;
    if (!h)
    {
        res = ERR_UNREACHABLE;
        snprintf(reason, sizeof reason, "%s is not reachable (the hub stand-in serves loopback addresses only)", server_url);
    }
    else
    {
        res = ERR_UNAUTHORIZED;
        snprintf(reason, sizeof reason, "%s not accepted for %s", auth_key, uid);
        for (int i = 0; i < h->account_count; i++)
            if (!strcmp(auth_key, "viveToken") && !strcmp(h->accounts[i].uid, uid) && !strcmp(h->accounts[i].token, auth_value))
                res = OK;
    }
    if (res == OK)
    {
        client *m = h->clients;
        while (m && m != c) m = m->next;
        if (!m && !c->hub)
        {
            c->next = h->clients;
            h->clients = c;
        }
        c->hub = h;
        c->connected = 1;
        snprintf(c->uid, S, "%s", uid);
        snprintf(c->name, S, "%s", name);
        snprintf(c->auth_type, 64, "%s", auth_type);
    }
    pthread_mutex_unlock(&lock);
    if (res == OK && c->on_connected) c->on_connected("/");
    if (res != OK && c->on_connect_error)
    {
        char json[sizeof reason + 64];
        snprintf(json, sizeof json, "{\"code\":%d,\"reason\":\"%s\",\"result\":\"\"}", res, reason);
        c->on_connect_error(json);
    }
    return res;
}

int CAC_isConnected(client *c) { return c->connected; }

void CAC_registerEventCb(client *c, const char *event_name, event_cb cb)
{
    pthread_mutex_lock(&lock);
    for (int i = 0; i < MAX_EVENTS; i++)
        if (!c->events[i].cb || !strcmp(c->events[i].name, event_name))
        {
            snprintf(c->events[i].name, 64, "%s", event_name);
            c->events[i].cb = cb;
            break;
        }
    pthread_mutex_unlock(&lock);
}

void CAC_unregisterEventCb(client *c, const char *event_name)
{
    pthread_mutex_lock(&lock);
    for (int i = 0; i < MAX_EVENTS; i++)
        if (c->events[i].cb && !strcmp(c->events[i].name, event_name)) c->events[i].cb = NULL;
    pthread_mutex_unlock(&lock);
}

int CAC_joinRoom(client *c, const char *rid)
{
    pthread_mutex_lock(&lock);
    if (!c->connected)
    {
        pthread_mutex_unlock(&lock);
        return ERR_NOT_CONNECTED;
    }
    if (c->in_room) leave_room(c);
    char locales[1024];
    int old_status = room_caption_status(c->hub, rid);
    room_locales(c->hub, rid, locales, sizeof locales);
    snprintf(c->room, S, "%s", rid);
    c->in_room = 1;
    room_changed(c->hub, rid, old_status, locales);
    unlock_and_deliver();
    return OK;
}

int CAC_leaveRoom(client *c)
{
    pthread_mutex_lock(&lock);
    int res = leave_room(c);
    unlock_and_deliver();
    return res;
}

static int set_caption(client *c, int on, const char *locale)
{
    pthread_mutex_lock(&lock);
    if (!c->in_room)
    {
        pthread_mutex_unlock(&lock);
        return ERR_NO_ROOM;
    }
    char locales[1024];
    int old_status = room_caption_status(c->hub, c->room);
    room_locales(c->hub, c->room, locales, sizeof locales);
    c->caption_on = on;
    if (locale) snprintf(c->locale, 64, "%s", locale);
    room_changed(c->hub, c->room, old_status, locales);
    unlock_and_deliver();
    return OK;
}

int CAC_enableCaption(client *c, const char *locale) { return set_caption(c, 1, locale); }
int CAC_disableCaption(client *c) { return set_caption(c, 0, NULL); }
int CAC_changeLocale(client *c, const char *locale) { return set_caption(c, c->caption_on, locale); }

int CAC_sendMyCaption(client *c, const char *json_caption)
{
    pthread_mutex_lock(&lock);
    if (!c->in_room)
    {
        pthread_mutex_unlock(&lock);
        return ERR_NO_ROOM;
    }
    for (client *m = c->hub->clients; m; m = m->next)
        if (m->in_room && m->caption_on && !strcmp(m->room, c->room)) enqueue(m, "notifyCaption", json_caption);
    unlock_and_deliver();
    return OK;
}

int CAC_getCaptionStatus(client *c, char *buffer, int length)
{
    char json[128];
    pthread_mutex_lock(&lock);
    int res = c->in_room ? OK : ERR_NO_ROOM;
    if (res == OK)
    {
        snprintf(json, sizeof json, "{\"code\":0,\"reason\":\"\",\"result\":\"%d\"}", room_caption_status(c->hub, c->room));
        res = write_result(buffer, length, json);
    }
    pthread_mutex_unlock(&lock);
    return res;
}

int CAC_getLocales(client *c, char *buffer, int length)
{
    char locales[1024], json[1100];
    pthread_mutex_lock(&lock);
    int res = c->in_room ? OK : ERR_NO_ROOM;
    if (res == OK)
    {
        room_locales(c->hub, c->room, locales, sizeof locales);
        snprintf(json, sizeof json, "{\"code\":0,\"reason\":\"\",\"result\":%s}", locales);
        res = write_result(buffer, length, json);
    }
    pthread_mutex_unlock(&lock);
    return res;
}

/* The hub keeps no caption history: captions are delivered live only. */
int CAC_getHistory(client *c, char *buffer, int length)
{
    return write_result(buffer, length, "{\"code\":0,\"reason\":\"\",\"result\":[]}");
}

/* Issues a speech-service token to a connected (viveToken-checked) client; the speech stand-in accepts only these. */
int CAC_requestAzureToken(client *c, char *buffer, int length)
{
    pthread_mutex_lock(&lock);
    int res = c->connected ? OK : ERR_NOT_CONNECTED;
    if (res == OK && azure_token_count == MAX_TOKENS) res = ERR_INVALID;
    if (res == OK)
    {
        unsigned char raw[16];
        FILE *f = fopen("/dev/urandom", "rb");
        if (!f || fread(raw, 1, sizeof raw, f) != sizeof raw) res = ERR_INVALID;
        if (f) fclose(f);
        char *token = azure_tokens[azure_token_count];
        for (int i = 0; res == OK && i < 16; i++) sprintf(token + 2 * i, "%02x", raw[i]);
        char json[256];
        snprintf(json, sizeof json, "{\"code\":0,\"reason\":\"\",\"result\":[\"%s\",\"local\"]}", token);
        if (res == OK) res = write_result(buffer, length, json);
        if (res == OK) snprintf(azure_token_owner[azure_token_count++], 64, "%s", c->uid);
    }
    pthread_mutex_unlock(&lock);
    return res;
}

static int meeting_call(client *c, const char *json, int start)
{
    pthread_mutex_lock(&lock);
    int res = !c->in_room ? ERR_NO_ROOM : !strstr(json ? json : "", "\"userList\":[\"") ? ERR_INVALID : OK;
    meeting **p = res == OK ? find_meeting(c->hub, c->room) : NULL;
    if (res == OK && (start ? *p != NULL : *p == NULL)) res = ERR_MEETING;
    if (res == OK && start)
    {
        meeting *m = calloc(1, sizeof(meeting));
        snprintf(m->room, S, "%s", c->room);
        snprintf(m->starter, S, "%s", c->uid);
        m->config = dup_str(json);
        *p = m;
        notify_meeting(c->hub, c->room, 1, 0);
    }
    else if (res == OK)
    {
        end_meeting(p);
        notify_meeting(c->hub, c->room, 2, 0);
    }
    unlock_and_deliver();
    return res;
}

int CAC_startMeeting(client *c, const char *json) { return meeting_call(c, json, 1); }
int CAC_stopMeeting(client *c, const char *json) { return meeting_call(c, json, 0); }

int CAC_setCloudSSConfig(client *c, const char *json)
{
    pthread_mutex_lock(&lock);
    free(c->cloud_config);
    c->cloud_config = dup_str(json);
    c->cloud_ss = strstr(c->cloud_config, "\"cloudSS\":true") != NULL;
    update_cloud_stt(c);
    unlock_and_deliver();
    return OK;
}

int CAC_updateCloudSSStatus(client *c, const char *json)
{
    pthread_mutex_lock(&lock);
    free(c->cloud_status);
    c->cloud_status = dup_str(json);
    c->mic_on = strstr(c->cloud_status, "\"micStatus\":1") != NULL;
    update_cloud_stt(c);
    unlock_and_deliver();
    return OK;
}

/* Audio for the hub's cloud speech service: counted while that service runs for the client (it recognizes nothing here). */
int CAC_sendAudioData(client *c, const char *json)
{
    const char *data = strstr(json ? json : "", "\"data\":\"");
    if (!data) return ERR_INVALID;
    pthread_mutex_lock(&lock);
    int res = c->stt_on ? OK : ERR_INVALID;
    if (res == OK) c->audio_bytes += (long)(strcspn(data + 8, "\"") / 4 * 3);
    pthread_mutex_unlock(&lock);
    return res;
}

void CAC_releaseCaptionAIClient(client *c)
{
    pthread_mutex_lock(&lock);
    if (c->in_room) leave_room(c);
    if (c->hub)
    {
        client **p = &c->hub->clients;
        while (*p && *p != c) p = &(*p)->next;
        if (*p) *p = c->next;
    }
    free(c->cloud_config);
    free(c->cloud_status);
    free(c);
    unlock_and_deliver();
}

/* ---- the hub's own admin side (accounts, session expiry), used by the start and the tests ---- */

int CAH_registerViveToken(const char *server_url, const char *uid, const char *token)
{
    pthread_mutex_lock(&lock);
    hub *h = is_loopback(server_url) ? find_hub(server_url, 1) : NULL;
    int res = !h ? ERR_UNREACHABLE : h->account_count == MAX_ACCOUNTS ? ERR_INVALID : OK;
    if (res == OK)
    {
        snprintf(h->accounts[h->account_count].uid, S, "%s", uid);
        snprintf(h->accounts[h->account_count++].token, S, "%s", token);
    }
    pthread_mutex_unlock(&lock);
    return res;
}

/* The session of uid expires: its viveToken and speech tokens stop working, meetings it started end with
   SESSION_EXPIRED, and its clients are disconnected. */
int CAH_expireSession(const char *server_url, const char *uid)
{
    disconnected_cb dropped[MAX_PENDING];
    int drop_count = 0;
    pthread_mutex_lock(&lock);
    hub *h = find_hub(server_url, 0);
    if (!h)
    {
        pthread_mutex_unlock(&lock);
        return ERR_UNREACHABLE;
    }
    for (int i = 0; i < h->account_count; i++)
        if (!strcmp(h->accounts[i].uid, uid)) h->accounts[i].token[0] = '\0';
    for (int i = 0; i < azure_token_count; i++)
        if (!strcmp(azure_token_owner[i], uid)) azure_tokens[i][0] = '\0';
    for (meeting **p = &h->meetings; *p;)
    {
        if (strcmp((*p)->starter, uid))
        {
            p = &(*p)->next;
            continue;
        }
        notify_meeting(h, (*p)->room, 2, 1);
        end_meeting(p);
    }
    for (client *m = h->clients; m; m = m->next)
    {
        if (strcmp(m->uid, uid) || !m->connected) continue;
        if (m->in_room) leave_room(m);
        m->connected = 0;
        if (m->on_disconnected && drop_count < MAX_PENDING) dropped[drop_count++] = m->on_disconnected;
    }
    unlock_and_deliver();
    for (int i = 0; i < drop_count; i++) dropped[i](1, "session expired");
    return OK;
}

/* Used by the Microsoft.CognitiveServices.Speech stand-in: 1 when the hub issued this credential and it still holds. */
int CAH_isAzureTokenValid(const char *token)
{
    int valid = 0;
    pthread_mutex_lock(&lock);
    for (int i = 0; token && *token && i < azure_token_count; i++)
        if (!strcmp(azure_tokens[i], token)) valid = 1;
    pthread_mutex_unlock(&lock);
    return valid;
}

/* What the hub's cloud speech service holds for a member: {"config":...,"status":...,"stt":0|1,"audioBytes":N}. */
int CAH_getCloudSS(const char *server_url, const char *uid, char *buffer, int length)
{
    pthread_mutex_lock(&lock);
    hub *h = find_hub(server_url, 0);
    int res = ERR_INVALID;
    for (client *m = h ? h->clients : NULL; m; m = m->next)
    {
        if (strcmp(m->uid, uid)) continue;
        size_t size = strlen(m->cloud_config ? m->cloud_config : "") + strlen(m->cloud_status ? m->cloud_status : "") + 96;
        char *json = malloc(size);
        snprintf(json, size, "{\"config\":%s,\"status\":%s,\"stt\":%d,\"audioBytes\":%ld}",
                 m->cloud_config ? m->cloud_config : "null", m->cloud_status ? m->cloud_status : "null", m->stt_on, m->audio_bytes);
        res = write_result(buffer, length, json);
        free(json);
        break;
    }
    pthread_mutex_unlock(&lock);
    return res;
}
