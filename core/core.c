/*
 * LORLENO.Core: the product's native core, bound by src/Common/Core.cs.
 * Version, hardware id, licence check, and the creation, update and clearing of the master
 * catalog and of books on a SQL Server through FreeTDS db-lib.
 *
 * Every entry point returns a C long (64 bits, as C#'s long) status: 0 on success or one of
 * the negative CORE_E* values below. Strings arrive as UTF-8 char* (default marshalling);
 * GetVersion and GetHardwareID write at most 16 characters plus the terminator, which fits
 * even a StringBuilder of default capacity.
 *
 * The E forms take the data source as a connection string writes it ("host", "host,port",
 * "host:port", "tcp:" allowed; port 1433 by default; ".", "(local)" and localhost are 127.0.0.1),
 * the SQL login and its password. The L and P forms stand for the local server reached with
 * Windows authentication, which Linux lacks: they take the server and login from the
 * environment variables LORLENO_SERVER (default 127.0.0.1), LORLENO_USER and LORLENO_PASSWORD.
 *
 * Data/master.sql and Data/book.sql are read from the Data folder beside this library.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <ctype.h>
#include <unistd.h>
#include <sybfront.h>
#include <sybdb.h>

#define CORE_VERSION "1.0.0"
#define MASTER_CATALOG "lorleno"

#define CORE_OK 0
#define CORE_EARG -1       /* a missing argument or an invalid catalog name */
#define CORE_EINIT -2      /* db-lib could not start, or out of memory */
#define CORE_ECONNECT -3   /* the server cannot be reached */
#define CORE_ELOGIN -4     /* the server refused the login */
#define CORE_EEXISTS -5    /* Create: the catalog exists already */
#define CORE_EMISSING -6   /* Update, Clear: the catalog does not exist */
#define CORE_EDATAFILE -7  /* Data/master.sql or Data/book.sql cannot be read */
#define CORE_ESQL -8       /* a statement failed on the server */
#define CORE_ESETTINGS -9  /* L and P forms: LORLENO_USER is not set */
#define CORE_ELICENSE -10  /* GetLicense: the licence is refused */
#define CORE_EHARDWARE -11 /* GetHardwareID: no id of this machine found */

static __thread int login_failed; /* a login refusal was reported while connecting */
static __thread int sql_failed;   /* a statement failed in the current batch */

static int on_error(DBPROCESS *dbp, int severity, int dberr, int oserr, char *dberrstr, char *oserrstr)
{
    if (dberr == SYBEPWD)
        login_failed = 1;
    return INT_CANCEL;
}

static int on_message(DBPROCESS *dbp, DBINT msgno, int msgstate, int severity, char *msgtext,
                      char *srvname, char *procname, int line)
{
    if (msgno == 18456)
        login_failed = 1;
    if (severity > 10)
        sql_failed = 1;
    return 0;
}

static int started;

static int start(void)
{
    if (!started)
    {
        if (dbinit() == FAIL)
            return 0;
        dberrhandle(on_error);
        dbmsghandle(on_message);
        dbsetlogintime(10);
        started = 1;
    }
    return 1;
}

/* Writes text into the buffer the caller sized. */
static long put_text(char *buf, const char *text)
{
    if (!buf)
        return CORE_EARG;
    strcpy(buf, text);
    return CORE_OK;
}

long GetVersion(char *version)
{
    return put_text(version, CORE_VERSION);
}

/* 16 hex digits: a 64-bit FNV-1a hash of the machine id, so the id itself is not handed out. */
long GetHardwareID(char *id)
{
    static const char *files[] = { "/etc/machine-id", "/var/lib/dbus/machine-id" };
    char text[256] = "";
    size_t i, n = 0;
    for (i = 0; i < 2 && n == 0; i++)
    {
        FILE *f = fopen(files[i], "r");
        if (f)
        {
            n = fread(text, 1, sizeof text - 1, f);
            fclose(f);
        }
        while (n > 0 && isspace((unsigned char)text[n - 1]))
            n--;
    }
    if (n == 0 && gethostname(text, sizeof text - 1) == 0)
        n = strlen(text);
    if (n == 0)
        return CORE_EHARDWARE;
    unsigned long long h = 14695981039346656037ULL;
    const char *salt = "LORLENO:";
    for (i = 0; salt[i]; i++)
        h = (h ^ (unsigned char)salt[i]) * 1099511628211ULL;
    for (i = 0; i < n; i++)
        h = (h ^ (unsigned char)text[i]) * 1099511628211ULL;
    char hex[17];
    snprintf(hex, sizeof hex, "%016llX", h);
    return put_text(id, hex);
}

/* No key is made for this product and none is accepted. */
long GetLicense(const char *license)
{
    return CORE_ELICENSE;
}

