/*
 * Stand-in for StatusMonitor.dll, the native system-health engine that WPFData's StatusMonitor
 * calls; the engine can't be had. Its figures are the values of the "StatusMonitor" store of the
 * property-store stand-in (VarStore/StatusMonitor/), named in the README. A figure never written
 * reads as none: 0, empty text or FALSE.
 */
#include <string.h>
#include "propmgr.h"

static const char *const category_names[] = { "SECURITY", "MAINTENANCE", "OPTIMIZATION" };

/* Reads a value of at most size bytes into data, which keeps what it held when there is none. */
static int read_value(const char *name, void *data, uint32_t size)
{
    void *store;
    int32_t hr = PropMgr_Open("StatusMonitor", 1, &store);

    if (hr < 0)
        return 0;
    hr = PropMgr_GetStruct(store, name, data, size);
    PropMgr_Close(store);
    return hr >= 0;
}

static uint32_t read_dword(const char *name)
{
    uint32_t value = 0;
    read_value(name, &value, sizeof value);
    return value;
}

double GetSystemHealthPercentage(int32_t category)
{
    double percentage = 0;
    if (category >= 0 && category < 3)
        read_value(category_names[category], &percentage, sizeof percentage);
    return percentage;
}

int32_t GetProblemsCount(void)
{
    return (int32_t)read_dword("ProblemsCount");
}

int32_t GetSmartProblemsCount(void)
{
    return (int32_t)read_dword("SmartProblemsCount");
}

/* Writes the text, cut to fit bufferSize bytes with its terminator, and returns its length. */
int32_t GetSmartProblem(char *problem, int32_t bufferSize)
{
    char text[4096] = "";
    size_t length;

    if (bufferSize <= 0)
        return 0;
    read_value("SmartProblem", text, sizeof text - 1);
    length = strnlen(text, (size_t)bufferSize - 1);
    memcpy(problem, text, length);
    problem[length] = '\0';
    return (int32_t)length;
}

int32_t IsScanNeeded(void)
{
    return read_dword("ScanNeeded") != 0;
}

/* Seconds since 1970 UTC, 0 when no scan is recorded. */
int64_t LastScanRunTime(void)
{
    int64_t seconds = 0;
    read_value("LastScanRunTime", &seconds, sizeof seconds);
    return seconds;
}

int32_t SetCategoryToFix(int32_t category)
{
    void *store;
    int32_t hr = PropMgr_Open("StatusMonitor", 1, &store);

    if (hr < 0)
        return 0;
    hr = PropMgr_SetDWORD(store, "CategoryToFix", (uint32_t)category);
    PropMgr_Close(store);
    return hr >= 0;
}

int32_t HasUserRunScanOrFix(void)
{
    return read_dword("UserInitiated") != 0;
}

/* The result of a drive is three DWORDs: percentage, rating (0 to 3), seconds since 1970 UTC. */
int32_t GetFragmentationPercentageFromTask(char drive, uint32_t *percentage, int32_t *rating, uint32_t *asOfSeconds)
{
    char name[] = "Fragmentation ?";
    uint32_t result[3] = { 0, 0, 0 };
    int found;

    name[sizeof name - 2] = drive;
    found = read_value(name, result, sizeof result);
    *percentage = result[0];
    *rating = (int32_t)result[1];
    *asOfSeconds = result[2];
    return found;
}
