using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace VALVINOR.Adi.Tests
{
    /// <summary>
    /// Starts a built program as its user does, against the device stand-in (stubs/adi) and a
    /// device file written in a temporary folder, and types its input.
    /// </summary>
    static class Adi
    {
        public record Result(int ExitCode, string Output, string Device);

        static readonly string Root = FindRoot(AppContext.BaseDirectory);

        static string FindRoot(string folder) =>
            File.Exists(Path.Combine(folder, "VALVINOR.Adi.slnx")) ? folder : FindRoot(Path.GetDirectoryName(folder.TrimEnd('/')));

        /// <param name="terminal">For programs that read keys: runs them under script, in a terminal.</param>
        /// <param name="type">Types more input after <paramref name="input"/>, given the program and the device file.</param>
        public static Result Run(string program, string device, string input = "", bool terminal = false, Action<Process, string> type = null)
        {
            string folder = Directory.CreateTempSubdirectory("adi").FullName;
            string file = Path.Combine(folder, "device.txt");
            File.WriteAllText(file, device);

            string output = Path.GetRelativePath(Path.Combine(Root, "Tests"), AppContext.BaseDirectory);
            string project = Directory.GetDirectories(Root, "*_VALVINORAdi").Single(d => File.Exists(Path.Combine(d, program + ".csproj")));
            string dll = Path.Combine(project, output, program + ".dll");
            var start = terminal
                ? new ProcessStartInfo("script", new[] { "-qec", $"dotnet \"{dll}\"", "/dev/null" })
                : new ProcessStartInfo("dotnet", new[] { dll });
            start.RedirectStandardInput = start.RedirectStandardOutput = true;
            start.Environment["ADI_DEVICE"] = file;
            start.Environment["LD_LIBRARY_PATH"] = Path.Combine(Root, "stubs", "adi");

            using var process = Process.Start(start);
            process.StandardInput.Write(input);
            type?.Invoke(process, file);
            process.StandardInput.Close();
            if (!process.WaitForExit(60_000))
                process.Kill(true);
            var result = new Result(process.ExitCode, process.StandardOutput.ReadToEnd().Replace("\r", ""), File.ReadAllText(file));
            Directory.Delete(folder, true);
            return result;
        }

        /// <summary>Reads the program's output until it has printed text.</summary>
        public static void ReadUntil(Process process, string text)
        {
            var output = new StringBuilder();
            int c;
            while (!output.ToString().EndsWith(text) && (c = process.StandardOutput.Read()) >= 0)
                output.Append((char)c);
        }
    }
}
