/*
 * Each test writes a device file with one key and value per line, runs one program with typed
 * input through Adi.Run, and compares its output and the device file it leaves behind. Programs
 * that read single keys run with terminal: true, and their input strings carry those keys, such as
 * "1", "a" or "q".
 */
using System.IO;
using System.Linq;
using Xunit;

namespace VALVINOR.Adi.Tests
{
    /// <summary>
    /// One test a program: its job done on a small device, as its user runs it.
    /// </summary>
    public class ProgramTests
    {
        [Fact]
        public void BiosVersionPrintsTheVersion()
        {
            var result = Adi.Run("BiosVersion", "bios V1.07 2026-05-04\n");

            Assert.Equal("BIOS version: V1.07 2026-05-04\n", result.Output);
        }

        [Fact]
        public void UsbStateShowsAndTogglesThePorts()
        {
            // Input: panel 2, then key "1" toggles USB1 and "a" toggles all five ports.
            var result = Adi.Run("UsbState", "panel.2.usb.0 1\npanel.2.usb.1 0\npanel.2.usb.2 1\npanel.2.usb.3 0\npanel.2.usb.4 0\n",
                "2\n1aq", terminal: true);

            Assert.Equal(0, result.ExitCode);
            Assert.Contains("USB0: enabled\nUSB1: disabled\nUSB2: enabled\nUSB3: disabled\nUSB4: disabled\n", result.Output);
            // "1" sets USB1 from 0 to 1; "a" then flips every port, so 1,1,1,0,0 becomes
            // 0,0,0,1,1.
            Assert.Contains("USB1 enabled\nUSB0 disabled\nUSB1 disabled\nUSB2 disabled\nUSB3 enabled\nUSB4 enabled\n", result.Output);
            Assert.Equal("panel.2.usb.0 0\npanel.2.usb.1 0\npanel.2.usb.2 0\npanel.2.usb.3 1\npanel.2.usb.4 1\n", result.Device);
        }

        [Fact]
        public void UsbStateTogglesAPortAgainAfterAFailedSet()
        {
            var result = Adi.Run("UsbState", "panel.2.usb.0 1\npanel.2.usb.1 0\npanel.2.usb.2 1\npanel.2.usb.3 0\npanel.2.usb.4 0\n",
                "2\n", terminal: true, type: (process, file) =>
                {
                    // Waits for the prompt so the file is moved only after the first states have
                    // been read.
                    Adi.ReadUntil(process, "quit with 'q': ");
                    // With the device file gone, every driver call fails with code 101.
                    File.Move(file, file + ".away");
                    process.StandardInput.Write("1a");
                    // Six errors: one for "1" and one for each of the five ports toggled by "a".
                    for (int i = 0; i < 6; i++)
                        Adi.ReadUntil(process, "can't set USB state (error 101)");
                    File.Move(file + ".away", file);
                    // With the file back, the same keys give the same result as the plain test,
                    // which shows the failed sets did not change the states the program keeps.
                    process.StandardInput.Write("1aq");
                });

            Assert.Contains("USB1 enabled\nUSB0 disabled\nUSB1 disabled\nUSB2 disabled\nUSB3 enabled\nUSB4 enabled\n", result.Output);
            Assert.Equal("panel.2.usb.0 0\npanel.2.usb.1 0\npanel.2.usb.2 0\npanel.2.usb.3 1\npanel.2.usb.4 1\n", result.Device);
        }

        [Fact]
        public void WatchdogSetsTogglesAndClearsItsTimes()
        {
            // Input sets min 300 and max 4000; afterwards the device holds both times at 0 and the
            // toggle count has gone from 4 to 6.
            var result = Adi.Run("Watchdog", "watchdog.min 100\nwatchdog.max 2000\nwatchdog.toggles 4\n", "300\n4000\n\rxq", terminal: true);

            Assert.Equal(0, result.ExitCode);
            Assert.Contains("Watchdog time: min. 100 ms\nWatchdog time: max. 2000 ms\n", result.Output);
            Assert.Contains("Watchdog time set to min. 300 ms", result.Output);
            Assert.Contains("Watchdog time set to max. 4000 ms", result.Output);
            Assert.DoesNotContain("ERROR", result.Output);
            Assert.Equal("watchdog.min 0\nwatchdog.max 0\nwatchdog.toggles 6\n", result.Device);
        }

        [Fact]
        public void DisplaySetsBrightnessAndEqualizer()
        {
            // Input: panel 1, brightness 75, auto off, equalizer value 9.
            var result = Adi.Run("Display", "panel.1.brightness 40\npanel.1.eq.auto 1\npanel.1.eq.value 5\n", "1\n75\n0\n9\n");

            Assert.Equal(0, result.ExitCode);
            Assert.Contains("Brightness: 40%\n", result.Output);
            Assert.Contains("Auto mode, equalizer value: 5\n", result.Output);
            Assert.Equal("panel.1.brightness 75\npanel.1.eq.auto 0\npanel.1.eq.value 9\n", result.Device);
        }

