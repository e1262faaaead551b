/*
 * Stand-in for the card terminal and its vendor library D10.dll; it is not the real device or
 * driver. It exports the D10 functions that PelviNix calls (Device/D10Wrapper.cs) and simulates
 * the terminal: TLV frames, answers carrying their fields in the encodings the program reads back,
 * the batch kept in $D10_DIR/d10_batch.txt so runs see each other, slips and end-of-day reports
 * written to $D10_DIR/d10_printer.txt (D10_DIR defaults to the working folder).
 * D10_RESPONSE_CODE: the bank's two-character answer (default 00).
 * D10_CANCEL=1: the cardholder cancels a payment on the terminal.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#pragma pack(push, 1)
typedef struct
{
    unsigned int len;
    unsigned char *data;
} LvData;
#pragma pack(pop)

typedef struct
{
    int tag;
    unsigned int len;
    unsigned char data[1024];
} Message;

typedef struct
{
    long seq, stan, amount, ins, ref;
    int type;
} Trx;

enum
{
    PAY_REQ = 0xFF8A72, SAVE_REQ = 0xFF8A7B, PRINTOUT_REQ = 0xFF8A7E, COPY_PRINT_REQ = 0xFF8A74,
    BATCH_CLOSE_REQ = 0xFF8A75, ANSWER_OFFSET = 0x400,
    SEQ_NO = 0xDF8208, MERCHANT_ID = 0xDFEE08, TERMINAL_ID = 0xDFEE09, RESP_CODE = 0xDFEE26,
    REF_NO = 0xDFEE30, AUTH_CODE = 0xDFEE1D, AMOUNT = 0xDFEE0E, INS_COUNT = 0xDFEE13,
    BATCH_NO = 0xDFEE0A, STAN_NO = 0xDFEE0B, TRX_DATE = 0xDFEE11, TRX_TIME = 0xDFEE12,
    CARD_NO = 0xDFEE10, TRX_TYPE = 0xDFEE02, STATUS = 0xDFEE29,
    SALE = 0x01, INSTALMENT_SALE = 0x02, CANCEL = 0x30, MAX_TRX = 1000
};

static Message last[16];   /* the last message sent or received, one per tag */
static Message answer;     /* the terminal's answer, waiting for D10_GETRequestMessage */
static int answer_waits, answer_rc;
static char connection_type;
static unsigned int ack_timeout, msg_timeout;

static long batch_no, next_seq, next_stan;
static Trx batch[MAX_TRX], pending;
static int count;

void D10_Serial_Set_Params(const char *port, unsigned int baud, char parity, char bits, char stop) {}
void D10_Set_Connection_Type(char type) { connection_type = type; }
char D10_Get_Connection_Type(void) { return connection_type; }
void D10_SetAckDurationTimes(unsigned int timeout) { ack_timeout = timeout; }
void D10_SetMsgDurationTimes(unsigned int timeout) { msg_timeout = timeout; }
int D10_CommsOpen(void) { return 1; }
int D10_CommsClose(void) { return 1; }
int D10_SendByte(unsigned char value, unsigned int len) { return 1; }

void D10_GetDurationTimes(unsigned int *ack, unsigned int *msg)
{
    *ack = ack_timeout;
    *msg = msg_timeout;
}

static Message *last_with(int tag)
{
    int i;
    for (i = 0; i < 15 && last[i].tag != tag && last[i].tag != 0; i++) {}
    last[i].tag = tag;
    return &last[i];
}

static void remember(int tag, const unsigned char *msg, unsigned int len)
{
    Message *m = last_with(tag);
    memcpy(m->data, msg, len);
    m->len = len;
}

/* Writes the tag in 3 bytes, or 2 where it fits; returns the count. */
static unsigned int put_tag(unsigned char *p, int tag)
{
    unsigned int n = 0;
    if (tag > 0xFFFF)
        p[n++] = (unsigned char) (tag >> 16);
    p[n++] = (unsigned char) (tag >> 8);
    p[n++] = (unsigned char) tag;
    return n;
}

/* Reads a BER tag (more bytes follow a first byte ending in 1F, and each byte with its top bit). */
static unsigned int read_tag(const unsigned char *p, int *tag)
{
    unsigned int n = 1;
    *tag = p[0];
    if ((p[0] & 0x1F) == 0x1F)
        do *tag = (*tag << 8) | p[n]; while (p[n++] & 0x80);
    return n;
}

/* Wraps the frame in buf as tag, length, data; returns the message length. */
static unsigned int wrap(unsigned char *buf, int tag, unsigned int len)
{
    unsigned int head = (tag > 0xFFFF ? 3 : 2) + 1;
    memmove(buf + head, buf, len);
    put_tag(buf, tag);
    buf[head - 1] = (unsigned char) len;
    return head + len;
}

int D10TlvAppendData(int tag, int len, unsigned char *value, LvData *frame)
{
    unsigned char *p = frame->data + frame->len;
    unsigned int n = put_tag(p, tag);
    p[n++] = (unsigned char) len;
    memcpy(p + n, value, len);
    frame->len += n + len;
    return 1;
}

