/*
 * A stand-in for the filter's two native libraries, the uart library (uart_library_LCTF.dll) and
 * the command library (KURIOS_COMMAND_LIB_win32.dll), which can't be had: it simulates one filter.
 * FilterSimulator.targets compiles it into libuart_library_LCTF.so and gives the command library's
 * name to the same file, so both DllImports reach one state: the handle that opening through the
 * uart library returns is the one the command functions take. It exports only the functions that
 * the C# code calls.
 *
 * Environment, read when needed, so a test can change it between calls:
 *   FILTERSIM_PORTS  the listed "port,description" pairs, comma-separated; read by every listing
 *                    and opening. Default "SIM1,LCTF simulated filter".
 *   FILTERSIM_MODEL  the model token of the identity; read at opening. Default "SIMFILTER", a
 *                    generation 1 model; a token starting with KURIOS2 makes a generation 2 model.
 *
 * Opening a listed port starts the filter afresh, as after power-on, and gives a new handle >= 0;
 * any other port gives -1. The command functions return 0 on success, -1 for a handle that is not
 * open and -2 for a value out of range. The text commands return 0, or 234 for an undefined
 * command, or 237 when the text does not fit.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define EXPORT __attribute__((visibility("default")))

#define DEFAULT_PORTS "SIM1,LCTF simulated filter"
#define DEFAULT_MODEL "SIMFILTER"
#define GENERATION2_PREFIX "KURIOS2"
#define SERIAL_NUMBER "212300"
#define MIN_WAVELENGTH 420
#define MAX_WAVELENGTH 730
/* Bits of the available bandwidth modes: black 1, wide 2, medium 4, narrow 8. */
#define BANDWIDTH_BITS 0x0F
#define CALIBRATING_READS 2
#define MAX_STEPS 80
#define MAX_VALUES 32
#define KEY_LENGTH 32
#define VALUE_LENGTH 64
#define STATUS_READY 1
#define STATUS_CALIBRATING 2
#define DARK_IN 1
#define DARK_OUT 2

/* One step of the sequence. */
typedef struct
{
    int wavelength;
    int interval;
    int bandwidth;
} Step;

/* One value stored by a "KEY=VALUE" text command. */
typedef struct
{
    char key[KEY_LENGTH];
    char value[VALUE_LENGTH];
} TextValue;

/* The simulated filter. */
typedef struct
{
    int handle;
    char model[KEY_LENGTH];
    int statusReads;
    int wavelength;
    int bandwidth;
    int outputMode;
    int signalMode;
    int timeMode;
    int darkMode;
    Step defaults;
    Step steps[MAX_STEPS];
    int stepCount;
    TextValue values[MAX_VALUES];
    int valueCount;
} Filter;

static Filter filter = { -1 };
static int nextHandle = 0;

/* ---------------------------------------------------------------- helpers */

static const char *ports(void)
{
    const char *value = getenv("FILTERSIM_PORTS");
    return value != NULL ? value : DEFAULT_PORTS;
}

/* Whether the port is one of the listed ids (every other item of the list). */
static int isListed(const char *port)
{
    const char *item = ports();
    size_t length = strlen(port);
    int isId = 1;
    while (item != NULL)
    {
        if (isId && strncmp(item, port, length) == 0 && (item[length] == ',' || item[length] == '\0'))
        {
            return 1;
        }
        item = strchr(item, ',');
        if (item != NULL)
        {
            item++;
        }
        isId = !isId;
    }
    return 0;
}

static int isOpen(int hdl)
{
    return hdl >= 0 && hdl == filter.handle;
}

/* Stores a mode numbered from 1 to max: -1 when the handle isn't open, -2 when the mode is out of range. */
static int setMode(int hdl, int value, int max, int *mode)
{
    if (!isOpen(hdl))
    {
        return -1;
    }
    if (value < 1 || value > max)
    {
        return -2;
    }
    *mode = value;
    return 0;
}

static int isGeneration2(void)
{
    return strncmp(filter.model, GENERATION2_PREFIX, strlen(GENERATION2_PREFIX)) == 0;
}

static int clampWavelength(int value)
{
    return value < MIN_WAVELENGTH ? MIN_WAVELENGTH : value > MAX_WAVELENGTH ? MAX_WAVELENGTH : value;
}

static int isBandwidth(int value)
{
    return value >= 1 && value <= 4;
}