/* A catalog or table name sent without brackets: letters, digits, '_' (not first), UTF-8. */
static int valid_name(const char *s)
{
    size_t i, n = s ? strlen(s) : 0;
    if (n == 0 || n > 128 || isdigit((unsigned char)s[0]))
        return 0;
    for (i = 0; i < n; i++)
    {
        unsigned char c = (unsigned char)s[i];
        if (!(c >= 0x80 || isalnum(c) || c == '_'))
            return 0;
    }
    return 1;
}

/* Whole content of Data/<name> beside this library, or NULL. */
static char *read_data(const char *name)
{
    Dl_info info;
    char path[4096];
    if (!dladdr((void *)read_data, &info) || !info.dli_fname)
        return NULL;
    const char *slash = strrchr(info.dli_fname, '/');
    int dir = slash ? (int)(slash - info.dli_fname) : 1;
    snprintf(path, sizeof path, "%.*s/Data/%s", dir, slash ? info.dli_fname : ".", name);
    FILE *f = fopen(path, "rb");
    if (!f)
        return NULL;
    char *text = NULL;
    size_t size = 0, n;
    char chunk[8192];
    while ((n = fread(chunk, 1, sizeof chunk, f)) > 0)
    {
        char *more = realloc(text, size + n + 1);
        if (!more)
        {
            free(text);
            fclose(f);
            return NULL;
        }
        text = more;
        memcpy(text + size, chunk, n);
        size += n;
    }
    fclose(f);
    if (!text && !(text = malloc(1)))
        return NULL;
    text[size] = 0;
    return text;
}

/* Copies s[0..n) without surrounding white space. */
static void trim_copy(char *out, size_t size, const char *s, size_t n)
{
    while (n > 0 && isspace((unsigned char)*s))
        s++, n--;
    while (n > 0 && isspace((unsigned char)s[n - 1]))
        n--;
    snprintf(out, size, "%.*s", (int)n, s);
}

static DBPROCESS *connect_to(const char *source, const char *user, const char *password, long *status)
{
    char host[256], port[32] = "1433", server[300];
    const char *s = source ? source : "";
    while (isspace((unsigned char)*s))
        s++;
    if (!strncasecmp(s, "tcp:", 4))
        s += 4;
    const char *sep = strpbrk(s, ",:");
    trim_copy(host, sizeof host, s, sep ? (size_t)(sep - s) : strlen(s));
    if (sep)
        trim_copy(port, sizeof port, sep + 1, strlen(sep + 1));
    if (!*host || !strcmp(host, ".") || !strcasecmp(host, "(local)") || !strcasecmp(host, "localhost"))
        strcpy(host, "127.0.0.1");
    if (strchr(host, '\\') && !sep)
        snprintf(server, sizeof server, "%s", host); /* host\instance: FreeTDS asks the browser */
    else
        snprintf(server, sizeof server, "%s:%s", host, port);
    if (!start())
    {
        *status = CORE_EINIT;
        return NULL;
    }
    LOGINREC *login = dblogin();
    if (!login)
    {
        *status = CORE_EINIT;
        return NULL;
    }
    DBSETLUSER(login, user ? user : "");
    DBSETLPWD(login, password ? password : "");
    DBSETLAPP(login, "LORLENO.Core");
    DBSETLCHARSET(login, "UTF-8");
    DBSETLVERSION(login, DBVERSION_74);
    login_failed = 0;
    DBPROCESS *dbp = dbopen(login, server);
    dbloginfree(login);
    if (!dbp)
        *status = login_failed ? CORE_ELOGIN : CORE_ECONNECT;
    return dbp;
}

/* Sends one batch and reads all its results; rows are handed to collect when it is given. */
static int run(DBPROCESS *dbp, const char *sql, void (*collect)(DBPROCESS *, void *), void *arg)
{
    RETCODE rc;
    int ok = 1;
    sql_failed = 0;
    if (dbcmd(dbp, sql) == FAIL || dbsqlexec(dbp) == FAIL)
    {
        dbcancel(dbp);
        return 0;
    }
    while ((rc = dbresults(dbp)) != NO_MORE_RESULTS)
    {
        if (rc == FAIL)
        {
            ok = 0;
            break;
        }
        while ((rc = dbnextrow(dbp)) != NO_MORE_ROWS && rc != FAIL)
            if (collect)
                collect(dbp, arg);
    }
    if (!ok)
        dbcancel(dbp);
    return ok && !sql_failed;
}

/* Runs a script batch by batch; a batch ends at a line holding only "go". */
static int run_script(DBPROCESS *dbp, char *text)
{
    char *p = text, *batch = text;
    if ((unsigned char)p[0] == 0xEF && (unsigned char)p[1] == 0xBB && (unsigned char)p[2] == 0xBF)
        p = batch = text + 3;
    for (;;)
    {
        char *end = strchr(p, '\n');
        char *next = end ? end + 1 : p + strlen(p);
        char *a = p, *b = end ? end : next;
        while (a < b && isspace((unsigned char)*a))
            a++;
        while (b > a && isspace((unsigned char)b[-1]))
            b--;
        int go = b - a == 2 && tolower((unsigned char)a[0]) == 'g' && tolower((unsigned char)a[1]) == 'o';
        if (go || !end)
        {
            char *stop = go ? p : next;
            char keep = *stop;
            *stop = 0;
            const char *s = batch;
            while (isspace((unsigned char)*s))
                s++;
            int ok = !*s || run(dbp, batch, NULL, NULL);
            *stop = keep;
            if (!ok)
                return 0;
            batch = next;
        }
        if (!end)
            return 1;
        p = next;
    }
}

