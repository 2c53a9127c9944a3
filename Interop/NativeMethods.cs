/*
 * Maps the driver's C entry points onto .NET types: public wrappers supply each read's buffer and
 * the size the driver is told, and forward to private extern declarations of the same name.
 * Numeric reads pick an overload by the caller's variable type and pass its sizeof. Text reads go
 * through Text, which builds a fresh 256-character StringBuilder for every call and copies the
 * text out only when the driver reports success. Enums cross as their underlying type, so
 * ModuleNumber and PanelModuleNumber go as one byte each and the other value enums as 4-byte ints.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace VALVINOR.Adi.Interop
{
    /// <summary>
    /// Calls into the device's native ADI driver library (adi.dll on the device, libadi.so on
    /// Linux). Every call returns true when done; after a failed call its error code is given by
    /// AdiGetLastError() and by Marshal.GetLastWin32Error(). Strings cross as a buffer of the
    /// caller's that the driver fills, and a failed read leaves the caller's value as it was.
    /// Values of several types share the driver's entry point, which is told the buffer's size.
    /// </summary>
    public static class NativeMethods
    {
        /// <summary>
        /// DllImport adds the platform's prefix and suffix to this name, so the tests load the
        /// library from stubs/adi by putting that folder on LD_LIBRARY_PATH.
        /// </summary>
        private const string Library = "adi";
        /// <summary>
        /// Used both as the StringBuilder capacity and as the size argument, so the buffer and what
        /// the driver is told always agree.
        /// </summary>
        private const int TextSize = 256;

        /// <summary>
        /// SetLastError = true on every import makes the runtime save the error code right after
        /// each call, before other code can overwrite it.
        /// </summary>
        [DllImport(Library, SetLastError = true)]
        public static extern int AdiGetLastError();

        /// <summary>
        /// The tests expect selecting a panel the device file lacks, such as 7 when only panel 0 is
        /// given, to fail with code 101.
        /// </summary>
        [DllImport(Library, SetLastError = true)]
        public static extern bool AdiSelectPanel(byte panel);

        /// <summary>
        /// A ref bool crosses as a pointer to a 4-byte BOOL, and the bool return is read as a
        /// 4-byte BOOL where nonzero means true.
        /// </summary>
        [DllImport(Library, SetLastError = true)]
        public static extern bool AdiGetHardwareValue(HardwareValue value, ref bool state);

        [DllImport(Library, SetLastError = true)]
        public static extern bool AdiSetHardwareValue(HardwareValue value, bool state);

        /// <summary>
        /// The tests show these times in milliseconds, with WatchdogMinimalTime and
        /// WatchdogMaximalTime choosing which bound is read.
        /// </summary>
        [DllImport(Library, SetLastError = true)]
        public static extern bool AdiGetWatchdogValue(WatchdogValue value, ref int time);

        /// <summary>
        /// The tests expect 70000 to be refused with code 102 while 300 and 4000 are accepted.
        /// </summary>
        [DllImport(Library, SetLastError = true)]
        public static extern bool AdiSetWatchdogValue(WatchdogValue value, int time);

        [DllImport(Library, SetLastError = true)]
        public static extern bool AdiToggleWatchdog();

        /// <summary>
        /// The tests print this value as a percentage.
        /// </summary>
        [DllImport(Library, SetLastError = true)]
        public static extern bool AdiGetDisplayBrightness(ref byte brightness);

        [DllImport(Library, SetLastError = true)]
        public static extern bool AdiSetDisplayBrightness(byte brightness);

        /// <summary>
        /// Both values are filled in auto mode too, which is why the Display test can print the
        /// equalizer value while auto is on.
        /// </summary>
        [DllImport(Library, SetLastError = true)]
        public static extern bool AdiGetDisplayEqualizer(ref bool auto, ref byte value);

        [DllImport(Library, SetLastError = true)]
        public static extern bool AdiSetDisplayEqualizer(bool auto, byte value);

        [DllImport(Library, SetLastError = true)]
        public static extern bool AdiGetLedCount(ref byte count);

        /// <summary>
        /// In the Leds test the device's layer is 2, and the matrix it ends up writing is stored
        /// under layer 2.
        /// </summary>
        [DllImport(Library, SetLastError = true)]
        public static extern bool AdiGetKeyLayer(ref byte layer);

        /// <param name="leds">32 bytes</param>
        [DllImport(Library, SetLastError = true)]
        public static extern bool AdiSetLedMatrix(byte layer, byte[] leds);

        /// <param name="leds">32 bytes, filled in place</param>
        [DllImport(Library, SetLastError = true)]
        public static extern bool AdiGetLedMatrix(byte layer, [In, Out] byte[] leds);

        /// <summary>
        /// The tests expect a reading the device file lacks, such as vbat, to fail with code 101
        /// while the other readings still succeed.
        /// </summary>
        [DllImport(Library, SetLastError = true)]
        public static extern bool AdiGetVoltage(VoltageValue value, ref int millivolts);

        /// <summary>
        /// Because text is an out parameter it must be assigned before the read, so a failed read
        /// hands back null rather than the caller's old value.
        /// </summary>
        public static bool AdiGetFirmwareValue(FirmwareValue value, out string text)
        {
            text = null;
            // The lambda captures value, and Text calls it with its own buffer and TextSize.
            return Text((buffer, size) => AdiGetFirmwareValue(value, buffer, size), ref text);
        }

        /// <summary>
        /// With ref, a failed read leaves name as the caller set it, so a default such as the
        /// module number can be kept.
        /// </summary>
        public static bool AdiGetModuleName(ModuleNumber module, ref string name) =>
            Text((buffer, size) => AdiGetModuleName(module, buffer, size), ref name);

        public static bool AdiGetPanelModuleName(byte panel, PanelModuleNumber module, ref string name) =>
            Text((buffer, size) => AdiGetPanelModuleName(panel, module, buffer, size), ref name);

        public static bool AdiGetModuleFactoryValue(ModuleFactoryValue value, ModuleNumber module, byte index, ref string text) =>
            Text((buffer, size) => AdiGetModuleFactoryValue(value, module, index, buffer, size), ref text);

        /// <summary>
        /// Passes sizeof(uint) = 4 to the shared entry point, so the overload the caller picks
        /// decides both the buffer width and the size the driver is told.
        /// </summary>
        public static bool AdiGetModuleFactoryValue(ModuleFactoryValue value, ModuleNumber module, byte index, ref uint data) =>
            AdiGetModuleFactoryValue(value, module, index, ref data, sizeof(uint));

        /// <summary>
        /// Passes sizeof(ushort) = 2, the width of CompatibilityId and ParentCompatibilityId.
        /// </summary>
        public static bool AdiGetModuleFactoryValue(ModuleFactoryValue value, ModuleNumber module, byte index, ref ushort data) =>
            AdiGetModuleFactoryValue(value, module, index, ref data, sizeof(ushort));

        /// <summary>
        /// sizeof(float) and sizeof(uint) are both 4, so the size cannot tell Time from Counter;
        /// the ModuleStatisticsValue argument must match the overload chosen.
        /// </summary>
        public static bool AdiGetModuleStatisticsValue(ModuleStatisticsValue value, ModuleNumber module, byte index, ref float data) =>
            AdiGetModuleStatisticsValue(value, module, index, ref data, sizeof(float));

        public static bool AdiGetModuleStatisticsValue(ModuleStatisticsValue value, ModuleNumber module, byte index, ref uint data) =>
            AdiGetModuleStatisticsValue(value, module, index, ref data, sizeof(uint));

        /// <summary>
        /// Takes the panel number as an argument instead of relying on AdiSelectPanel.
        /// </summary>
        public static bool AdiGetPanelModuleStatisticsValue(ModuleStatisticsValue value, byte panel, PanelModuleNumber module, byte index, ref float data) =>
            AdiGetPanelModuleStatisticsValue(value, panel, module, index, ref data, sizeof(float));

        public static bool AdiGetPanelModuleStatisticsValue(ModuleStatisticsValue value, byte panel, PanelModuleNumber module, byte index, ref uint data) =>
            AdiGetPanelModuleStatisticsValue(value, panel, module, index, ref data, sizeof(uint));

        /// <summary>
        /// As with the statistics reads, float and uint are both 4 bytes here, so FanOnTime must go
        /// with float and FanCycles with uint.
        /// </summary>
        public static bool AdiGetModuleFanValue(ModuleFanValue value, ModuleNumber module, byte fan, ref float data) =>
            AdiGetModuleFanValue(value, module, fan, ref data, sizeof(float));

        public static bool AdiGetModuleFanValue(ModuleFanValue value, ModuleNumber module, byte fan, ref uint data) =>
            AdiGetModuleFanValue(value, module, fan, ref data, sizeof(uint));

        public static bool AdiGetModuleFirmwareValue(ModuleFirmwareValue value, ModuleNumber module, byte index, ref string text) =>
            Text((buffer, size) => AdiGetModuleFirmwareValue(value, module, index, buffer, size), ref text);

        public static bool AdiGetPanelModuleFirmwareValue(ModuleFirmwareValue value, byte panel, PanelModuleNumber module, byte index, ref string text) =>
            Text((buffer, size) => AdiGetPanelModuleFirmwareValue(value, panel, module, index, buffer, size), ref text);

        /// <summary>
        /// Lets the driver fill a buffer and takes its text only when the read is done.
        /// </summary>
        private static bool Text(Func<StringBuilder, int, bool> read, ref string text)
        {
            var buffer = new StringBuilder(TextSize);
            // On failure, text is not touched and the error code is still available to the caller.
            if (!read(buffer, TextSize))
                return false;
            // Copies out the characters the driver wrote into the buffer.
            text = buffer.ToString();
            return true;
        }

        [DllImport(Library, SetLastError = true)]
        private static extern bool AdiGetFirmwareValue(FirmwareValue value, StringBuilder text, int size);

        [DllImport(Library, SetLastError = true)]
        private static extern bool AdiGetModuleName(ModuleNumber module, StringBuilder text, int size);

        [DllImport(Library, SetLastError = true)]
        private static extern bool AdiGetPanelModuleName(byte panel, PanelModuleNumber module, StringBuilder text, int size);

        [DllImport(Library, SetLastError = true)]
        private static extern bool AdiGetModuleFactoryValue(ModuleFactoryValue value, ModuleNumber module, byte index, StringBuilder text, int size);

        /// <summary>
        /// A ref uint is passed as a pointer to the caller's variable, so the driver writes
        /// straight into it.
        /// </summary>
        [DllImport(Library, SetLastError = true)]
        private static extern bool AdiGetModuleFactoryValue(ModuleFactoryValue value, ModuleNumber module, byte index, ref uint data, int size);

        [DllImport(Library, SetLastError = true)]
        private static extern bool AdiGetModuleFactoryValue(ModuleFactoryValue value, ModuleNumber module, byte index, ref ushort data, int size);

        /// <summary>
        /// Same entry point as the uint overload; only the pointer type differs on the managed
        /// side.
        /// </summary>
        [DllImport(Library, SetLastError = true)]
        private static extern bool AdiGetModuleStatisticsValue(ModuleStatisticsValue value, ModuleNumber module, byte index, ref float data, int size);

        [DllImport(Library, SetLastError = true)]
        private static extern bool AdiGetModuleStatisticsValue(ModuleStatisticsValue value, ModuleNumber module, byte index, ref uint data, int size);

        [DllImport(Library, SetLastError = true)]
        private static extern bool AdiGetPanelModuleStatisticsValue(ModuleStatisticsValue value, byte panel, PanelModuleNumber module, byte index, ref float data, int size);

        [DllImport(Library, SetLastError = true)]
        private static extern bool AdiGetPanelModuleStatisticsValue(ModuleStatisticsValue value, byte panel, PanelModuleNumber module, byte index, ref uint data, int size);

        [DllImport(Library, SetLastError = true)]
        private static extern bool AdiGetModuleFanValue(ModuleFanValue value, ModuleNumber module, byte fan, ref float data, int size);

        [DllImport(Library, SetLastError = true)]
        private static extern bool AdiGetModuleFanValue(ModuleFanValue value, ModuleNumber module, byte fan, ref uint data, int size);

        [DllImport(Library, SetLastError = true)]
        private static extern bool AdiGetModuleFirmwareValue(ModuleFirmwareValue value, ModuleNumber module, byte index, StringBuilder text, int size);

        [DllImport(Library, SetLastError = true)]
        private static extern bool AdiGetPanelModuleFirmwareValue(ModuleFirmwareValue value, byte panel, PanelModuleNumber module, byte index, StringBuilder text, int size);
    }
}
