/* Stand-in for the kernel32/advapi32 calls the 005_NamedPipes transport makes (Windows only),
 * so the transport runs under Mono on Linux: named pipes become Unix domain sockets under /tmp,
 * events are condition variables, overlapped reads run on threads, RegisterWaitForSingleObject
 * waits on a thread and calls back, processes are started by the runtime (ProcessStarter.cs).
 * Only the calls the transport makes, with the behaviour it relies on. Objects are never freed
 * (closing releases the socket only). */
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <stdio.h>
#include <errno.h>
#include <unistd.h>
#include <time.h>
#include <sys/socket.h>
#include <sys/stat.h>
#include <sys/un.h>
#include <signal.h>

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_BROKEN_PIPE 109
#define ERROR_IO_INCOMPLETE 996
#define ERROR_IO_PENDING 997
#define PENDING 0x103
#define STILL_ACTIVE 259

typedef struct { uintptr_t Internal, InternalHigh; uint32_t Offset, OffsetHigh; void *hEvent; } OVERLAPPED;
typedef void (*WaitCallback)(void *ctx, unsigned char timedOut);

enum { T_EVENT = 1, T_PIPE, T_WAIT, T_PROCESS };
typedef struct Obj {
  int type, closed;
  /* event */ int signaled, manual;
  /* pipe */ int fd, listen_fd, accepting; char path[108];
  /* wait */ struct Obj *target; WaitCallback cb; void *ctx; unsigned ms; int once;
  /* process */ int pid;
} Obj;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t cond = PTHREAD_COND_INITIALIZER;
static __thread uint32_t last_error;

static void *to_handle(Obj *o) { return o; }
static Obj *obj(void *h) { return (Obj *)h; }
static Obj *new_obj(int type) { Obj *o = calloc(1, sizeof(Obj)); o->type = type; o->fd = o->listen_fd = -1; return o; }

uint32_t GetLastError(void) { return last_error; }

static int pipe_path(const char *name, char *out) {
  const char *p = strrchr(name, '\\');
  if (!p || strncasecmp(name, "\\\\.\\pipe\\", 9) != 0) return 0;
  snprintf(out, 108, "/tmp/k32pipe-%s", p + 1);
  return 1;
}

/* events */
void *CreateEvent(void *sa, int manual, int initial, const char *name) {
  Obj *e = new_obj(T_EVENT); e->manual = manual; e->signaled = initial; return to_handle(e);
}
static void signal_event(Obj *e) { if (e) { e->signaled = 1; pthread_cond_broadcast(&cond); } }
int SetEvent(void *h) { pthread_mutex_lock(&lock); signal_event(obj(h)); pthread_mutex_unlock(&lock); return 1; }

static int wait_locked(Obj *target, Obj *w, unsigned ms) {
  struct timespec ts; clock_gettime(CLOCK_REALTIME, &ts);
  ts.tv_sec += ms / 1000; ts.tv_nsec += (long)(ms % 1000) * 1000000L;
  if (ts.tv_nsec >= 1000000000L) { ts.tv_sec++; ts.tv_nsec -= 1000000000L; }
  while (!target->signaled && !(w && w->closed)) {
    if (ms == 0xffffffffu) pthread_cond_wait(&cond, &lock);
    else if (pthread_cond_timedwait(&cond, &lock, &ts) == ETIMEDOUT) return 0;
  }
  if (target->signaled && !target->manual) target->signaled = 0;
  return target->signaled || target->manual ? 1 : 1;
}
uint32_t WaitForSingleObjectEx(void *h, uint32_t ms, int alertable) {
  pthread_mutex_lock(&lock); int ok = wait_locked(obj(h), NULL, ms); pthread_mutex_unlock(&lock);
  return ok ? 0 : 258;
}

static void *wait_thread(void *arg) {
  Obj *w = arg;
  for (;;) {
    pthread_mutex_lock(&lock);
    int ok = wait_locked(w->target, w, w->ms);
    int cancelled = w->closed;
    pthread_mutex_unlock(&lock);
    if (cancelled) return NULL;
    w->cb(w->ctx, ok ? 0 : 1);
    if (w->once) return NULL;
  }
}
int RegisterWaitForSingleObject(void **out, void *h, WaitCallback cb, void *ctx, uint32_t ms, uint32_t flags) {
  Obj *w = new_obj(T_WAIT); w->target = obj(h); w->cb = cb; w->ctx = ctx; w->ms = ms; w->once = (flags & 8) != 0;
  pthread_t t; pthread_create(&t, NULL, wait_thread, w); pthread_detach(t);
  *out = to_handle(w); return 1;
}
int UnregisterWait(void *h) {
  pthread_mutex_lock(&lock); obj(h)->closed = 1; pthread_cond_broadcast(&cond); pthread_mutex_unlock(&lock); return 1;
}

