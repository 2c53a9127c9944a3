/*
 * Reads a module number from the console, validates it against the 0 to 15 range, and then reports
 * that module's name and factory data through native calls in `NativeMethods`. Each factory query
 * writes into one of three shared variables passed by `ref`, so the variable's type (string, uint
 * or ushort) decides which value form comes back. Each query either prints its value or prints an
 * error line with `Marshal.GetLastWin32Error`, and the next query runs either way.
 */
using VALVINOR.Adi.Interop;
using System;
using System.Runtime.InteropServices;

namespace VALVINOR.Adi
{
    internal class PcInfo
    {
        private static int Main()
        {
            // Enum form of the validated input byte, used by the name query and by each factory
            // query.
            ModuleNumber moduleNumber;
            // Buffers reused by every query of the matching type, so each printed value comes from
            // the call just before it.
            string stringValue = null;
            uint valueUInt = 0;
            ushort valueUShort = 0;

            Console.WriteLine("Enter module number (0 to 15): ");
            byte number;
            // Input such as "abc" or "300" fails `TryParse`, while "16" parses but fails the upper
            // bound, and both cases take the error exit.
            if (!byte.TryParse(Console.ReadLine(), out number) ||
                number < 0 || number >= 16)
            {
                Console.WriteLine("ERROR: invalid value");
                // Exit code 1 is returned only for rejected input.
                return 1;
            }
            moduleNumber = (ModuleNumber)number;
            string moduleName = null;
            // `moduleName` starts as null and is filled through `ref` when the lookup succeeds.
            if (!NativeMethods.AdiGetModuleName(moduleNumber, ref moduleName))
            {
                // Use number as module name
                moduleName = number.ToString();
            }
            Console.WriteLine("Module name: " + moduleName);

            if (NativeMethods.AdiGetModuleFactoryValue(ModuleFactoryValue.ModelNumber, moduleNumber, 0, ref stringValue))
            {
                Console.WriteLine("Model number: " + stringValue);
            }
            else
            {
                // The error code is read straight after the failed call, before any later native
                // call runs.
                Console.WriteLine(string.Format("ERROR: can't get model number (error {0})", Marshal.GetLastWin32Error()));
            }

            if (NativeMethods.AdiGetModuleFactoryValue(ModuleFactoryValue.HardwareRevision, moduleNumber, 0, ref stringValue))
            {
                Console.WriteLine("HW revision: " + stringValue);
            }
            else
            {
                Console.WriteLine(string.Format("ERROR: can't get hardware revision (error {0})", Marshal.GetLastWin32Error()));
            }

            if (NativeMethods.AdiGetModuleFactoryValue(ModuleFactoryValue.SerialNumber, moduleNumber, 0, ref stringValue))
            {
                Console.WriteLine("Serial number: " + stringValue);
            }
            else
            {
                Console.WriteLine(string.Format("ERROR: can't get serial number (error {0})", Marshal.GetLastWin32Error()));
            }

            if (NativeMethods.AdiGetModuleFactoryValue(ModuleFactoryValue.VendorId, moduleNumber, 0, ref valueUInt))
            {
                // With `X8`, a value of 4660 prints as "00001234h (4660)".
                Console.WriteLine(string.Format("Vendor ID: {0:X8}h ({1})", valueUInt, valueUInt));
            }
            else
            {
                Console.WriteLine(string.Format("ERROR: can't get vendor ID (error {0})", Marshal.GetLastWin32Error()));
            }

            if (NativeMethods.AdiGetModuleFactoryValue(ModuleFactoryValue.ModuleId, moduleNumber, 0, ref valueUInt))
            {
                Console.WriteLine(string.Format("Device ID: {0:X8}h ({1})", valueUInt, valueUInt));
            }
            else
            {
                Console.WriteLine(string.Format("ERROR: can't get device ID (error {0})", Marshal.GetLastWin32Error()));
            }

            if (NativeMethods.AdiGetModuleFactoryValue(ModuleFactoryValue.CompatibilityId, moduleNumber, 0, ref valueUShort))
            {
                // Compatibility IDs come back as ushort, so `X4` pads them to four hex digits, for
                // example "00FFh (255)".
                Console.WriteLine(string.Format("Compat.ID: {0:X4}h ({1})", valueUShort, valueUShort));
            }
            else
            {
                Console.WriteLine(string.Format("ERROR: Can't get compatibility ID (error {0})", Marshal.GetLastWin32Error()));
            }

            if (NativeMethods.AdiGetModuleFactoryValue(ModuleFactoryValue.ParentModuleId, moduleNumber, 0, ref valueUInt))
            {
                Console.WriteLine(string.Format("Parent Device ID: {0:X8}h ({1})", valueUInt, valueUInt));
            }
            else
            {
                Console.WriteLine(string.Format("ERROR: can't get parent device ID (error {0})", Marshal.GetLastWin32Error()));
            }

            if (NativeMethods.AdiGetModuleFactoryValue(ModuleFactoryValue.ParentCompatibilityId, moduleNumber, 0, ref valueUShort))
            {
                Console.WriteLine(string.Format("Parent compat.ID: {0:X4}h ({1})", valueUShort, valueUShort));
            }
            else
            {
                Console.WriteLine(string.Format("ERROR: can't get parent compatibility ID (error {0})", Marshal.GetLastWin32Error()));
            }

            // Returns 0 even when some or all factory queries failed, since those failures are
            // only printed.
            return 0;
        }
    }
}
