/* Stand-in for wininet.dll's cookie calls, which Mono lacks: the cookie store of the IE session.
 * It holds the cookies set through InternetSetCookieEx in this process (none, as no IE session logs in here)
 * and answers InternetGetCookieEx as wininet does: FALSE when it holds none, the size asked for when the buffer is short. */
#include <stdio.h>
#include <string.h>

#define MAX_COOKIES 64
static struct { char url[512]; char name[128]; char data[1024]; } cookies[MAX_COOKIES];
static int cookie_count = 0;

/* a cookie set for http://host/path belongs to every url that starts with it */
static int matches(const char *cookie_url, const char *url)
{
    return strncmp(url, cookie_url, strlen(cookie_url)) == 0;
}

int InternetSetCookieEx(const char *url, const char *name, const char *data, int flags, void *reserved)
{
    int i;
    if (url == NULL || data == NULL)
        return 0;
    for (i = 0; i < cookie_count; i++)
        if (strcmp(cookies[i].url, url) == 0 && strcmp(cookies[i].name, name ? name : "") == 0)
            break;
    if (i == MAX_COOKIES)
        return 0;
    snprintf(cookies[i].url, sizeof cookies[i].url, "%s", url);
    snprintf(cookies[i].name, sizeof cookies[i].name, "%s", name ? name : "");
    snprintf(cookies[i].data, sizeof cookies[i].data, "%s", data);
    if (i == cookie_count)
        cookie_count++;
    return 1;
}

int InternetGetCookieEx(const char *url, const char *name, char *data, unsigned int *size, int flags, void *reserved)
{
    char all[MAX_COOKIES * 1200] = "";
    size_t used = 0;
    int i;
    for (i = 0; i < cookie_count; i++) {
        if (!matches(cookies[i].url, url) || (name && strcmp(name, cookies[i].name) != 0))
            continue;
        used += snprintf(all + used, sizeof all - used, "%s%s%s%s", used ? "; " : "",
                         cookies[i].name, cookies[i].name[0] ? "=" : "", cookies[i].data);
    }
    if (used == 0)
        return 0;
    if (data == NULL || *size < used + 1) {
        *size = used + 1;
        return 0;
    }
    memcpy(data, all, used + 1);
    *size = used;
    return 1;
}
