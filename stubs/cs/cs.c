/*
 * Stand-in for the host's native cs.dll, which hands out connection strings by name
 * (GetData2, called by 018 DrarerexConnectionString under the name "POS"). Mono loads it as
 * libcs.so from beside PosAggregator.exe. The strings come from the text file cs.conf beside
 * this library (or the file named by the environment variable CS_CONF), one "NAME=value" a line;
 * an unknown name gives an empty string.
 * Build: gcc -shared -fPIC -o libcs.so cs.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <libgen.h>
#include <limits.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

/* The caller's buffer holds 1024 * 10 characters. */
#define CAPACITY (1024 * 10)

static void config_path(char *path, size_t size)
{
    const char *env = getenv("CS_CONF");
    Dl_info info;
    char self[PATH_MAX];

    if (env != NULL && *env != '\0') {
        snprintf(path, size, "%s", env);
        return;
    }
    if (dladdr((void *)config_path, &info) != 0 && info.dli_fname != NULL) {
        snprintf(self, sizeof self, "%s", info.dli_fname);
        snprintf(path, size, "%s/cs.conf", dirname(self));
        return;
    }
    snprintf(path, size, "cs.conf");
}

void GetData2(const char *name, char *str)
{
    char path[PATH_MAX];
    char line[CAPACITY];
    size_t len = strlen(name);
    FILE *file;

    str[0] = '\0';
    config_path(path, sizeof path);
    file = fopen(path, "r");
    if (file == NULL)
        return;
    while (fgets(line, sizeof line, file) != NULL) {
        line[strcspn(line, "\r\n")] = '\0';
        if (strncmp(line, name, len) == 0 && line[len] == '=') {
            snprintf(str, CAPACITY, "%s", line + len + 1);
            break;
        }
    }
    fclose(file);
}
