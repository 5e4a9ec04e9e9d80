/*
 * Stand-in for the sio7232 serial driver and for the units on the bus behind each port.
 *
 * There is no serial hardware here: every COM port is a simulated bus. The units on COM n are
 * listed in the environment variable SIO7232_PORT<n>, read at every sio_open, as kind:id pairs,
 * e.g. SIO7232_PORT3="IRT:7,IRT:9,LR2:42" (IRT = IR translator, LR2 = line receiver or room
 * amp, RCU = room control unit). A port whose variable is unset does not exist. Each unit
 * answers the lines the host writes with a reply computed from the request and its own state.
 * A request is one line, [@id@[ ]]$WORD[ args]$ and CR LF (@@ or no address: any unit); the
 * reply is #id#!$WORD[ result]$ and CR LF, without #id# when the request had no address, and
 * !$FAIL$ for a request refused. The words are those the program sends: POLL START, POLL ID,
 * POLL SLEEP, POLL DONE, ECHO, ID ?, DEFAULTS, RESET, RS232PATH, CONNECTSTATE OFF, ENDUPLOAD,
 * RCUSTARTUPLOAD, RCUENDUPLOAD, XMLSTART, XML '<line>' $<sum>$, XMLEND, LEARN and SEND. The
 * state lives with the bus, not with the open handle, so it survives the host closing and
 * reopening the port.
 *
 * Exports the sio_* calls the project makes, sio_cnt_irq, and sio_sim_* hooks for tests.
 * Build: gcc -shared -fPIC -O2 -o libsio7232.so sio7232.c -lpthread
 */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define MAXPORT 64
#define MAXUNIT 16
#define QUEUE 8192

typedef struct {
	char kind[4], id[32];	/* ids up to 31 characters: a Vekto product ID is 19 */
	int polling, asleep, receiving, learning, learnAddressed, uploading;
	char *received, *document;	/* the document coming in, the last one completed */
	char injected[128], learned[128], emitted[128];
} unit_t;

typedef struct {
	char *config;
	unit_t unit[MAXUNIT];
	int units, open, code, mode, rate, count, busy;	/* busy: callbacks under way */
	void (*func)(int port);
	char in[QUEUE], out[QUEUE];	/* bytes for the host, bytes from the host */
	int inLength, outLength;
} port_t;

static port_t ports[MAXPORT + 1];
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t changed = PTHREAD_COND_INITIALIZER;
static __thread int inCallback;
static const int rates[17] = { 50, 75, 110, 134, 150, 300, 600, 1200, 1800, 2400, 4800, 7200, 9600,
	19200, 38400, 57600, 115200 };

/* Every exported call runs between enter (lock taken; the port, if it is open) and leave. */
static port_t *enter(int port) {
	pthread_mutex_lock(&lock);
	return port >= 1 && port <= MAXPORT && ports[port].open ? &ports[port] : NULL;
}

static int leave(int result) {
	pthread_mutex_unlock(&lock);
	return result;
}

static unit_t *find(int port, const char *id) {
	int i;
	for (i = 0; port >= 1 && port <= MAXPORT && i < ports[port].units; i++)
		if (!strcasecmp(ports[port].unit[i].id, id))
			return &ports[port].unit[i];
	return NULL;
}

/* Calls the host's callback, no lock held, on a short-lived thread of the driver's own: Mono
 * waits at exit for a native thread that has run managed code until that thread ends. */
static void *callBack(void *argument) {
	int port = (int)(intptr_t)argument;
	port_t *p = &ports[port];
	void (*func)(int);
	pthread_mutex_lock(&lock);
	func = p->open && p->inLength >= p->count ? p->func : NULL;
	pthread_mutex_unlock(&lock);
	inCallback = 1;
	if (func)
		func(port);
	pthread_mutex_lock(&lock);
	p->busy--;
	pthread_cond_broadcast(&changed);
	pthread_mutex_unlock(&lock);
	return NULL;
}

/* Bytes have arrived: once count of them wait, the host hears of it. Called with the lock held. */
static void notify(port_t *p) {
	pthread_t thread;
	if (!p->open || !p->func || p->inLength < p->count
		|| pthread_create(&thread, NULL, callBack, (void *)(intptr_t)(p - ports)))
		return;
	pthread_detach(thread);
	p->busy++;
}

