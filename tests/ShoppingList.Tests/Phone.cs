using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace ShoppingList.Tests
{
    /// <summary>
    /// Starts the example (App on the phone stand-in) in a child process, as the README does, with its own
    /// isolated storage, types the lines and returns what the phone printed.
    /// </summary>
    internal static class Phone
    {
        public static string NewStorage() => Directory.CreateTempSubdirectory("shoppinglist").FullName;

        public static string Run(params string[] lines) => RunWith(NewStorage(), lines);

        public static string RunWith(string storage, params string[] lines)
        {
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "example.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            start.Environment["XDG_DATA_HOME"] = storage;
            using var process = Process.Start(start);
            process.StandardInput.Write(string.Join("\n", lines) + "\n");
            process.StandardInput.Close();
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            Assert.True(process.ExitCode == 0, output);
            return output;
        }

        /// <summary>What the phone printed after the command of that number; 0 is the start.</summary>
        public static string Step(string output, int command) => output.Split("\n> ")[command];

        public static string LastStep(string output) => output.Substring(output.LastIndexOf("\n> "));
    }
}
