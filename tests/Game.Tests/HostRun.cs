using System;
using System.Diagnostics;
using System.IO;

namespace Game.Tests
{
    /// <summary>Runs the start (the host program) in its own process and keeps what it printed.</summary>
    public static class HostRun
    {
        public static string Run(string arguments, int timeoutMs = 120000)
        {
            string hostDll = Path.Combine(AppContext.BaseDirectory, "host.dll");
            var info = new ProcessStartInfo("dotnet", "\"" + hostDll + "\" " + arguments)
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                WorkingDirectory = AppContext.BaseDirectory,
            };
            using (Process process = Process.Start(info))
            {
                var error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                if (!process.WaitForExit(timeoutMs))
                {
                    process.Kill(true);
                    throw new TimeoutException("host " + arguments + " did not stop");
                }
                return output + error.Result;
            }
        }
    }
}