/* The index of the stored text value with this key, or valueCount when there is none. */
static int findValue(const char *key, size_t keyLength)
{
    int i;
    for (i = 0; i < filter.valueCount; i++)
    {
        if (strlen(filter.values[i].key) == keyLength && strncmp(filter.values[i].key, key, keyLength) == 0)
        {
            break;
        }
    }
    return i;
}

/* Writes the table of switching times in tenths of ms, a row for each wavelength switched from and
   a column for each wavelength switched to, both at the middle of their 10 nm cells; going down
   takes twice as long as going up. */
static int writeTable(char *value)
{
    int count = (MAX_WAVELENGTH - MIN_WAVELENGTH) / 10;
    int from;
    int to;
    for (from = 0; from < count; from++)
    {
        for (to = 0; to < count; to++)
        {
            int change = (MIN_WAVELENGTH + 5 + to * 10) - (MIN_WAVELENGTH + 5 + from * 10);
            value += sprintf(value, from + to == 0 ? "%d" : " %d", 40 + (change >= 0 ? change : -2 * change));
        }
    }
    return 0;
}

/* ---------------------------------------------------------------- uart library */

EXPORT int fnUART_LIBRARY_list(char *b, int var)
{
    snprintf(b, var, "%s", ports());
    return 0;
}

EXPORT int fnUART_LIBRARY_open(const char *serialNo, int nBaud, int timeout)
{
    const char *model = getenv("FILTERSIM_MODEL");
    if (!isListed(serialNo))
    {
        return -1;
    }
    memset(&filter, 0, sizeof(filter));
    filter.handle = nextHandle++;
    snprintf(filter.model, KEY_LENGTH, "%s", model != NULL ? model : DEFAULT_MODEL);
    filter.wavelength = 550;
    filter.bandwidth = 2;
    filter.outputMode = 1;
    filter.signalMode = 1;
    filter.timeMode = 1;
    filter.darkMode = DARK_IN;
    filter.defaults.wavelength = 550;
    filter.defaults.interval = 1000;
    filter.defaults.bandwidth = 2;
    return filter.handle;
}

EXPORT int fnUART_LIBRARY_close(int hdl)
{
    if (!isOpen(hdl))
    {
        return -1;
    }
    filter.handle = -1;
    return 0;
}

EXPORT int fnUART_LIBRARY_timeout(int hdl, int time)
{
    return isOpen(hdl) ? 0 : -1;
}

EXPORT int fnUART_LIBRARY_Set(int hdl, const char *b, int var)
{
    const char *equals = strchr(b, '=');
    size_t keyLength = equals != NULL ? (size_t)(equals - b) : 0;
    int i;
    if (!isOpen(hdl))
    {
        return -1;
    }
    if (keyLength == 0)
    {
        return 234;
    }
    i = findValue(b, keyLength);
    if (keyLength >= KEY_LENGTH || strlen(equals + 1) >= VALUE_LENGTH || i == MAX_VALUES)
    {
        return 237;
    }
    if (i == filter.valueCount)
    {
        filter.valueCount++;
    }
    memcpy(filter.values[i].key, b, keyLength);
    filter.values[i].key[keyLength] = '\0';
    strcpy(filter.values[i].value, equals + 1);
    return 0;
}

/* Answers "KEY?" with the echo form "KEY?\rVALUE\r". */
EXPORT int fnUART_LIBRARY_Get(int hdl, const char *str, char *b)
{
    size_t length = strlen(str);
    int i;
    if (!isOpen(hdl))
    {
        return -1;
    }
    if (length < 2 || str[length - 1] != '?')
    {
        return 234;
    }
    i = findValue(str, length - 1);
    if (i == filter.valueCount)
    {
        return 234;
    }
    sprintf(b, "%s\r%s\r", str, filter.values[i].value);
    return 0;
}

/* ---------------------------------------------------------------- command library: set */

EXPORT int kurios_Set_OutputMode(int hdl, int value)
{
    return setMode(hdl, value, 5, &filter.outputMode);
}

EXPORT int kurios_Set_BandwidthMode(int hdl, int value)
{
    if (!isOpen(hdl))
    {
        return -1;
    }
    if (!isBandwidth(value))
    {
        return -2;
    }
    filter.bandwidth = value;
    return 0;
}

