/*
 * Asks for a panel number, selects that panel through native calls and reads its LED count, then
 * runs an interactive loop. Each keypress other than Q moves one shared fill value a step through
 * a fixed cycle and writes a 32-byte buffer of that value to the current key layer. The same
 * buffer is then read back from that layer and printed in hex. The panel must be selected before
 * any LED query, and the layer is fetched again on every pass before the write and read.
 */
using System;
using System.Linq;

namespace VALVINOR.Adi
{
    class Leds
    {
        static int Main()
        {
            Console.WriteLine("Enter panel number (0 to 15): ");
            string input = Console.ReadLine();
            // TryParse rejects text that is not a number from 0 to 255, and the extra check
            // narrows this to 0–15; either failure exits with code 1.
            if (!byte.TryParse(input, out byte panel) || panel >= 16)
            {
                Console.WriteLine("ERROR: invalid value");
                return 1;
            }

            if (!Interop.NativeMethods.AdiSelectPanel(panel))
            {
                Console.WriteLine($"ERROR: can't select panel {panel} (error {Interop.NativeMethods.AdiGetLastError()})");
                return 1;
            }

            byte lightCount = 0;
            // lightCount starts at 0 and is passed by ref, so if this query fails it stays 0 and
            // the check below exits with code 0.
            if (Interop.NativeMethods.AdiGetLedCount(ref lightCount))
            {
                Console.WriteLine($"LED count: {lightCount}");
            }
            else
            {
                Console.WriteLine($"ERROR: can't get LED count (error {Interop.NativeMethods.AdiGetLastError()})");
            }

            if (lightCount == 0)
            {
                return 0;
            }

            byte color = 0;
            Console.WriteLine("Press return to toggle the LED matrix - quit with 'q'...\n");
            byte layer = 0;
            // Any key other than Q advances one step, and ReadKey(true) keeps the pressed key from
            // being echoed.
            while (Console.ReadKey(true).Key != ConsoleKey.Q)
            {
                // Starting from 0, successive presses give 0x55, 0xAA, 0xFF, then 0x00, and the
                // cycle repeats.
                if (color == 0)
                {
                    color = 0x55;
                }
                else if (color == 0x55)
                {
                    color = 0xAA;
                }
                else if (color == 0xAA)
                {
                    color = 0xFF;
                }
                else
                {
                    color = 0x00;
                }
                byte[] leds = Enumerable.Repeat(color, 32).ToArray();

                // Get the LED layer the keys belong to
                if (!Interop.NativeMethods.AdiGetKeyLayer(ref layer))
                {
                    Console.WriteLine($"ERROR: can't get LED layer (error {Interop.NativeMethods.AdiGetLastError()})");
                }

                if (!Interop.NativeMethods.AdiSetLedMatrix(layer, leds))
                {
                    Console.WriteLine($"ERROR: can't set LED matrix (error {Interop.NativeMethods.AdiGetLastError()})");
                }

                if (Interop.NativeMethods.AdiGetLedMatrix(layer, leds))
                {
                    Console.WriteLine("LED Matrix:");
                    for (int l = 0; l < leds.Length; l++)
                    {
                        Console.Write($"{leds[l]:X2}");
                        // Adds a space after every fourth byte, so 32 bytes of 0x55 print as eight
                        // groups of 55555555.
                        if (l % 4 == 3)
                        {
                            Console.Write(" ");
                        }
                    }
                    Console.WriteLine();
                }
                else
                {
                    Console.WriteLine($"ERROR: can't get LED matrix (error {Interop.NativeMethods.AdiGetLastError()})");
                }
            }
            return 0;
        }
    }
}