/* pipes */
static Obj *servers[256]; /* instances, so a client open can complete one nobody accepts on */
/* listening sockets by path, so later instances accept on the first one's socket */
static struct { char path[108]; int fd; } listeners[64];
static int shared_listen_fd(const char *path) {
  for (int i = 0; i < 64; i++) if (listeners[i].fd > 0 && strcmp(listeners[i].path, path) == 0) return listeners[i].fd;
  return -1;
}
static void remember_listener(Obj *p) {
  for (int i = 0; i < 64; i++) if (listeners[i].fd <= 0) { strcpy(listeners[i].path, p->path); listeners[i].fd = p->listen_fd; return; }
}

void *CreateNamedPipe(const char *name, uint32_t openMode, uint32_t pipeMode, uint32_t maxInst, uint32_t outSize, uint32_t inSize, uint32_t timeout, void *sa) {
  Obj *p = new_obj(T_PIPE);
  if (!pipe_path(name, p->path)) { last_error = 123; return (void *)-1; }
  pthread_mutex_lock(&lock);
  if (shared_listen_fd(p->path) < 0) { /* first instance creates the listening socket */
    unlink(p->path);
    int s = socket(AF_UNIX, SOCK_STREAM, 0);
    struct sockaddr_un a = { .sun_family = AF_UNIX }; strcpy(a.sun_path, p->path);
    if (bind(s, (struct sockaddr *)&a, sizeof a) != 0 || listen(s, 16) != 0) { close(s); pthread_mutex_unlock(&lock); last_error = 231; return (void *)-1; }
    p->listen_fd = s;
    remember_listener(p);
  } else {
    p->listen_fd = -2; /* shares the socket of the first instance */
  }
  for (int i = 0; i < 256; i++) if (!servers[i]) { servers[i] = p; break; }
  pthread_mutex_unlock(&lock);
  return to_handle(p);
}

typedef struct { Obj *p; OVERLAPPED *ov; int lfd; } AcceptJob;
static void *accept_thread(void *arg) {
  AcceptJob *j = arg;
  int fd = accept(j->lfd, NULL, NULL);
  pthread_mutex_lock(&lock);
  if (!j->p->closed) {
    j->p->fd = fd;
    j->ov->Internal = fd >= 0 ? 0 : ERROR_BROKEN_PIPE; j->ov->InternalHigh = 0;
    signal_event(obj(j->ov->hEvent));
  } else if (fd >= 0) close(fd);
  pthread_mutex_unlock(&lock);
  free(j); return NULL;
}

int ConnectNamedPipe(void *h, OVERLAPPED *ov) {
  Obj *p = obj(h);
  int lfd = p->listen_fd >= 0 ? p->listen_fd : shared_listen_fd(p->path);
  if (lfd < 0) { last_error = ERROR_BROKEN_PIPE; return 0; }
  pthread_mutex_lock(&lock);
  if (ov) { ov->Internal = PENDING; if (ov->hEvent) obj(ov->hEvent)->signaled = 0; }
  pthread_mutex_unlock(&lock);
  p->accepting = 1;
  AcceptJob *j = malloc(sizeof *j); j->p = p; j->ov = ov; j->lfd = lfd;
  pthread_t t; pthread_create(&t, NULL, accept_thread, j); pthread_detach(t);
  last_error = ERROR_IO_PENDING; return 0;
}

int WaitNamedPipe(const char *name, uint32_t timeout) {
  char path[108]; struct stat st;
  if (pipe_path(name, path) && stat(path, &st) == 0 && S_ISSOCK(st.st_mode)) return 1;
  last_error = ERROR_FILE_NOT_FOUND; return 0;
}