/* Queues one reply line for the host: [#id#]!$body$ CR LF. */
static void reply(port_t *p, unit_t *u, int addressed, const char *body) {
	char line[512];
	int n = snprintf(line, sizeof line, "%s%s%s!$%s$\r\n", addressed ? "#" : "", addressed ? u->id : "",
		addressed ? "#" : "", body);
	if (!p->open || n >= (int)sizeof line || p->inLength + n > QUEUE)
		return;
	memcpy(p->in + p->inLength, line, n);
	p->inLength += n;
	notify(p);
}

static void configure(port_t *p, const char *config) {
	char *copy = strdup(config), *item, *save, *colon;
	int i;
	for (i = 0; i < p->units; i++) {
		free(p->unit[i].received);
		free(p->unit[i].document);
	}
	memset(p->unit, 0, sizeof p->unit);
	p->units = 0;
	free(p->config);
	p->config = strdup(config);
	for (item = strtok_r(copy, ", ", &save); item && p->units < MAXUNIT; item = strtok_r(NULL, ", ", &save)) {
		if (!(colon = strchr(item, ':')) || colon - item > 3)
			continue;
		memcpy(p->unit[p->units].kind, item, colon - item);
		snprintf(p->unit[p->units++].id, sizeof p->unit[0].id, "%s", colon + 1);
	}
	free(copy);
}

/* The translator answers a learn request with the signal it was shown. */
static const char *learnt(unit_t *u, char *out, size_t size) {
	strcpy(u->learned, u->injected);
	u->injected[0] = 0;
	u->learning = 0;
	snprintf(out, size, "LEARN %s", u->learned);
	return out;
}

/* True when the table holds <source id="source" ...> with command="command" inside it. */
static int tableHas(const char *document, const char *source, const char *command) {
	char start[64], wanted[160];
	const char *s, *end;
	snprintf(start, sizeof start, "<source id=\"%s\"", source);
	snprintf(wanted, sizeof wanted, "command=\"%s\"", command);
	if (!document || !(s = strstr(document, start)))
		return 0;
	end = strstr(s, "</source>");
	s = strstr(s, wanted);
	return s && (!end || s < end);
}

/* XML '<line>' $<sum>: the last quote ends the line, which may itself hold quotes and dollars. */
static const char *xmlLine(unit_t *u, char *cmd) {
	char *first = cmd + 5, *last = strrchr(cmd, '\''), *sum, *rest;
	unsigned char *c;
	long total = 0, expected;
	size_t length;
	if (!u->receiving || last < first)
		return "FAIL";
	for (sum = last + 1; *sum == ' '; sum++)
		;
	expected = strtol(sum + 1, &rest, 10);
	for (c = (unsigned char *)first; c < (unsigned char *)last; c++)
		total += *c;
	if (*sum != '$' || rest == sum + 1 || *rest || total != expected)
		return "FAIL";
	length = strlen(u->received);
	u->received = realloc(u->received, length + (last - first) + 2);
	memcpy(u->received + length, first, last - first);
	strcpy(u->received + length + (last - first), "\n");
	return "XML OK";
}

/* SEND <ms> emits the last learned code, unanswered; SEND <source> <command> <action>[ <n>]
 * emits a command of the last table received, or fails if the table has no such command. */
static const char *send(unit_t *u, char *cmd) {
	char source[32], name[100];
	int action, number, fields = sscanf(cmd + 5, "%31s %99s %d %d", source, name, &action, &number);
	if (fields == 1 && u->learned[0])
		strcpy(u->emitted, u->learned);
	if (fields == 1)
		return NULL;
	if (fields < 3 || !tableHas(u->document, source, name))
		return "FAIL";
	strcpy(u->emitted, name);
	return cmd;
}

