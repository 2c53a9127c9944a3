/*
 * Stand-in for the device's ADI driver library: it is not the driver. These machines lack the
 * device, so this library keeps a simulated one in the plain text file that the environment
 * variable ADI_DEVICE names, one "key value" a line (numbers in decimal or 0x hex). A read answers
 * the file's value; a write stores it in the file, so the next run reads what the last one set.
 *
 * Keys (M a module slot 0 to 15, P a panel 0 to 15, N a panel module 0 or 1, I a statistics index:
 * 0 power-on, 1 backlight, 2 UPS on battery, F a fan, L an LED layer):
 *   bios                             BIOS version
 *   vbat, vin, wcpu                  voltages in mV
 *   watchdog.min, watchdog.max       watchdog times in ms
 *   watchdog.toggles                 how often the watchdog was toggled
 *   module.M.name, module.M.fpga     module name and FPGA version
 *   module.M.model, module.M.revision, module.M.serial     factory values (text)
 *   module.M.vendor, module.M.id, module.M.parent          factory IDs (32 bits)
 *   module.M.compat, module.M.parentcompat                 compatibility IDs (16 bits)
 *   module.M.hours.I, module.M.cycles.I                    statistics
 *   module.M.fan.F.hours, module.M.fan.F.cycles            fan statistics
 *   panel.P.brightness               0 to 100 (%)
 *   panel.P.eq.auto, panel.P.eq.value     equalizer mode (1 auto, 0 user) and value 0 to 15
 *   panel.P.usb.0 to panel.P.usb.4   1 enabled, 0 disabled
 *   panel.P.leds, panel.P.layer      LED count and key layer
 *   panel.P.matrix.L                 LED matrix of layer L, 32 bytes in hex
 *   panel.P.module.N.name, panel.P.module.N.fpga, panel.P.module.N.hours.I, panel.P.module.N.cycles.I
 *
 * A value that the file lacks, or no file, makes the call return 0. Every failing call stores its
 * error code for AdiGetLastError and sets errno to it.
 */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define ADI_ERROR_NOT_PRESENT 101
#define ADI_ERROR_OUT_OF_RANGE 102
#define ADI_ERROR_NO_PANEL 103

#define KEY 64
#define LED_BYTES 32
#define NAME(table, value) ((unsigned)(value) < sizeof table / sizeof *table ? table[value] : NULL)

enum type { TEXT, INT8, INT16, INT32, FLOAT };

static int error_code;
static int selected_panel = -1;

static int fail(int code)
{
    error_code = code;
    errno = code;
    return 0;
}

/* Finds the line of key, or with whole 0 the first key that starts with it, and copies its value. */
static int find(const char *key, int whole, char *value, size_t size)
{
    const char *path = getenv("ADI_DEVICE");
    FILE *file = path ? fopen(path, "r") : NULL;
    size_t length = strlen(key);
    char line[512];
    int found = 0;

    if (!file)
        return 0;
    while (!found && fgets(line, sizeof line, file))
    {
        if (strncmp(line, key, length) == 0 && (!whole || line[length] == ' '))
        {
            line[strcspn(line, "\r\n")] = '\0';
            found = 1;
            if (value)
                snprintf(value, size, "%s", line + length + 1);
        }
    }
    fclose(file);
    return found;
}

/* Reads the value of key as type into data, a buffer of size bytes. */
static int get(const char *key, enum type type, void *data, int size)
{
    static const int widths[] = { 1, 1, 2, 4, 4 };
    char value[256];
    long long number;

    if (size < widths[type])
        return fail(ADI_ERROR_OUT_OF_RANGE);
    if (!find(key, 1, value, sizeof value))
        return fail(ADI_ERROR_NOT_PRESENT);
    number = strtoll(value, NULL, 0);
    switch (type)
    {
    case TEXT: snprintf(data, size, "%s", value); break;
    case INT8: *(uint8_t *)data = (uint8_t)number; break;
    case INT16: *(uint16_t *)data = (uint16_t)number; break;
    case INT32: *(uint32_t *)data = (uint32_t)number; break;
    case FLOAT: *(float *)data = strtof(value, NULL); break;
    }
    return 1;
}

