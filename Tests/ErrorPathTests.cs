/*
 * Runs whole programs against prepared device files and checks exit codes, final error lines and
 * the device file left behind after bad input or failing driver calls. Each test goes through
 * Adi.Run, so every case gets its own process and temporary folder.
 */
using Xunit;

namespace VALVINOR.Adi.Tests
{
    /// <summary>
    /// The rules and error paths that the programs rest on; the stand-in's code for a value the
    /// device lacks is 101, for a value out of range 102.
    /// </summary>
    public class ErrorPathTests
    {
        [Fact]
        public void PanelOrModuleNumberMustBeBelowSixteen()
        {
            foreach (var program in new[] { "UsbState", "Display", "Leds", "PcInfo" })
            {
                // "x" is not a number and 16 is one past the last ModuleNumber, so both must end
                // the program with exit code 1.
                foreach (var input in new[] { "x\n", "16\n" })
                {
                    var result = Adi.Run(program, "panel.0.leds 1\n", input);

                    Assert.Equal(1, result.ExitCode);
                    Assert.EndsWith("ERROR: invalid value\n", result.Output);
                }
            }
        }

        [Fact]
        public void PanelTheDeviceLacksCannotBeSelected()
        {
            // UsbState reads the code with Marshal.GetLastWin32Error, Display with AdiGetLastError.
            foreach (var program in new[] { "UsbState", "Display" })
            {
                // The device file has only panel 0, so panel 7 cannot be selected.
                var result = Adi.Run(program, "panel.0.brightness 50\n", "7\n");

                Assert.Equal(1, result.ExitCode);
                Assert.EndsWith("ERROR: can't select panel (error 101)\n", result.Output);
            }
        }

        [Fact]
        public void ValueTheDeviceLacksIsReportedAndTheProgramGoesOn()
        {
            var voltages = Adi.Run("Voltages", "vin 24100\nwcpu 15000\n");
            // Voltages gets no vbat line and PcInfo no model for module 7, so those reads fail
            // while the later ones still print.
            var pcInfo = Adi.Run("PcInfo", "module.7.vendor 1\n", "7\n");

            Assert.Equal("ERROR: can't get battery voltage (error 101)\nVin: 24100 mV\nWcpu: 15000 mV\n", voltages.Output);
            Assert.Contains("Module name: 7\nERROR: can't get model number (error 101)\n", pcInfo.Output);
            Assert.Contains("Vendor ID: 00000001h (1)\n", pcInfo.Output);
        }

        [Fact]
        public void DisplayInAutoModeHandsBackTheEqualizerValue()
        {
            // Input selects panel 1, keeps brightness 40 and turns auto on; no value is asked for,
            // so eq.value stays 12.
            var result = Adi.Run("Display", "panel.1.brightness 40\npanel.1.eq.auto 0\npanel.1.eq.value 12\n", "1\n40\n1\n");

            Assert.Equal(0, result.ExitCode);
            Assert.DoesNotContain("Enter new equalizer value", result.Output);
            Assert.Equal("panel.1.brightness 40\npanel.1.eq.auto 1\npanel.1.eq.value 12\n", result.Device);
        }

        [Fact]
        public void WatchdogTimeAboveRangeIsRefused()
        {
            // 70000 is refused as the first time; the next input, 300, is taken as the maximum, so
            // the refused minimum is not asked for again.
            var result = Adi.Run("Watchdog", "watchdog.min 100\nwatchdog.max 2000\n", "70000\n300\nq", terminal: true);

            Assert.Contains("ERROR: can't set watchdog time (error 102)\n", result.Output);
            Assert.Contains("Watchdog time set to max. 300 ms\n", result.Output);
        }
    }
}
