/* Stand-in for winmm.dll's mciSendString, which Mono lacks; the sound device is not here.
 * It accepts the MCI command strings (open "file" [type t] alias a, play a [wait], stop a, close a),
 * answers as MCI does (0, or an MCI error code), and prints each command, so a run shows what played. */
#include <stdio.h>
#include <string.h>
#include <unistd.h>
#include <pthread.h>

#define MCIERR_INVALID_DEVICE_NAME 263
#define MCIERR_UNRECOGNIZED_COMMAND 261
#define MCIERR_FILE_NOT_FOUND 275
#define MCIERR_DUPLICATE_ALIAS 289
#define MAX_DEVICES 64

static char aliases[MAX_DEVICES][128];
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static int find(const char *alias)
{
    int i;
    for (i = 0; i < MAX_DEVICES; i++)
        if (aliases[i][0] && strcmp(aliases[i], alias) == 0)
            return i;
    return -1;
}

static int run(const char *command, char *answer, int answer_length)
{
    char verb[32] = "", target[1024] = "", alias[128] = "";
    const char *rest;
    int i;
    if (sscanf(command, "%31s", verb) != 1)
        return MCIERR_UNRECOGNIZED_COMMAND;
    rest = command + strlen(verb);
    while (*rest == ' ')
        rest++;
    if (strcmp(verb, "open") == 0) {
        const char *alias_word = strstr(rest, " alias ");
        if (*rest == '"')
            sscanf(rest, "\"%1023[^\"]\"", target);
        else
            sscanf(rest, "%1023s", target);
        if (alias_word == NULL || sscanf(alias_word + 7, "%127s", alias) != 1)
            snprintf(alias, sizeof alias, "%s", target);
        if (strstr(target, "://") == NULL && access(target, R_OK) != 0)
            return MCIERR_FILE_NOT_FOUND;
        if (find(alias) >= 0)
            return MCIERR_DUPLICATE_ALIAS;
        for (i = 0; i < MAX_DEVICES && aliases[i][0]; i++)
            ;
        if (i == MAX_DEVICES)
            return MCIERR_INVALID_DEVICE_NAME;
        snprintf(aliases[i], sizeof aliases[i], "%s", alias);
        return 0;
    }
    if (sscanf(rest, "%127s", alias) != 1 || (i = find(alias)) < 0)
        return MCIERR_INVALID_DEVICE_NAME;
    if (strcmp(verb, "close") == 0) {
        aliases[i][0] = '\0';
        return 0;
    }
    if (strcmp(verb, "play") == 0 || strcmp(verb, "stop") == 0)
        return 0;
    return MCIERR_UNRECOGNIZED_COMMAND;
}

int mciSendString(const char *command, char *answer, int answer_length, void *callback)
{
    int result;
    pthread_mutex_lock(&lock);
    result = run(command, answer, answer_length);
    printf("winmm: mciSendString(\"%s\") = %d\n", command, result);
    fflush(stdout);
    pthread_mutex_unlock(&lock);
    return result;
}