/* Applies one command to one unit; returns the reply body, or NULL when the unit stays silent. */
static const char *command(unit_t *u, char *cmd, int addressed, char *out, size_t size) {
	if (!strcmp(u->kind, "RCU") && u->uploading && strcmp(cmd, "RCUENDUPLOAD"))
		return NULL;	/* an RCU taking new software hears nothing else */
	if (!strcmp(cmd, "POLL START")) {
		u->polling = 1;
		u->asleep = 0;
	} else if (!strcmp(cmd, "POLL ID")) {
		if (!u->polling || u->asleep)
			return NULL;
		snprintf(out, size, "POLL ID %s", u->id);
		return out;
	} else if (!strcmp(cmd, "POLL SLEEP"))
		u->asleep = 1;
	else if (!strcmp(cmd, "POLL DONE")) {
		u->polling = u->asleep = 0;
		return NULL;
	} else if (!strncmp(cmd, "ECHO ", 5)) {
		snprintf(out, size, "ECHO <%s>", cmd + 5);
		return out;
	} else if (!strcmp(cmd, "ID ?")) {
		if (!strcmp(u->kind, "IRT"))
			return NULL;	/* line receivers and RCUs tell their id */
		snprintf(out, size, "ID %s", u->id);
		return out;
	} else if (!strcmp(cmd, "DEFAULTS")) {
		free(u->document);
		u->document = NULL;
	} else if (!strcmp(cmd, "RESET"))
		u->polling = u->asleep = u->receiving = u->learning = 0;
	else if (!strcmp(cmd, "RCUSTARTUPLOAD") || !strcmp(cmd, "RCUENDUPLOAD")) {
		u->uploading = cmd[3] == 'S';
		return NULL;
	} else if (!strcmp(cmd, "XMLSTART")) {
		free(u->received);
		u->received = strdup("");
		u->receiving = 1;
	} else if (!strncmp(cmd, "XML '", 5))
		return xmlLine(u, cmd);
	else if (!strcmp(cmd, "XMLEND") && u->receiving) {
		free(u->document);
		u->document = u->received;
		u->received = NULL;
		u->receiving = 0;
	} else if (!strcmp(u->kind, "IRT") && !strcmp(cmd, "LEARN")) {
		u->learning = 1;
		u->learnAddressed = addressed;
		return u->injected[0] ? learnt(u, out, size) : NULL;	/* else it waits for a signal */
	} else if (!strcmp(u->kind, "IRT") && !strncmp(cmd, "SEND ", 5))
		return send(u, cmd);
	else if (strcmp(cmd, "RS232PATH") && strcmp(cmd, "CONNECTSTATE OFF") && strcmp(cmd, "ENDUPLOAD")
		&& strcmp(cmd, "XMLEND"))
		return addressed ? "FAIL" : NULL;
	return cmd;	/* the acknowledgement echoes the command */
}

/* One line from the host: [@id@[ ]]$body$. Every unit it reaches acts; the first answer is sent. */
static void busLine(port_t *p, char *line) {
	char *address = NULL, *body = line, *end, text[256], empty[1] = "";
	const char *answer;
	int i, answered = 0;
	if (!line[0])
		return;
	if (line[0] == '@') {
		address = line + 1;
		if (!(body = strchr(address, '@')))
			return;
		*body++ = 0;
		while (*body == ' ')
			body++;
	}
	if (body[0] == '$' && (end = strrchr(body, '$')) > body) {
		*end = 0;
		body++;
	} else
		body = empty;
	for (i = 0; i < p->units; i++) {
		if (address && address[0] && strcasecmp(address, p->unit[i].id))
			continue;
		answer = command(&p->unit[i], body, address != NULL, text, sizeof text);
		if (answer && !answered++)
			reply(p, &p->unit[i], address != NULL, answer);
	}
}

int sio_open(int port) {
	char name[32];
	const char *config;
	port_t *p = &ports[port >= 1 && port <= MAXPORT ? port : 0];
	snprintf(name, sizeof name, "SIO7232_PORT%d", port);
	if (port < 1 || port > MAXPORT || !(config = getenv(name)))
		return -1;
	if (enter(port))
		return leave(-5);
	if (!p->config || strcmp(p->config, config))
		configure(p, config);
	p->open = 1;
	p->func = NULL;
	p->inLength = p->outLength = 0;
	return leave(0);
}

int sio_close(int port) {
	port_t *p = enter(port);
	if (!p)
		return leave(-1);
	p->open = 0;
	p->func = NULL;
	p->inLength = p->outLength = 0;
	/* No callback after close returns, unless the callback itself is closing the port. */
	while (p->busy && !inCallback)
		pthread_cond_wait(&changed, &lock);
	return leave(0);
}

/* Calls func(port) on a driver thread each time bytes arrive and count or more are waiting. */
int sio_cnt_irq(int port, void (*func)(int port), int count) {
	port_t *p = enter(port);
	if (!p || count < 1)
		return leave(p ? -7 : -1);
	p->func = func;
	p->count = count;
	notify(p);
	return leave(0);
}

