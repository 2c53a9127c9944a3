/*
 * Reads three voltages through the native AdiGetVoltage call and prints each in mV, or the
 * Marshal.GetLastWin32Error code when the call returns false.
 */
using System;
using System.Runtime.InteropServices;
using VALVINOR.Adi.Interop;

namespace VALVINOR.Adi
{
  class Voltages
  {
    static int Main()
    {
      // One buffer serves all three calls, but it is printed only after a true return.
      int value = 0;

      if (NativeMethods.AdiGetVoltage(VoltageValue.VbatInmV, ref value))
      {
        Console.WriteLine(String.Format("Vbat: {0} mV", value));
      }
      else
      {
        // The error code is read as a format argument, before String.Format or WriteLine run.
        Console.WriteLine(String.Format("ERROR: can't get battery voltage (error {0})",
                                        Marshal.GetLastWin32Error()));
      }

      if (NativeMethods.AdiGetVoltage(VoltageValue.VinInmV, ref value))
      {
        Console.WriteLine(String.Format("Vin: {0} mV", value));
      }
      else
      {
        Console.WriteLine(String.Format("ERROR: can't get input voltage (error {0})",
                                        Marshal.GetLastWin32Error()));
      }

      if (NativeMethods.AdiGetVoltage(VoltageValue.WcpuInmV, ref value))
      {
        Console.WriteLine(String.Format("Wcpu: {0} mV", value));
      }
      else
      {
        Console.WriteLine(String.Format("ERROR: can't get CPU power (error {0})",
                                        Marshal.GetLastWin32Error()));
      }

      // Returns 0 even when every reading fails.
      return 0;
    }
  }
}