        [Fact]
        public void LedsStepsTheMatrix()
        {
            // Input "0" selects panel 0, and each of the four following characters before "q"
            // steps to the next pattern.
            var result = Adi.Run("Leds", "panel.0.leds 16\npanel.0.layer 2\n", "0\n\r\r\r\rq", terminal: true);

            Assert.Equal(0, result.ExitCode);
            Assert.Contains("LED count: 16\n", result.Output);
            // Eight groups of eight hex digits make the 32 bytes that the LED matrix calls fill.
            string Matrix(string bytes) => "LED Matrix:\n" + string.Concat(Enumerable.Repeat(bytes + " ", 8)) + "\n";
            Assert.Contains(Matrix("55555555") + Matrix("AAAAAAAA") + Matrix("FFFFFFFF") + Matrix("00000000"), result.Output);
            // The 64 zeros are the last pattern's 32 bytes, stored under layer 2 from the device
            // file.
            Assert.Contains("panel.0.matrix.2 " + new string('0', 64) + "\n", result.Device);
        }

        [Fact]
        public void PcInfoPrintsNameAndFactoryValues()
        {
            var result = Adi.Run("PcInfo",
                "module.5.name IO board\nmodule.5.model IO-16\nmodule.5.revision A\nmodule.5.serial 4711\nmodule.5.vendor 255\n" +
                "module.5.id 0x00000416\nmodule.5.compat 0x0102\nmodule.5.parent 0x640\nmodule.5.parentcompat 1\n", "5\n");

            Assert.Equal(0, result.ExitCode);
            // IDs print as zero-padded hex and then decimal: 0x416 is 1046, the 2-byte 0x0102 is
            // 258 and 0x640 is 1600.
            Assert.EndsWith("Module name: IO board\nModel number: IO-16\nHW revision: A\nSerial number: 4711\n" +
                "Vendor ID: 000000FFh (255)\nDevice ID: 00000416h (1046)\nCompat.ID: 0102h (258)\n" +
                "Parent Device ID: 00000640h (1600)\nParent compat.ID: 0001h (1)\n", result.Output);
        }

        [Fact]
        public void StatisticsPrintsWhatTheModulesHold()
        {
            // module.0.hours.1 has no matching cycles entry, so no backlight line is printed for
            // CPU board.
            var result = Adi.Run("Statistics",
                "module.0.name CPU board\nmodule.0.hours.0 12.5\nmodule.0.cycles.0 7\nmodule.0.hours.1 3\n" +
                "module.3.hours.2 1.25\nmodule.3.cycles.2 2\nmodule.3.fan.1.hours 10\nmodule.3.fan.1.cycles 4\n" +
                "panel.2.module.1.name Keyboard\npanel.2.module.1.hours.1 8\npanel.2.module.1.cycles.1 9\npanel.5.module.0.hours.0 1\npanel.5.module.0.cycles.0 1\n");

            // Index 0 is power-on, 1 backlight and 2 UPS on battery; modules without a name print
            // as "Module 3" or "Panel 5 module 0", and hours always show two decimals.
            Assert.Equal("CPU board power-on: 12.50 hours, 7 cycles\nModule 3 UPS on battery: 1.25 hours, 2 cycles\n" +
                "Module 3 fan 1 on: 10.00 hours, 4 cycles\nKeyboard backlight-on: 8.00 hours, 9 cycles\n" +
                "Panel 5 module 0 power-on: 1.00 hours, 1 cycles\n", result.Output);
        }

        [Fact]
        public void VersionsPrintsTheFpgaVersions()
        {
            var result = Adi.Run("Versions",
                "module.0.name CPU board\nmodule.0.fpga 1.08\nmodule.9.fpga 2.0\nmodule.9.name IO\npanel.4.module.1.fpga 3.1\n");

            // module.9.name comes after its fpga entry in the file, yet the name is still used, so
            // the order of entries does not matter.
            Assert.Equal("CPU board FPGA version: 1.08\nIO FPGA version: 2.0\nPanel 4 module 1 FPGA version: 3.1\n", result.Output);
        }

        [Fact]
        public void VoltagesPrintsTheReadings()
        {
            // Each reading prints in millivolts in the order vbat, vin, wcpu.
            var result = Adi.Run("Voltages", "vbat 3012\nvin 24100\nwcpu 15000\n");

            Assert.Equal("Vbat: 3012 mV\nVin: 24100 mV\nWcpu: 15000 mV\n", result.Output);
        }
    }
}