EXPORT int kurios_Set_Wavelength(int hdl, int value)
{
    if (!isOpen(hdl))
    {
        return -1;
    }
    filter.wavelength = clampWavelength(value);
    return 0;
}

/* Replaces step index (1 to the sequence length). */
EXPORT int kurios_Set_SequenceStepData(int hdl, int index, int wavelength, int interval, int bandwidthMode)
{
    if (!isOpen(hdl))
    {
        return -1;
    }
    if (index < 1 || index > filter.stepCount || !isBandwidth(bandwidthMode))
    {
        return -2;
    }
    filter.steps[index - 1].wavelength = clampWavelength(wavelength);
    filter.steps[index - 1].interval = interval;
    filter.steps[index - 1].bandwidth = bandwidthMode;
    return 0;
}

/* Inserts a step at index (1 to the sequence length + 1), shifting the later steps. */
EXPORT int kurios_Set_InsertSequenceStep(int hdl, int index, int wavelength, int interval, int bandwidthMode)
{
    if (!isOpen(hdl))
    {
        return -1;
    }
    if (index < 1 || index > filter.stepCount + 1 || filter.stepCount == MAX_STEPS || !isBandwidth(bandwidthMode))
    {
        return -2;
    }
    memmove(&filter.steps[index], &filter.steps[index - 1], (filter.stepCount - index + 1) * sizeof(Step));
    filter.stepCount++;
    return kurios_Set_SequenceStepData(hdl, index, wavelength, interval, bandwidthMode);
}

/* Deletes step value, shifting the later steps; 0 clears the sequence. */
EXPORT int kurios_Set_DeleteSequenceStep(int hdl, int value)
{
    if (!isOpen(hdl))
    {
        return -1;
    }
    if (value == 0)
    {
        filter.stepCount = 0;
        return 0;
    }
    if (value < 1 || value > filter.stepCount)
    {
        return -2;
    }
    memmove(&filter.steps[value - 1], &filter.steps[value], (filter.stepCount - value) * sizeof(Step));
    filter.stepCount--;
    return 0;
}

/* The defaults apply to every step. */
EXPORT int kurios_Set_DefaultWavelengthForSequence(int hdl, int value)
{
    int i;
    if (!isOpen(hdl))
    {
        return -1;
    }
    filter.defaults.wavelength = clampWavelength(value);
    for (i = 0; i < filter.stepCount; i++)
    {
        filter.steps[i].wavelength = filter.defaults.wavelength;
    }
    return 0;
}

EXPORT int kurios_Set_DefaultBandwidthForSequence(int hdl, int value)
{
    int i;
    if (!isOpen(hdl))
    {
        return -1;
    }
    if (!isBandwidth(value))
    {
        return -2;
    }
    filter.defaults.bandwidth = value;
    for (i = 0; i < filter.stepCount; i++)
    {
        filter.steps[i].bandwidth = value;
    }
    return 0;
}

EXPORT int kurios_Set_DefaultTimeIntervalForSequence(int hdl, int value)
{
    int i;
    if (!isOpen(hdl))
    {
        return -1;
    }
    filter.defaults.interval = value;
    for (i = 0; i < filter.stepCount; i++)
    {
        filter.steps[i].interval = value;
    }
    return 0;
}

EXPORT int kurios_Set_TriggerOutSignalMode(int hdl, int value)
{
    return setMode(hdl, value, 3, &filter.signalMode);
}

EXPORT int kurios_Set_ForceTrigger(int hdl)
{
    return isOpen(hdl) ? 0 : -1;
}

EXPORT int kurios_Set_TriggerOutTimeMode(int hdl, int value)
{
    return setMode(hdl, value, 2, &filter.timeMode);
}

/* Only 0 is taken: it leaves the dark mode. */
EXPORT int kurios_Set_DarkMode(int hdl, int value)
{
    if (!isOpen(hdl))
    {
        return -1;
    }
    if (value != 0)
    {
        return -2;
    }
    filter.darkMode = DARK_OUT;
    return 0;
}

/* ---------------------------------------------------------------- command library: get */

/* Six tokens: maker, model, serial number, firmware, hardware, serial number; the serial number's
   letter prefix has two letters for generation 1 and three for generation 2. */