/* Sets key to value in the file, in place of its line or on a new one at the end. */
static int store(const char *key, const char *value)
{
    const char *path = getenv("ADI_DEVICE");
    FILE *file = path ? fopen(path, "r") : NULL;
    size_t length = strlen(key), size, n;
    char *text, *line;
    int replaced = 0;

    if (!file)
        return fail(ADI_ERROR_NOT_PRESENT);
    fseek(file, 0, SEEK_END);
    size = (size_t)ftell(file);
    rewind(file);
    text = calloc(size + 1, 1);
    size = fread(text, 1, size, file);
    fclose(file);
    if (!(file = fopen(path, "w")))
    {
        free(text);
        return fail(ADI_ERROR_NOT_PRESENT);
    }
    for (line = text; *line; line += n)
    {
        n = strcspn(line, "\n");
        n += line[n] == '\n';
        if (!replaced && strncmp(line, key, length) == 0 && line[length] == ' ')
            replaced = fprintf(file, "%s %s\n", key, value) > 0;
        else
            fwrite(line, 1, n, file);
    }
    if (!replaced)
        fprintf(file, "%s%s %s\n", size && text[size - 1] != '\n' ? "\n" : "", key, value);
    fclose(file);
    free(text);
    return 1;
}

static int set(const char *key, long number)
{
    char value[32];

    snprintf(value, sizeof value, "%ld", number);
    return store(key, value);
}

/* Builds the key of a value of the selected panel. */
static int panel_key(char *key, const char *format, int number)
{
    int length;

    if (selected_panel < 0)
        return fail(ADI_ERROR_NO_PANEL);
    length = snprintf(key, KEY, "panel.%d.", selected_panel);
    snprintf(key + length, KEY - length, format, number);
    return 1;
}

int AdiGetLastError(void)
{
    return error_code;
}

int AdiGetFirmwareValue(int value, char *text, int size)
{
    static const char *const names[] = { "bios" };

    if (!NAME(names, value))
        return fail(ADI_ERROR_OUT_OF_RANGE);
    return get(names[value], TEXT, text, size);
}

int AdiGetVoltage(int value, int *millivolts)
{
    static const char *const names[] = { "vbat", "vin", "wcpu" };

    if (!NAME(names, value))
        return fail(ADI_ERROR_OUT_OF_RANGE);
    return get(names[value], INT32, millivolts, sizeof *millivolts);
}

static const char *const watchdog_names[] = { "watchdog.min", "watchdog.max" };

int AdiGetWatchdogValue(int value, int *time)
{
    if (!NAME(watchdog_names, value))
        return fail(ADI_ERROR_OUT_OF_RANGE);
    return get(watchdog_names[value], INT32, time, sizeof *time);
}

int AdiSetWatchdogValue(int value, int time)
{
    if (!NAME(watchdog_names, value) || time < 0 || time > 65535)
        return fail(ADI_ERROR_OUT_OF_RANGE);
    return set(watchdog_names[value], time);
}

int AdiToggleWatchdog(void)
{
    char toggles[32] = "0";

    if (!find("watchdog.min", 1, NULL, 0))
        return fail(ADI_ERROR_NOT_PRESENT);
    find("watchdog.toggles", 1, toggles, sizeof toggles);
    return set("watchdog.toggles", atol(toggles) + 1);
}

int AdiSelectPanel(uint8_t panel)
{
    char key[KEY];

    snprintf(key, sizeof key, "panel.%d.", panel);
    if (!find(key, 0, NULL, 0))
        return fail(ADI_ERROR_NOT_PRESENT);
    selected_panel = panel;
    return 1;
}

int AdiGetHardwareValue(int value, int *state)
{
    char key[KEY];

    return panel_key(key, "usb.%d", value) && get(key, INT32, state, sizeof *state);
}

int AdiSetHardwareValue(int value, int state)
{
    char key[KEY];

    return panel_key(key, "usb.%d", value) && set(key, state != 0);
}

int AdiGetDisplayBrightness(uint8_t *brightness)
{
    char key[KEY];

    return panel_key(key, "brightness", 0) && get(key, INT8, brightness, 1);
}

int AdiSetDisplayBrightness(uint8_t brightness)
{
    char key[KEY];

    if (!panel_key(key, "brightness", 0))
        return 0;
    if (brightness > 100)
        return fail(ADI_ERROR_OUT_OF_RANGE);
    return set(key, brightness);
}

int AdiGetDisplayEqualizer(int *automatic, uint8_t *value)
{
    char mode[KEY], key[KEY];

    return panel_key(mode, "eq.auto", 0) && panel_key(key, "eq.value", 0) &&
        get(mode, INT32, automatic, sizeof *automatic) && get(key, INT8, value, 1);
}

int AdiSetDisplayEqualizer(int automatic, uint8_t value)
{
    char mode[KEY], key[KEY];

    if (!panel_key(mode, "eq.auto", 0) || !panel_key(key, "eq.value", 0))
        return 0;
    if (value > 15)
        return fail(ADI_ERROR_OUT_OF_RANGE);
    return set(mode, automatic != 0) && set(key, value);
}