enum { CREATE, UPDATE, CLEAR };

struct names
{
    char **items;
    int count;
};

static void collect_name(DBPROCESS *dbp, void *arg)
{
    struct names *list = arg;
    int len = dbdatlen(dbp, 1);
    BYTE *data = dbdata(dbp, 1);
    char **more = realloc(list->items, (list->count + 1) * sizeof(char *));
    if (!data || len <= 0 || !more)
        return;
    list->items = more;
    if ((list->items[list->count] = malloc(len + 1)))
    {
        memcpy(list->items[list->count], data, len);
        list->items[list->count++][len] = 0;
    }
}

/* Deletes every row of every table of the current catalog. */
static int empty_tables(DBPROCESS *dbp)
{
    struct names list = { NULL, 0 };
    int i, ok = run(dbp, "select name from sys.tables", collect_name, &list);
    for (i = 0; i < list.count; i++)
    {
        char sql[256];
        if (ok && valid_name(list.items[i]))
        {
            snprintf(sql, sizeof sql, "delete from %s", list.items[i]);
            ok = run(dbp, sql, NULL, NULL);
        }
        free(list.items[i]);
    }
    free(list.items);
    return ok;
}

static long book(int action, const char *source, const char *catalog, const char *user,
                 const char *password, const char *file)
{
    long status = CORE_OK;
    char sql[256];
    if (!valid_name(catalog))
        return CORE_EARG;
    char *script = read_data(file);
    if (!script)
        return CORE_EDATAFILE;
    DBPROCESS *dbp = connect_to(source, user, password, &status);
    if (!dbp)
    {
        free(script);
        return status;
    }
    snprintf(sql, sizeof sql, "use %s", catalog);
    int exists = run(dbp, sql, NULL, NULL);
    if (action == CREATE)
    {
        snprintf(sql, sizeof sql, "create database %s", catalog);
        if (exists)
            status = CORE_EEXISTS;
        else if (!run(dbp, sql, NULL, NULL))
            status = CORE_ESQL;
        else
        {
            snprintf(sql, sizeof sql, "use %s", catalog);
            if (!run(dbp, sql, NULL, NULL))
                status = CORE_ESQL;
        }
    }
    else if (!exists)
        status = CORE_EMISSING;
    else if (action == CLEAR && !empty_tables(dbp))
        status = CORE_ESQL;
    if (status == CORE_OK && !run_script(dbp, script))
        status = CORE_ESQL;
    dbclose(dbp);
    free(script);
    return status;
}

/* The L and P forms: this machine's server and a login from the environment. */
static long book_env(int action, const char *catalog, const char *file)
{
    const char *user = getenv("LORLENO_USER");
    const char *password = getenv("LORLENO_PASSWORD");
    if (!user || !*user)
        return CORE_ESETTINGS;
    return book(action, getenv("LORLENO_SERVER"), catalog, user, password ? password : "", file);
}

long CreateMasterE(const char *source, const char *user, const char *password)
{
    return book(CREATE, source, MASTER_CATALOG, user, password, "master.sql");
}

long CreateMasterL(void) { return book_env(CREATE, MASTER_CATALOG, "master.sql"); }
long CreateMasterP(void) { return book_env(CREATE, MASTER_CATALOG, "master.sql"); }

long CreateBookE(const char *source, const char *catalog, const char *user, const char *password)
{
    return book(CREATE, source, catalog, user, password, "book.sql");
}

long CreateBookL(const char *catalog) { return book_env(CREATE, catalog, "book.sql"); }
long CreateBookP(const char *catalog) { return book_env(CREATE, catalog, "book.sql"); }

long UpdateBookE(const char *source, const char *catalog, const char *user, const char *password)
{
    return book(UPDATE, source, catalog, user, password, "book.sql");
}

long UpdateBookL(const char *catalog) { return book_env(UPDATE, catalog, "book.sql"); }
long UpdateBookP(const char *catalog) { return book_env(UPDATE, catalog, "book.sql"); }

long ClearBookE(const char *source, const char *catalog, const char *user, const char *password)
{
    return book(CLEAR, source, catalog, user, password, "book.sql");
}

long ClearBookL(const char *catalog) { return book_env(CLEAR, catalog, "book.sql"); }
long ClearBookP(const char *catalog) { return book_env(CLEAR, catalog, "book.sql"); }
