using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Game.Tests
{
    /// <summary>Runs the start (the host program) in its own process and keeps what it printed.</summary>
    public static class HostRun
    {
        public static string Run(string arguments, int timeoutMs = 120000)
        {
            using (Process process = Process.Start(StartInfo(arguments)))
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

        /// <summary>The built host (host.dll beside the tests) with these arguments, its output read by the test.</summary>
        public static ProcessStartInfo StartInfo(string arguments)
        {
            string hostDll = Path.Combine(AppContext.BaseDirectory, "host.dll");
            return new ProcessStartInfo("dotnet", "\"" + hostDll + "\" " + arguments)
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                WorkingDirectory = AppContext.BaseDirectory,
            };
        }
    }

    /// <summary>The start (the host program) running in its own process while a test waits for the lines it prints; killed when disposed.</summary>
    public sealed class HostProcess : IDisposable
    {
        private readonly Process m_Process;
        private readonly BlockingCollection<string> m_Lines = new BlockingCollection<string>();
        private readonly ConcurrentQueue<string> m_Seen = new ConcurrentQueue<string>();

        private HostProcess(string arguments)
        {
            m_Process = new Process { StartInfo = HostRun.StartInfo(arguments) };
            m_Process.OutputDataReceived += (s, e) => { if (e.Data != null) m_Lines.Add(e.Data); };
            m_Process.ErrorDataReceived += (s, e) => { if (e.Data != null) m_Lines.Add(e.Data); };
            m_Process.Start();
            m_Process.BeginOutputReadLine();
            m_Process.BeginErrorReadLine();
        }

        public static HostProcess Start(string arguments)
        {
            return new HostProcess(arguments);
        }

        /// <summary>Waits for the first line (from now on) that matches the pattern.</summary>
        public Match WaitFor(string pattern, int timeoutMs = 60000)
        {
            var regex = new Regex(pattern);
            var clock = Stopwatch.StartNew();
            while (m_Lines.TryTake(out string line, Math.Max(0, timeoutMs - (int)clock.ElapsedMilliseconds)))
            {
                m_Seen.Enqueue(line);
                Match match = regex.Match(line);
                if (match.Success)
                {
                    return match;
                }
            }
            throw new TimeoutException("no line matching '" + pattern + "' within " + timeoutMs + " ms; the last lines:\n"
                + string.Join("\n", m_Seen.ToArray().Skip(Math.Max(0, m_Seen.Count - 40))));
        }

        public void Dispose()
        {
            if (!m_Process.HasExited)
            {
                m_Process.Kill(true);
            }
            m_Process.Dispose();
        }
    }
}
