/*
 * Prints lifetime usage statistics for hardware modules and panel modules to the console by
 * calling native methods. Main walks every ModuleNumber value and resolves a display name, falling
 * back to a numbered label when the name lookup returns false. For each module it reads time and
 * counter pairs for statistic indices 0 to 2 and fan indices 0 to 3, printing a line only when
 * both values of a pair are read. A second pass covers panels 0 to 15 crossed with every
 * PanelModuleNumber value, using indices 0 and 1 only.
 */
namespace VALVINOR.Adi {
    using VALVINOR.Adi.Interop;
    using System;

    class Statistics {
        private static void Main() {
            // Declared once and passed by ref on every iteration; when the lookup fails, the
            // fallback assignment replaces whatever the previous module left, so the old name is
            // not printed.
            string moduleName = null;
            foreach (ModuleNumber module in Enum.GetValues(typeof(ModuleNumber))) {
                if (!NativeMethods.AdiGetModuleName(module, ref moduleName)) {
                    // The fallback uses the enum's numeric value, so a module whose value is 3
                    // prints as "Module 3".
                    moduleName = string.Format("Module {0}", (byte) module);
                }

                float powerOnHours = 0;
                uint powerOns = 0;
                // The && short-circuits, so the counter is not queried when the time read fails,
                // and the line is printed only when both reads succeed.
                if (NativeMethods.AdiGetModuleStatisticsValue(ModuleStatisticsValue.Time, module, 0, ref powerOnHours) &&
                    NativeMethods.AdiGetModuleStatisticsValue(ModuleStatisticsValue.Counter, module, 0, ref powerOns)) {

                    Console.WriteLine(string.Format("{0} power-on: {1:0.00} hours, {2} cycles", moduleName, powerOnHours, powerOns));
                }

                float backlightOnHours = 0;
                uint backlightOns = 0;
                if (NativeMethods.AdiGetModuleStatisticsValue(ModuleStatisticsValue.Time, module, 1, ref backlightOnHours) &&
                    NativeMethods.AdiGetModuleStatisticsValue(ModuleStatisticsValue.Counter, module, 1, ref backlightOns)) {

                    Console.WriteLine(string.Format("{0} backlight on: {1:0.00} hours, {2} cycles", moduleName, backlightOnHours, backlightOns));
                }

                float powerFailHours = 0;
                uint powerFails = 0;
                if (NativeMethods.AdiGetModuleStatisticsValue(ModuleStatisticsValue.Time, module, 2, ref powerFailHours) &&
                    NativeMethods.AdiGetModuleStatisticsValue(ModuleStatisticsValue.Counter, module, 2, ref powerFails)) {

                    Console.WriteLine(string.Format("{0} UPS on battery: {1:0.00} hours, {2} cycles", moduleName, powerFailHours, powerFails));
                }

                // Fan indices 0 to 3 are probed on every module; a fan that returns false on
                // either read is skipped without output.
                for (byte f = 0; f < 4; f++) {
                    float fanOnHours = 0;
                    uint fanCycles = 0;
                    if (NativeMethods.AdiGetModuleFanValue(ModuleFanValue.FanOnTime, module, f, ref fanOnHours) &&
                        NativeMethods.AdiGetModuleFanValue(ModuleFanValue.FanCycles, module, f, ref fanCycles)) {

                        // Fan lines label the module by its numeric value, not by the resolved
                        // moduleName.
                        Console.WriteLine(string.Format("Module {0} fan {1} on: {2:0.00} hours, {3} cycles", (byte) module, f, fanOnHours, fanCycles));
                    }
                }
            }

            string panelModuleName = null;
            // Each of panels 0 to 15 is paired with every PanelModuleNumber value, and only
            // statistic indices 0 and 1 are read; panels get no UPS or fan queries.
            for (byte panel = 0; panel < 16; panel++) {
                foreach (PanelModuleNumber module in Enum.GetValues(typeof(PanelModuleNumber))) {
                    if (!NativeMethods.AdiGetPanelModuleName(panel, module, ref panelModuleName)) {
                        // For panel 2 and module value 5 the fallback label is "Panel 2 module 5".
                        panelModuleName = string.Format("Panel {0} module {1}", panel, (byte) module);
                    }

                    float powerOnHours = 0;
                    uint powerOns = 0;
                    if (NativeMethods.AdiGetPanelModuleStatisticsValue(ModuleStatisticsValue.Time, panel, module, 0, ref powerOnHours) &&
                        NativeMethods.AdiGetPanelModuleStatisticsValue(ModuleStatisticsValue.Counter, panel, module, 0, ref powerOns)) {

                        Console.WriteLine(string.Format("{0} power-on: {1:0.00} hours, {2} cycles", panelModuleName, powerOnHours, powerOns));
                    }

                    float backlightOnHours = 0;
                    uint backlightOns = 0;
                    if (NativeMethods.AdiGetPanelModuleStatisticsValue(ModuleStatisticsValue.Time, panel, module, 1, ref backlightOnHours) &&
                        NativeMethods.AdiGetPanelModuleStatisticsValue(ModuleStatisticsValue.Counter, panel, module, 1, ref backlightOns)) {

                        Console.WriteLine(string.Format("{0} backlight-on: {1:0.00} hours, {2} cycles", panelModuleName, backlightOnHours, backlightOns));
                    }
                }
            }
        }
    }


}
