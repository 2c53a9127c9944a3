/*
 * Reads a panel number, selects that panel through native calls, then reads the enabled state of
 * five USB ports into a cached array. Keypresses then toggle one port or all of them until 'q' is
 * pressed. The panel is selected before any port is read or set. Each toggle writes the inverse of
 * the cached state and reverts the cache if the write fails.
 */
using System;
using System.Runtime.InteropServices;

using VALVINOR.Adi.Interop;

namespace VALVINOR.Adi
{
    class UsbState
    {
        static int Main()
        {
            Console.WriteLine("Enter panel number(0 to 15): ");
            byte panel;
            // TryParse fails on non-numeric text or anything outside 0–255; the range check then
            // narrows this to 0–15, so "16" parses but is still rejected.
            if (!byte.TryParse(Console.ReadLine(), out panel) ||
                (panel < 0 || panel >= 16))
            {
                Console.WriteLine("ERROR: invalid value");
                return 1;
            }
            if (!NativeMethods.AdiSelectPanel(panel))
            {
                Console.WriteLine(string.Format("ERROR: can't select panel (error {0})", Marshal.GetLastWin32Error()));
                return 1;
            }

            bool[] usbState = new bool[5];
            // Ports are addressed as offsets from ADI_HW_USB0, so i = 3 gives ADI_HW_USB0 + 3. Any
            // failed read exits with 1 before the toggle loop starts.
            for (byte i = 0; i < 5; i++)
            {
                if(NativeMethods.AdiGetHardwareValue(HardwareValue.ADI_HW_USB0 + i, ref usbState[i]))
                {
                    Console.WriteLine(string.Format("USB{0}: {1}", i, usbState[i] ? "enabled" : "disabled"));
                }
                else
                {
                    Console.WriteLine(string.Format("ERROR: can't get state of USB{0} (error {1})", i, Marshal.GetLastWin32Error()));
                    return 1;
                }
            }

            Console.WriteLine("Which USB port do you want to toggle? (0 to 4) -press 'a' for all - quit with 'q': ");
            ConsoleKey key;
            // ReadKey(true) does not echo the key; 'q' leaves the loop and returns 0.
            while ((key = Console.ReadKey(true).Key) != ConsoleKey.Q)
            {
                // Only 'a' and the top-row digit keys 0–4 pass, and numpad digits are distinct
                // ConsoleKey values, so they are rejected.
                if((key != ConsoleKey.A) && (key < ConsoleKey.D0 || key > ConsoleKey.D4))
                {
                    Console.WriteLine("ERROR: invalid value");
                    continue;
                }

                if(key == ConsoleKey.A)
                {
                    // A failed port reverts only its own cached state and does not stop the
                    // remaining ports.
                    for (byte i = 0; i < 5; i++)
                    {
                        usbState[i] = !usbState[i];
                        if (NativeMethods.AdiSetHardwareValue(HardwareValue.ADI_HW_USB0 + i, usbState[i]))
                        {
                            Console.WriteLine(string.Format("USB{0} {1}", i, usbState[i] ? "enabled" : "disabled"));
                        }
                        else
                        {
                            Console.WriteLine(string.Format("ERROR: can't set USB state (error {0})", Marshal.GetLastWin32Error()));
                            usbState[i] = !usbState[i];
                        }
                    }
                    continue;
                }

                // The digit keys are consecutive, so D3 minus D0 gives port 3.
                int port = key - ConsoleKey.D0;
                // The cached state is flipped before the call and flipped back if setting fails, so
                // it keeps matching the port.
                usbState[port] = !usbState[port];
                if (NativeMethods.AdiSetHardwareValue(HardwareValue.ADI_HW_USB0 + port, usbState[port]))
                {
                    Console.WriteLine(string.Format("USB{0} {1}", port, usbState[port] ? "enabled" : "disabled"));
                }
                else
                {
                    Console.WriteLine(string.Format("ERROR: can't set USB state (error {0})", Marshal.GetLastWin32Error()));
                    usbState[port] = !usbState[port];
                }
            }

            return 0;
        }
    }
}