int D10_Prepare_Msg(int tag, LvData *frame)
{
    Message *m;
    if (frame->len == 0)
    {
        m = last_with(tag);
        memcpy(frame->data, m->data, m->len);
        frame->len = m->len;
        return m->len > 0;
    }
    frame->len = wrap(frame->data, tag, frame->len);
    remember(tag, frame->data, frame->len);
    return 1;
}

/* The value of the last element with tag among the frame's elements, or NULL. */
static const unsigned char *find(const unsigned char *frame, unsigned int len, int tag, unsigned int *size)
{
    const unsigned char *found = NULL;
    unsigned int i = 0, n;
    int t;
    while (i < len)
    {
        i += read_tag(frame + i, &t);
        n = frame[i++];
        if (t == tag)
        {
            found = frame + i;
            *size = n;
        }
        i += n;
    }
    return found;
}

/* A packed BCD field read as a number; 0 where the tag is missing. */
static long bcd_field(const unsigned char *frame, unsigned int len, int tag)
{
    unsigned int size = 0, i;
    const unsigned char *v = find(frame, len, tag, &size);
    long value = 0;
    for (i = 0; v && i < size; i++)
        value = value * 100 + (v[i] >> 4) * 10 + (v[i] & 0x0F);
    return value;
}

static void add(int tag, const void *value, unsigned int size)
{
    unsigned char *p = answer.data + answer.len;
    unsigned int n = put_tag(p, tag);
    p[n++] = (unsigned char) size;
    memcpy(p + n, value, size);
    answer.len += n + size;
}

static void add_text(int tag, const char *text) { add(tag, text, (unsigned int) strlen(text)); }

static void add_bcd(int tag, long value, unsigned int size)
{
    unsigned char v[8];
    int i;
    for (i = (int) size - 1; i >= 0; i--, value /= 100)
        v[i] = (unsigned char) ((value % 100 / 10) << 4 | value % 10);
    add(tag, v, size);
}

static void add_status(int status) { add_bcd(STATUS, status, 2); }

static const char *file_in_dir(const char *name)
{
    static char path[4096];
    const char *dir = getenv("D10_DIR");
    snprintf(path, sizeof path, "%s/%s", dir && *dir ? dir : ".", name);
    return path;
}

/* The batch file: batch no, next seq no, next STAN, then one line per saved transaction. */
static void load(void)
{
    FILE *f = fopen(file_in_dir("d10_batch.txt"), "r");
    Trx *t = batch;
    batch_no = next_seq = next_stan = 1;
    count = 0;
    if (!f)
        return;
    if (fscanf(f, "%ld %ld %ld", &batch_no, &next_seq, &next_stan) == 3)
        while (count < MAX_TRX &&
               fscanf(f, "%ld %ld %d %ld %ld %ld", &t->seq, &t->stan, &t->type, &t->amount, &t->ins, &t->ref) == 6)
            t = &batch[++count];
    fclose(f);
}

static void store(void)
{
    FILE *f = fopen(file_in_dir("d10_batch.txt"), "w");
    int i;
    if (!f)
        return;
    fprintf(f, "%ld %ld %ld\n", batch_no, next_seq, next_stan);
    for (i = 0; i < count; i++)
        fprintf(f, "%ld %ld %d %ld %ld %ld\n", batch[i].seq, batch[i].stan, batch[i].type, batch[i].amount,
                batch[i].ins, batch[i].ref);
    fclose(f);
}

static Trx *in_batch(long seq)
{
    int i;
    for (i = 0; i < count; i++)
        if (batch[i].seq == seq)
            return &batch[i];
    return NULL;
}

/* A sale that is in the batch and not yet cancelled. */
static int cancellable(long seq)
{
    Trx *sale = in_batch(seq);
    int i;
    if (!sale || sale->type == CANCEL)
        return 0;
    for (i = 0; i < count; i++)
        if (batch[i].type == CANCEL && batch[i].ref == seq)
            return 0;
    return 1;
}

