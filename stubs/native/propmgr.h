/* Stand-in for the native property manager PropMgr.dll: its calls, as CPropMgrProxy makes them. */
#ifndef PROPMGR_H
#define PROPMGR_H

#include <stdint.h>

int32_t PropMgr_Open(const char *store, uint32_t flags, void **handle);
int32_t PropMgr_Close(void *handle);
int32_t PropMgr_GetDWORD(void *handle, const char *name, uint32_t *value);
int32_t PropMgr_SetDWORD(void *handle, const char *name, uint32_t value);
int32_t PropMgr_GetStruct(void *handle, const char *name, void *data, uint32_t size);
int32_t PropMgr_SetStruct(void *handle, const char *name, const void *data, uint32_t size);

#endif
