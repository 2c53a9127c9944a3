/*
 * Console program that asks the native interop layer for the system BIOS version and prints it, or
 * prints the last Win32 error code if the call fails.
 */
using System;
using VALVINOR.Adi.Interop;
using System.Runtime.InteropServices;

namespace VALVINOR.Adi
{
    class BiosVersion
    {
        static int Main()
        {
            string version;
            if (NativeMethods.AdiGetFirmwareValue(FirmwareValue.SystemBiosVersion, out version))
                Console.WriteLine("BIOS version: " + version);
            else
                Console.WriteLine( string.Format("ERROR: can't get BIOS version (error {0})", Marshal.GetLastWin32Error()) );

            // The exit code is zero whether or not the lookup succeeded.
            return 0;
        }
    }
}
