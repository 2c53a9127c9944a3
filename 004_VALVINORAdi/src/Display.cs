/*
 * Console tool that asks for a panel number, selects that panel through native calls, then reads,
 * shows and updates its display brightness and equalizer from typed values. Main exits with 1 on
 * bad input, a failed panel select or a failed equalizer read, and with 0 otherwise, even when a
 * set call fails.
 */
using System;
using VALVINOR.Adi.Interop;

namespace VALVINOR.Adi
{
    class Display
    {
        static int Main()
        {
            // Enter panel number
            Console.WriteLine("Enter a panel number (0 to 15): ");
            // TryParse into a byte fails for text outside 0 to 255, and the range check then
            // narrows to 0 to 15, so "16" parses but is rejected.
            if (!byte.TryParse(Console.ReadLine(), out var panelNum) ||
                panelNum < 0 || panelNum >= 16)
            {
                Console.WriteLine("ERROR: invalid value");
                return 1;             // enter invalid parameters and exit
            }

            // Panel select
            if (!NativeMethods.AdiSelectPanel(panelNum))
            {
                Console.WriteLine($"ERROR: can't select panel (error {NativeMethods.AdiGetLastError()})");
                return 1;             // can't select panel, exit
            }

            // Adjust brightness
            byte brightness = 0;
            // A failed brightness read is only reported; the program still asks for a new
            // brightness.
            if (!NativeMethods.AdiGetDisplayBrightness(ref brightness))
            {
                Console.WriteLine($"ERROR: can't get brightness (error {NativeMethods.AdiGetLastError()})");
            }
            else
            {
                Console.WriteLine($"Brightness: {brightness}%");
            }

            Console.WriteLine("Enter new brightness (0 to 100%): ");
            // This overwrites the brightness just read with the typed value.
            if (!byte.TryParse(Console.ReadLine(), out brightness) ||
                brightness < 0 || brightness > 100)
            {
                Console.WriteLine("ERROR: invalid value");
                return 1;           // enter invalid parameters and exit
            }

            // A failed set is reported but does not change the exit code.
            if (!NativeMethods.AdiSetDisplayBrightness(brightness))
            {
                Console.WriteLine($"ERROR: can't set brightness (error {NativeMethods.AdiGetLastError()})");
            }

            // Adjust equalizer
            bool bEqAuto = false;
            byte equalizer = 0;
            // Unlike the brightness read, a failed equalizer read ends the program with 1.
            if (!NativeMethods.AdiGetDisplayEqualizer(ref bEqAuto, ref equalizer))
            {
                Console.WriteLine($"ERROR: can't get display equalizer mode and value (error {NativeMethods.AdiGetLastError()})");
                return 1;
            }

            Console.WriteLine($"{(bEqAuto ? "Auto mode" : "User mode")}, equalizer value: {equalizer}");
            Console.WriteLine("Enter new equalizer mode (1=auto or 0=user): ");
            if (!byte.TryParse(Console.ReadLine(), out var autoMode) ||
                autoMode < 0 || autoMode > 1)
            {
                Console.WriteLine("ERROR: invalid value");
                return 1;           // enter invalid parameters and exit
            }

            bEqAuto = autoMode != 0;

            // In auto mode no value is asked for, so the equalizer value read above is sent back
            // unchanged.
            if (!bEqAuto)
            {
                Console.WriteLine("Enter new equalizer value (0=strong to 15=weak): ");
                if (!byte.TryParse(Console.ReadLine(), out equalizer) ||
                    equalizer < 0 || equalizer > 15)
                {
                    Console.WriteLine("ERROR: invalid value");
                    return 1;           // enter invalid parameters and exit
                }
            }

            if (!NativeMethods.AdiSetDisplayEqualizer(bEqAuto, equalizer))
            {
                Console.WriteLine($"ERROR: can't set equalizer mode and value (error {NativeMethods.AdiGetLastError()})");
            }

            // Reached after both set calls whether or not they succeeded.
            return 0;
        }
    }
}