/* baud is a rate code 0..16; mode holds data bits (bits 0-1), stop bits (bit 2), parity (3-5). */
int sio_ioctl(int port, int baud, int mode) {
	port_t *p = enter(port);
	int parity = (mode >> 3) & 7;
	if (!p || baud < 0 || baud > 16 || (mode & ~0x3F) || (parity && parity % 2 == 0))
		return leave(p ? -7 : -1);
	p->code = baud;
	p->mode = mode;
	p->rate = rates[baud];
	return leave(0);
}

int sio_baud(int port, int speed) {
	port_t *p = enter(port);
	if (!p || speed <= 0)
		return leave(p ? -7 : -1);
	p->rate = speed;
	return leave(0);
}

/* func 0 empties the receive buffer, 1 the send buffer, 2 both. */
int sio_flush(int port, int func) {
	port_t *p = enter(port);
	if (!p || func < 0 || func > 2)
		return leave(p ? -7 : -1);
	p->inLength = func == 1 ? p->inLength : 0;
	p->outLength = func == 0 ? p->outLength : 0;
	return leave(0);
}

int sio_iqueue(int port) {
	port_t *p = enter(port);
	return leave(p ? p->inLength : -1);
}

int sio_read(int port, signed char *buffer, int length) {
	port_t *p = enter(port);
	int n;
	if (!p || length < 0)
		return leave(p ? -7 : -1);
	n = length < p->inLength ? length : p->inLength;
	memcpy(buffer, p->in, n);
	memmove(p->in, p->in + n, p->inLength - n);
	p->inLength -= n;
	return leave(n);
}

/* Takes what fits in the send buffer (a short count means it is full); each complete line goes
 * onto the bus at once. */
int sio_write(int port, signed char *buffer, int length) {
	static char line[QUEUE + 1];
	port_t *p = enter(port);
	char *newline;
	int n, size;
	if (!p || length < 0)
		return leave(p ? -7 : -1);
	n = length < QUEUE - p->outLength ? length : QUEUE - p->outLength;
	memcpy(p->out + p->outLength, buffer, n);
	p->outLength += n;
	while ((newline = memchr(p->out, '\n', p->outLength))) {
		size = newline - p->out;
		memcpy(line, p->out, size);
		line[size && line[size - 1] == '\r' ? size - 1 : size] = 0;
		memmove(p->out, newline + 1, p->outLength - size - 1);
		p->outLength -= size + 1;
		busLine(p, line);
	}
	return leave(n);
}

/* Test hooks. The text ones copy NUL-terminated and return the full length, -1 for no such unit. */
static int copyOut(unit_t *u, const char *text, char *buffer, int length) {
	if (u && length > 0)
		snprintf(buffer, length, "%s", text ? text : "");
	return leave(!u ? -1 : text ? (int)strlen(text) : 0);
}

/* The last XML document unit <id> on COM <port> received completely, one line per line sent. */
int sio_sim_xml(int port, const char *id, char *buffer, int length) {
	unit_t *u = (enter(port), find(port, id));
	return copyOut(u, u ? u->document : NULL, buffer, length);
}

/* What IR translator <id> last emitted: a learned code (SEND <ms>) or a table command's id. */
int sio_sim_emitted(int port, const char *id, char *buffer, int length) {
	unit_t *u = (enter(port), find(port, id));
	return copyOut(u, u ? u->emitted : NULL, buffer, length);
}

/* Shows IR translator <id> a signal; it answers a pending LEARN at once, or else the next one. */
int sio_sim_ir(int port, const char *id, const char *code) {
	unit_t *u = (enter(port), find(port, id));
	char text[256];
	if (!u || strcmp(u->kind, "IRT"))
		return leave(-1);
	snprintf(u->injected, sizeof u->injected, "%s", code);
	if (u->learning)
		reply(&ports[port], u, u->learnAddressed, learnt(u, text, sizeof text));
	return leave(0);
}

/* The last line settings of COM <port>: rate code, mode bits, rate in bit/s. Returns 1 while the
 * port is open, 0 once it is closed, -1 if it was never opened. */
int sio_sim_line(int port, int *code, int *mode, int *rate) {
	port_t *p = &ports[port >= 1 && port <= MAXPORT ? port : 0];
	enter(port);
	if (!p->config)
		return leave(-1);
	*code = p->code;
	*mode = p->mode;
	*rate = p->rate;
	return leave(p->open);
}