int AdiGetLedCount(uint8_t *count)
{
    char key[KEY];

    return panel_key(key, "leds", 0) && get(key, INT8, count, 1);
}

int AdiGetKeyLayer(uint8_t *layer)
{
    char key[KEY];

    return panel_key(key, "layer", 0) && get(key, INT8, layer, 1);
}

int AdiSetLedMatrix(uint8_t layer, const uint8_t *leds)
{
    char key[KEY], value[2 * LED_BYTES + 1];
    int i;

    if (!panel_key(key, "matrix.%d", layer))
        return 0;
    for (i = 0; i < LED_BYTES; i++)
        snprintf(value + 2 * i, 3, "%02X", leds[i]);
    return store(key, value);
}

int AdiGetLedMatrix(uint8_t layer, uint8_t *leds)
{
    char key[KEY], value[2 * LED_BYTES + 1];
    int i;

    if (!panel_key(key, "matrix.%d", layer) || !get(key, TEXT, value, sizeof value))
        return 0;
    if (strlen(value) < 2 * LED_BYTES)
        return fail(ADI_ERROR_OUT_OF_RANGE);
    for (i = 0; i < LED_BYTES; i++)
        sscanf(value + 2 * i, "%2hhx", &leds[i]);
    return 1;
}

int AdiGetModuleName(uint8_t module, char *text, int size)
{
    char key[KEY];

    snprintf(key, sizeof key, "module.%d.name", module);
    return get(key, TEXT, text, size);
}

int AdiGetPanelModuleName(uint8_t panel, uint8_t module, char *text, int size)
{
    char key[KEY];

    snprintf(key, sizeof key, "panel.%d.module.%d.name", panel, module);
    return get(key, TEXT, text, size);
}

int AdiGetModuleFactoryValue(int value, uint8_t module, uint8_t index, void *data, int size)
{
    static const char *const names[] = { "model", "revision", "serial", "vendor", "id", "compat", "parent", "parentcompat" };
    static const enum type types[] = { TEXT, TEXT, TEXT, INT32, INT32, INT16, INT32, INT16 };
    char key[KEY];

    if (!NAME(names, value) || index != 0)
        return fail(ADI_ERROR_OUT_OF_RANGE);
    snprintf(key, sizeof key, "module.%d.%s", module, names[value]);
    return get(key, types[value], data, size);
}

static const char *const statistics_names[] = { "hours", "cycles" };
static const enum type statistics_types[] = { FLOAT, INT32 };

int AdiGetModuleStatisticsValue(int value, uint8_t module, uint8_t index, void *data, int size)
{
    char key[KEY];

    if (!NAME(statistics_names, value))
        return fail(ADI_ERROR_OUT_OF_RANGE);
    snprintf(key, sizeof key, "module.%d.%s.%d", module, statistics_names[value], index);
    return get(key, statistics_types[value], data, size);
}

int AdiGetPanelModuleStatisticsValue(int value, uint8_t panel, uint8_t module, uint8_t index, void *data, int size)
{
    char key[KEY];

    if (!NAME(statistics_names, value))
        return fail(ADI_ERROR_OUT_OF_RANGE);
    snprintf(key, sizeof key, "panel.%d.module.%d.%s.%d", panel, module, statistics_names[value], index);
    return get(key, statistics_types[value], data, size);
}

int AdiGetModuleFanValue(int value, uint8_t module, uint8_t fan, void *data, int size)
{
    char key[KEY];

    if (!NAME(statistics_names, value))
        return fail(ADI_ERROR_OUT_OF_RANGE);
    snprintf(key, sizeof key, "module.%d.fan.%d.%s", module, fan, statistics_names[value]);
    return get(key, statistics_types[value], data, size);
}

int AdiGetModuleFirmwareValue(int value, uint8_t module, uint8_t index, char *text, int size)
{
    char key[KEY];

    if (value != 0 || index != 0)
        return fail(ADI_ERROR_OUT_OF_RANGE);
    snprintf(key, sizeof key, "module.%d.fpga", module);
    return get(key, TEXT, text, size);
}

int AdiGetPanelModuleFirmwareValue(int value, uint8_t panel, uint8_t module, uint8_t index, char *text, int size)
{
    char key[KEY];

    if (value != 0 || index != 0)
        return fail(ADI_ERROR_OUT_OF_RANGE);
    snprintf(key, sizeof key, "panel.%d.module.%d.fpga", panel, module);
    return get(key, TEXT, text, size);
}
