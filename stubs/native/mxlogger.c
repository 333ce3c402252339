/*
 * Stand-in for MXLogger.dll, the native event logger that WPFData's Logger calls; the logger can't
 * be had. It counts the events of a plain-text log, MXLogger.log in the current directory, one
 * event a line: its local time, bucket id and category number, as in
 * "2026-12-13 09:30:00 184877056 5". Lines of another form are skipped.
 */
#include <stdint.h>
#include <stdio.h>

#define HRESULT_FILE_NOT_FOUND ((int32_t)0x80070002)

/* As src/SYSTEMTIME.cs lays it out. */
typedef struct {
    uint16_t year, month, dayOfWeek, day, hour, minute, second, milliseconds;
} SYSTEMTIME;

/* A number that orders times as they follow each other; the day of the week plays no part. */
static int64_t time_key(unsigned year, unsigned month, unsigned day, unsigned hour, unsigned minute,
                        unsigned second, unsigned milliseconds)
{
    return ((((((int64_t)year * 13 + month) * 32 + day) * 24 + hour) * 60 + minute) * 60 + second) * 1000
        + milliseconds;
}

static int64_t systemtime_key(const SYSTEMTIME *t)
{
    return time_key(t->year, t->month, t->day, t->hour, t->minute, t->second, t->milliseconds);
}

/* Counts the events of the bucket and category at or after *fromTime and before *toTime; a null
 * pointer leaves that side open. */
int32_t LogHelper_GetBucketValue(const SYSTEMTIME *fromTime, const SYSTEMTIME *toTime, int32_t eventId,
                                 int32_t category, intptr_t *value)
{
    FILE *log = fopen("MXLogger.log", "r");
    char line[256];
    intptr_t count = 0;

    *value = 0;
    if (log == NULL)
        return HRESULT_FILE_NOT_FOUND;
    while (fgets(line, sizeof line, log) != NULL) {
        unsigned year, month, day, hour, minute, second;
        long bucket;
        int lineCategory;
        int64_t key;

        if (sscanf(line, "%u-%u-%u %u:%u:%u %ld %d", &year, &month, &day, &hour, &minute, &second, &bucket,
                   &lineCategory) != 8 || bucket != eventId || lineCategory != category)
            continue;
        key = time_key(year, month, day, hour, minute, second, 0);
        if ((fromTime == NULL || key >= systemtime_key(fromTime)) && (toTime == NULL || key < systemtime_key(toTime)))
            count++;
    }
    fclose(log);
    *value = count;
    return 0;
}