void *CreateFile(const char *name, uint32_t access, uint32_t share, void *sa, uint32_t disp, uint32_t flags, void *tmpl) {
  Obj *p = new_obj(T_PIPE);
  if (!pipe_path(name, p->path)) { last_error = ERROR_FILE_NOT_FOUND; return (void *)-1; }
  int s = socket(AF_UNIX, SOCK_STREAM, 0);
  struct sockaddr_un a = { .sun_family = AF_UNIX }; strcpy(a.sun_path, p->path);
  if (connect(s, (struct sockaddr *)&a, sizeof a) != 0) { close(s); last_error = ERROR_FILE_NOT_FOUND; return (void *)-1; }
  p->fd = s;
  /* as on Windows, opening the client end connects an instance nobody waits on at once */
  pthread_mutex_lock(&lock);
  for (int i = 0; i < 256; i++) {
    Obj *o = servers[i];
    if (o && !o->closed && o->fd < 0 && !o->accepting && strcmp(o->path, p->path) == 0) {
      o->fd = accept(o->listen_fd >= 0 ? o->listen_fd : shared_listen_fd(o->path), NULL, NULL);
      break;
    }
  }
  pthread_mutex_unlock(&lock);
  return to_handle(p);
}

typedef struct { Obj *p; OVERLAPPED *ov; void *buf; uint32_t n; } ReadJob;
static void *read_thread(void *arg) {
  ReadJob *j = arg; char *tmp = malloc(j->n);
  ssize_t r = recv(j->p->fd, tmp, j->n, 0);
  pthread_mutex_lock(&lock);
  if (!j->p->closed && j->p->fd >= 0) {
    if (r > 0) { memcpy(j->buf, tmp, r); j->ov->Internal = 0; j->ov->InternalHigh = r; }
    else j->ov->Internal = ERROR_BROKEN_PIPE;
    signal_event(obj(j->ov->hEvent));
  }
  pthread_mutex_unlock(&lock);
  free(tmp); free(j); return NULL;
}
int ReadFile(void *h, void *buf, uint32_t n, uint32_t *read, OVERLAPPED *ov) {
  Obj *p = obj(h);
  if (p->fd < 0) { last_error = 233; return 0; }
  pthread_mutex_lock(&lock); ov->Internal = PENDING; if (ov->hEvent) obj(ov->hEvent)->signaled = 0; pthread_mutex_unlock(&lock);
  ReadJob *j = malloc(sizeof *j); j->p = p; j->ov = ov; j->buf = buf; j->n = n;
  pthread_t t; pthread_create(&t, NULL, read_thread, j); pthread_detach(t);
  last_error = ERROR_IO_PENDING; return 0;
}
int WriteFile(void *h, const char *buf, uint32_t n, uint32_t *written, OVERLAPPED *ov) {
  Obj *p = obj(h); uint32_t done = 0;
  while (done < n) {
    ssize_t w = p->fd < 0 ? -1 : send(p->fd, buf + done, n - done, MSG_NOSIGNAL);
    if (w <= 0) { last_error = 232; return 0; }
    done += w;
  }
  *written = n;
  if (ov) { pthread_mutex_lock(&lock); ov->Internal = 0; ov->InternalHigh = n; signal_event(obj(ov->hEvent)); pthread_mutex_unlock(&lock); }
  return 1;
}
int GetOverlappedResult(void *h, OVERLAPPED *ov, uint32_t *n, int wait) {
  pthread_mutex_lock(&lock);
  while (wait && ov->Internal == PENDING) pthread_cond_wait(&cond, &lock);
  uintptr_t st = ov->Internal; *n = (uint32_t)ov->InternalHigh;
  pthread_mutex_unlock(&lock);
  if (st == PENDING) { last_error = ERROR_IO_INCOMPLETE; return 0; }
  if (st != 0) { last_error = (uint32_t)st; return 0; }
  return 1;
}
int PeekNamedPipe(void *h, void *b, uint32_t s, uint32_t *r, uint32_t *t, uint32_t *l) { return 0; }
int DisconnectNamedPipe(void *h) {
  Obj *p = obj(h);
  pthread_mutex_lock(&lock);
  if (p->fd >= 0) { shutdown(p->fd, SHUT_RDWR); close(p->fd); p->fd = -1; }
  pthread_mutex_unlock(&lock);
  return 1;
}
int CloseHandle(void *h) {
  Obj *o = obj(h);
  if (!o) { last_error = 6; return 0; }
  pthread_mutex_lock(&lock);
  o->closed = 1;
  if (o->type == T_PIPE && o->fd >= 0) { shutdown(o->fd, SHUT_RDWR); close(o->fd); o->fd = -1; }
  if (o->type == T_PIPE && o->listen_fd >= 0) { /* kept open for the other instances */ }
  pthread_cond_broadcast(&cond);
  pthread_mutex_unlock(&lock);
  return 1;
}
int SetHandleInformation(void *h, uint32_t mask, uint32_t flags) { return 1; }
void *LocalFree(void *m) { free(m); return NULL; }
int ConvertStringSecurityDescriptorToSecurityDescriptor(const char *s, uint32_t rev, void **sd, void *size) { *sd = malloc(1); return 1; }

