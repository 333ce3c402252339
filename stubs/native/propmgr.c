/*
 * Stand-in for PropMgr.dll, the native property manager (variable store) that WPFData's
 * CPropMgrProxy calls; the real one can't be had. Each store is a folder and each value a file of
 * its raw bytes under VarStore/ in the current directory, so values persist across processes.
 * Reading a value never written fails and leaves the caller's data as it was.
 */
#include <errno.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include "propmgr.h"

#define E_FAIL ((int32_t)0x80004005)
#define E_HANDLE ((int32_t)0x80070006)
#define HRESULT_FILE_NOT_FOUND ((int32_t)0x80070002)
#define HRESULT_MORE_DATA ((int32_t)0x800700EA)

static FILE *open_value(void *handle, const char *name, const char *mode)
{
    char path[4096];
    snprintf(path, sizeof path, "%s/%s", (const char *)handle, name);
    return fopen(path, mode);
}

/* The handle is the path of the store's folder. The flags don't change how this stand-in opens it. */
int32_t PropMgr_Open(const char *store, uint32_t flags, void **handle)
{
    char *path = malloc(strlen("VarStore/") + strlen(store) + 1);
    (void)flags;
    sprintf(path, "VarStore/%s", store);
    if ((mkdir("VarStore", 0777) != 0 && errno != EEXIST) || (mkdir(path, 0777) != 0 && errno != EEXIST)) {
        free(path);
        return E_FAIL;
    }
    *handle = path;
    return 0;
}

int32_t PropMgr_Close(void *handle)
{
    free(handle);
    return 0;
}

/* Reads a value of at most size bytes; a longer one fails with ERROR_MORE_DATA. */
int32_t PropMgr_GetStruct(void *handle, const char *name, void *data, uint32_t size)
{
    FILE *file;
    unsigned char *bytes;
    size_t count;
    int32_t hr = 0;

    if (handle == NULL)
        return E_HANDLE;
    if ((file = open_value(handle, name, "rb")) == NULL)
        return HRESULT_FILE_NOT_FOUND;
    bytes = malloc((size_t)size + 1);
    count = fread(bytes, 1, (size_t)size + 1, file);
    fclose(file);
    if (count > size)
        hr = HRESULT_MORE_DATA;
    else
        memcpy(data, bytes, count);
    free(bytes);
    return hr;
}

int32_t PropMgr_SetStruct(void *handle, const char *name, const void *data, uint32_t size)
{
    FILE *file;
    size_t count;

    if (handle == NULL)
        return E_HANDLE;
    if ((file = open_value(handle, name, "wb")) == NULL)
        return E_FAIL;
    count = fwrite(data, 1, size, file);
    return (fclose(file) == 0 && count == size) ? 0 : E_FAIL;
}

int32_t PropMgr_GetDWORD(void *handle, const char *name, uint32_t *value)
{
    return PropMgr_GetStruct(handle, name, value, sizeof *value);
}

int32_t PropMgr_SetDWORD(void *handle, const char *name, uint32_t value)
{
    return PropMgr_SetStruct(handle, name, &value, sizeof value);
}
