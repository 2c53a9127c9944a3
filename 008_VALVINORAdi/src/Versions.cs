/*
 * Prints FPGA firmware versions, first for each ModuleNumber value and then for each
 * PanelModuleNumber value on panels 0 through 15, using native interop queries. A failed name
 * lookup falls back to a numbered label, and a failed version query skips that module silently.
 */
using VALVINOR.Adi.Interop;
using System;

namespace VALVINOR.Adi
{
    class Versions
    {
        static int Main(string[] args)
        {
            // Reused across iterations and filled by reference by the native calls.
            string moduleName = null;
            string moduleVersion = null;

            foreach (ModuleNumber moduleNumber in Enum.GetValues(typeof(ModuleNumber)))
            {
                // On failure the enum's byte value labels the module, so value 3 prints "Module
                // 3".
                if (!NativeMethods.AdiGetModuleName(moduleNumber, ref moduleName))
                    moduleName = $"Module {(byte)moduleNumber}";

                if (NativeMethods.AdiGetModuleFirmwareValue(ModuleFirmwareValue.FpgaVersion, moduleNumber, 0, ref moduleVersion))
                    Console.WriteLine($"{moduleName} FPGA version: {moduleVersion}");
            }

            string panelModuleName = null;
            string panelModuleVersion = null;

            for (byte panelNum = 0; panelNum < 16; panelNum++)
                foreach (PanelModuleNumber moduleNumber in Enum.GetValues(typeof(PanelModuleNumber)))
                {
                    // A failed lookup gives labels such as "Panel 2 module 1".
                    if (!NativeMethods.AdiGetPanelModuleName(panelNum, moduleNumber, ref panelModuleName))
                        panelModuleName = $"Panel {panelNum} module {(byte)moduleNumber}";

                    if (NativeMethods.AdiGetPanelModuleFirmwareValue(ModuleFirmwareValue.FpgaVersion, panelNum, moduleNumber, 0, ref panelModuleVersion))
                        Console.WriteLine($"{panelModuleName} FPGA version: {panelModuleVersion}");
                }

            return 0;
        }
    }
}
