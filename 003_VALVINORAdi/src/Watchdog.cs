/*
 * Reads the watchdog's minimal and maximal times through native calls, asks for new values and
 * writes them, then toggles the watchdog once per key press until Q is pressed, and finally writes
 * zero to both times. Every native call returns a bool, and on false the program prints the code
 * from AdiGetLastError and carries on.
 */
using System;

using VALVINOR.Adi.Interop;

namespace VALVINOR.Adi
{
	class Watchdog
	{
		static int Main()
		{
			// One variable holds both values read, each parsed input and the final zero; it needs
			// a value before it can be passed by ref.
			int watchdogTimeout = 0;

			// get the current watchdog time (minimal time)
			if (NativeMethods.AdiGetWatchdogValue(WatchdogValue.WatchdogMinimalTime, ref watchdogTimeout))
				Console.WriteLine(String.Format("Watchdog time: min. {0} ms", watchdogTimeout));
			else
				Console.WriteLine(String.Format("ERROR: can't get watchdog min. time (error {0})", NativeMethods.AdiGetLastError()));

			// get the current watchdog time (maximal time)
			if (NativeMethods.AdiGetWatchdogValue(WatchdogValue.WatchdogMaximalTime, ref watchdogTimeout))
				Console.WriteLine(String.Format("Watchdog time: max. {0} ms", watchdogTimeout));
			else
				Console.WriteLine(String.Format("ERROR: can't get watchdog max. time (error {0})", NativeMethods.AdiGetLastError()));

			// set the new watchdog minimal time
			Console.WriteLine("Enter new min. time (0 to 65535): ");

			// Non-numeric input exits with code 1 before anything is written.
			if (!int.TryParse(Console.ReadLine(), out watchdogTimeout))
			{
				Console.WriteLine("ERROR: invalid value");
				return 1;
			}

			if (NativeMethods.AdiSetWatchdogValue(WatchdogValue.WatchdogMinimalTime, watchdogTimeout))
				Console.WriteLine(String.Format("Watchdog time set to min. {0} ms", watchdogTimeout));
			else
				Console.WriteLine(String.Format("ERROR: can't set watchdog time (error {0})", NativeMethods.AdiGetLastError()));

			// set the new watchdog maximal time
			Console.WriteLine("Enter new max. time (0 to 65535): ");

			// Exiting here leaves the new minimal time in place and skips the zeroing at the end.
			if (!int.TryParse(Console.ReadLine(), out watchdogTimeout))
			{
				Console.WriteLine("ERROR: invalid value");
				return 1;
			}

			if (NativeMethods.AdiSetWatchdogValue(WatchdogValue.WatchdogMaximalTime, watchdogTimeout))
				Console.WriteLine(String.Format("Watchdog time set to max. {0} ms", watchdogTimeout));
			else
				Console.WriteLine(String.Format("ERROR: can't set watchdog time (error {0})", NativeMethods.AdiGetLastError()));

			// toggle the watchdog
			Console.WriteLine("Press return to toggle the watchdog - quit with 'q'...");
			// ReadKey(true) does not echo the key, and any key but Q, not only return, toggles
			// once and prints a dot.
			while (Console.ReadKey(true).Key != ConsoleKey.Q)
			{
				Console.Write(".");

				if (!NativeMethods.AdiToggleWatchdog())
					Console.WriteLine(String.Format("ERROR: can't toggle watchdog (error {0})", NativeMethods.AdiGetLastError()));
			}

			// Both times are written as zero after Q; failures are printed but do not change the
			// exit code.
			watchdogTimeout = 0;

			if (!NativeMethods.AdiSetWatchdogValue(WatchdogValue.WatchdogMinimalTime, watchdogTimeout))
				Console.WriteLine(String.Format("ERROR: can't set watchdog min. time (error {0})", NativeMethods.AdiGetLastError()));

			if (!NativeMethods.AdiSetWatchdogValue(WatchdogValue.WatchdogMaximalTime, watchdogTimeout))
				Console.WriteLine(String.Format("ERROR: can't set watchdog max. time (error {0})", NativeMethods.AdiGetLastError()));

			// Only a parse failure gives exit code 1, so native call failures still end with 0.
			return 0;
		}
	}
}