/* processes */
typedef struct {
  int32_t Size; const char *Reserved, *Desktop, *Title;
  uint32_t X, Y, Width, Height, CharWidth, CharHeight, Fill, Flags;
  int16_t ShowWindow, ReservedSize; void *ReservedData; void *StdInput, *StdOutput, *StdError;
} STARTUPINFO;
typedef struct { void *Process, *Thread; int32_t ProcessId, ThreadId; } PROCESS_INFO;

/* The child is started by the runtime itself (ProcessStarter.cs in Kernel32Native.dll, found in the
 * application base), because Mono reports Exited and ExitCode only for processes it started.
 * These are the runtime's exported embedding calls. */
extern void *mono_domain_get(void);
extern void *mono_assembly_name_new(const char *name);
extern void *mono_assembly_load(void *aname, const char *basedir, int *status);
extern void *mono_assembly_get_image(void *assembly);
extern void *mono_class_from_name(void *image, const char *ns, const char *name);
extern void *mono_class_get_method_from_name(void *klass, const char *name, int argc);
extern void *mono_string_new(void *domain, const char *text);
extern void *mono_runtime_invoke(void *method, void *obj, void **params, void **exc);
extern void *mono_object_unbox(void *obj);
extern void *mono_threads_enter_gc_unsafe_region(void **stackdata);
extern void mono_threads_exit_gc_unsafe_region(void *cookie, void **stackdata);

/* Calls ProcessStarter.method; strings[i] non-null makes args[i] a managed string. Called inside a
 * P/Invoke, so the thread first leaves the runtime's blocking state. */
static int call_starter(const char *method, int argc, void **args, const char **strings) {
  static void *klass;
  void *stackdata[4], *cookie = mono_threads_enter_gc_unsafe_region(stackdata);
  int result = -1;
  if (!klass) {
    int status;
    void *a = mono_assembly_load(mono_assembly_name_new("Kernel32Native"), NULL, &status);
    if (a) klass = mono_class_from_name(mono_assembly_get_image(a), "Kernel32Native", "ProcessStarter");
  }
  if (klass) {
    void *exc = NULL;
    for (int i = 0; i < argc; i++) if (strings && strings[i]) args[i] = mono_string_new(mono_domain_get(), strings[i]);
    void *r = mono_runtime_invoke(mono_class_get_method_from_name(klass, method, argc), NULL, args, &exc);
    if (!exc && r) result = *(int32_t *)mono_object_unbox(r);
  }
  mono_threads_exit_gc_unsafe_region(cookie, stackdata);
  return result;
}

int CreateProcess(const char *app, const char *cmd, void *pa, void *ta, int inherit, uint32_t flags, void *env, const char *dir, STARTUPINFO *si, PROCESS_INFO *pi) {
  intptr_t in = si->StdInput ? obj(si->StdInput)->fd : 0, out = si->StdOutput ? obj(si->StdOutput)->fd : 1, err = si->StdError ? obj(si->StdError)->fd : 2;
  void *args[] = { NULL, NULL, &in, &out, &err };
  const char *strings[] = { cmd, dir, NULL, NULL, NULL };
  int pid = call_starter("Start", 5, args, strings);
  if (pid <= 0) { last_error = 2; return 0; }
  Obj *p = new_obj(T_PROCESS); p->pid = pid;
  pi->Process = to_handle(p); pi->Thread = to_handle(new_obj(T_PROCESS)); pi->ProcessId = pid; pi->ThreadId = 0;
  return 1;
}
int GetExitCodeProcess(void *h, uint32_t *code) {
  int32_t pid = obj(h)->pid; void *args[] = { &pid };
  int r = call_starter("ExitCode", 1, args, NULL);
  if (r == -1) { last_error = 6; return 0; }
  *code = (uint32_t)r; return 1;
}
int TerminateProcess(void *h, uint32_t code) { kill(obj(h)->pid, 9); return 1; }