EXPORT int kurios_Get_ID(int hdl, char *value)
{
    const char *prefix = isGeneration2() ? "SNX" : "SN";
    if (!isOpen(hdl))
    {
        return -1;
    }
    sprintf(value, "SIM %s %s%s FW1.0 HW1.0 %s%s", filter.model, prefix, SERIAL_NUMBER, prefix, SERIAL_NUMBER);
    return 0;
}

EXPORT int kurios_Get_Specification(int hdl, int *max, int *min)
{
    if (!isOpen(hdl))
    {
        return -1;
    }
    *max = MAX_WAVELENGTH;
    *min = MIN_WAVELENGTH;
    return 0;
}

EXPORT int kurios_Get_OpticalHeadType(int hdl, unsigned char *filtertype, unsigned char *availableBandwidthMode)
{
    if (!isOpen(hdl))
    {
        return -1;
    }
    *filtertype = 1;
    *availableBandwidthMode = BANDWIDTH_BITS;
    return 0;
}

EXPORT int kurios_Get_OutputMode(int hdl, int *value)
{
    if (!isOpen(hdl))
    {
        return -1;
    }
    *value = filter.outputMode;
    return 0;
}

EXPORT int kurios_Get_BandwidthMode(int hdl, int *value)
{
    if (!isOpen(hdl))
    {
        return -1;
    }
    *value = filter.bandwidth;
    return 0;
}

EXPORT int kurios_Get_Wavelength(int hdl, int *value)
{
    if (!isOpen(hdl))
    {
        return -1;
    }
    *value = filter.wavelength;
    return 0;
}

/* One "index=wavelength interval bandwidth" line a step, then the prompt line ">". */
EXPORT int kurios_Get_AllSequenceData(int hdl, char *value)
{
    int i;
    if (!isOpen(hdl))
    {
        return -1;
    }
    for (i = 0; i < filter.stepCount; i++)
    {
        value += sprintf(value, "%d=%d %d %d\r", i + 1, filter.steps[i].wavelength, filter.steps[i].interval, filter.steps[i].bandwidth);
    }
    strcpy(value, ">");
    return 0;
}

EXPORT int kurios_Get_DefaultWavelengthForSequence(int hdl, int *value)
{
    if (!isOpen(hdl))
    {
        return -1;
    }
    *value = filter.defaults.wavelength;
    return 0;
}

EXPORT int kurios_Get_DefaultBandwidthForSequence(int hdl, int *value)
{
    if (!isOpen(hdl))
    {
        return -1;
    }
    *value = filter.defaults.bandwidth;
    return 0;
}

EXPORT int kurios_Get_DefaultTimeIntervalForSequence(int hdl, int *value)
{
    if (!isOpen(hdl))
    {
        return -1;
    }
    *value = filter.defaults.interval;
    return 0;
}

/* Calibrating for the first reads after opening, then ready. */
EXPORT int kurios_Get_Status(int hdl, int *value)
{
    if (!isOpen(hdl))
    {
        return -1;
    }
    *value = filter.statusReads++ < CALIBRATING_READS ? STATUS_CALIBRATING : STATUS_READY;
    return 0;
}

EXPORT int kurios_Get_Temperature(int hdl, double *value)
{
    if (!isOpen(hdl))
    {
        return -1;
    }
    *value = 25.0;
    return 0;
}

EXPORT int kurios_Get_TriggerOutSignalMode(int hdl, int *value)
{
    if (!isOpen(hdl))
    {
        return -1;
    }
    *value = filter.signalMode;
    return 0;
}

EXPORT int kurios_Get_TriggerOutTimeMode(int hdl, int *value)
{
    if (!isOpen(hdl))
    {
        return -1;
    }
    *value = filter.timeMode;
    return 0;
}

EXPORT int kurios_Get_DarkMode(int hdl, int *value)
{
    if (!isOpen(hdl))
    {
        return -1;
    }
    *value = filter.darkMode;
    return 0;
}

/* The fast switching table; only a generation 1 model knows this command. */
EXPORT int kurios_Get_FastSwitchingData(int hdl, char *value)
{
    if (!isOpen(hdl))
    {
        return -1;
    }
    return isGeneration2() ? -2 : writeTable(value);
}

/* The same table as fast trigger data; only a generation 2 model knows this command. */
EXPORT int kurios_Get_FastTriggerData(int hdl, char *value)
{
    if (!isOpen(hdl))
    {
        return -1;
    }
    return isGeneration2() ? writeTable(value) : -2;
}