static void pay(const unsigned char *frame, unsigned int len)
{
    const char *code = getenv("D10_RESPONSE_CODE");
    const char *cancel = getenv("D10_CANCEL");
    unsigned int size = 0;
    const unsigned char *type = find(frame, len, TRX_TYPE, &size);
    unsigned char type_byte = type ? *type : 0;
    char auth[8];
    time_t now = time(NULL);
    struct tm *tm = localtime(&now);
    Trx t = {0};

    t.type = type_byte;
    t.amount = bcd_field(frame, len, AMOUNT);
    t.ins = bcd_field(frame, len, INS_COUNT);
    t.ref = bcd_field(frame, len, SEQ_NO);
    add(TRX_TYPE, &type_byte, 1);
    if (cancel && strcmp(cancel, "1") == 0)
    {
        answer_rc = 4;
        add_status(50);
        return;
    }
    load();
    if (t.type == CANCEL && !cancellable(t.ref))
    {
        add_status(40);
        return;
    }
    t.seq = next_seq++;
    t.stan = next_stan++;
    store();
    pending = t;
    snprintf(auth, sizeof auth, "A%05ld", t.stan % 100000);
    add_bcd(SEQ_NO, t.seq, 3);
    add_text(MERCHANT_ID, "000000012345678");
    add_text(TERMINAL_ID, "PX000001");
    add_text(AUTH_CODE, auth);
    add_bcd(REF_NO, batch_no * 1000000 + t.stan, 6);
    add_text(CARD_NO, "454360******1234");
    add_bcd(BATCH_NO, batch_no, 3);
    add_bcd(STAN_NO, t.stan, 3);
    if (t.type == INSTALMENT_SALE)
        add_bcd(INS_COUNT, t.ins, 1);
    add_bcd(TRX_DATE, (tm->tm_year % 100) * 10000L + (tm->tm_mon + 1) * 100 + tm->tm_mday, 3);
    add_bcd(TRX_TIME, tm->tm_hour * 10000L + tm->tm_min * 100 + tm->tm_sec, 3);
    add_bcd(AMOUNT, t.amount, 6);
    add_text(RESP_CODE, code && strlen(code) == 2 ? code : "00");
    add_status(0);
}

/* The save puts the transaction named by its seq no, answered last, into the batch. */
static void save(const unsigned char *frame, unsigned int len)
{
    long seq = bcd_field(frame, len, SEQ_NO);
    load();
    if (seq == 0 || seq != pending.seq || count == MAX_TRX)
    {
        add_status(41);
        return;
    }
    batch[count++] = pending;
    pending.seq = 0;
    store();
    add_status(0);
}

static void print_amount(FILE *f, const char *label, long amount)
{
    fprintf(f, "%s: %ld,%02ld TL\n", label, amount / 100, amount % 100);
}

static void print_slip(const unsigned char *frame, unsigned int len, int copy)
{
    Trx *t;
    FILE *f;
    load();
    t = in_batch(bcd_field(frame, len, SEQ_NO));
    if (!t || !(f = fopen(file_in_dir("d10_printer.txt"), "a")))
    {
        add_status(40);
        return;
    }
    if (copy)
        fprintf(f, "EK NUSHA\n");
    fprintf(f, "%s\n", t->type == CANCEL ? "IPTAL" : t->type == INSTALMENT_SALE ? "TAKSITLI SATIS" : "SATIS");
    fprintf(f, "SEQ NO: %06ld BATCH: %06ld STAN: %06ld\n", t->seq, batch_no, t->stan);
    if (t->type == INSTALMENT_SALE)
        fprintf(f, "TAKSIT: %ld\n", t->ins);
    if (t->type == CANCEL)
        fprintf(f, "IPTAL EDILEN SEQ NO: %06ld\n", t->ref);
    print_amount(f, "TUTAR", t->amount);
    fprintf(f, "--------\n");
    fclose(f);
    add_bcd(SEQ_NO, t->seq, 3);
    add_status(0);
}

/* End of day: the report of the batch, then the next batch. */
static void batch_close(void)
{
    long total = 0;
    int i;
    FILE *f;
    load();
    for (i = 0; i < count; i++)
        if (batch[i].type != CANCEL && cancellable(batch[i].seq))
            total += batch[i].amount;
    if (!(f = fopen(file_in_dir("d10_printer.txt"), "a")))
    {
        add_status(21);
        return;
    }
    fprintf(f, "GUN SONU RAPORU\nBATCH: %06ld\nISLEM SAYISI: %d\n", batch_no, count);
    print_amount(f, "TOPLAM", total);
    fprintf(f, "--------\n");
    fclose(f);
    add_bcd(BATCH_NO, batch_no, 3);
    batch_no++;
    count = 0;
    store();
    add_status(0);
}

int D10_SendReceiveMessage(unsigned char *msg, unsigned int len)
{
    int tag;
    unsigned int n = read_tag(msg, &tag);
    const unsigned char *frame = msg + n + 1;
    unsigned int size = msg[n];

    answer.tag = tag + ANSWER_OFFSET;
    answer.len = 0;
    answer_rc = 1;
    switch (tag)
    {
        case PAY_REQ: pay(frame, size); break;
        case SAVE_REQ: save(frame, size); break;
        case PRINTOUT_REQ: print_slip(frame, size, 0); break;
        case COPY_PRINT_REQ: print_slip(frame, size, 1); break;
        case BATCH_CLOSE_REQ: batch_close(); break;
        default: add_status(0); break;
    }
    answer_waits = 1;
    return 6;
}

int D10_GETRequestMessage(unsigned int *mainTag, LvData *data, char *serialNo)
{
    unsigned char msg[sizeof answer.data];
    if (!answer_waits)
        return 0;
    answer_waits = 0;
    *mainTag = (unsigned int) answer.tag;
    memcpy(data->data, answer.data, answer.len);
    data->len = answer.len;
    strcpy(serialNo, "PX000001");
    memcpy(msg, answer.data, answer.len);
    remember(answer.tag, msg, wrap(msg, answer.tag, answer.len));
    return answer_rc;
}
