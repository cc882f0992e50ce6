using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;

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
        private int m_OpenStreams = 2;

        private HostProcess(string arguments)
        {
            m_Process = new Process { StartInfo = HostRun.StartInfo(arguments) };
            m_Process.OutputDataReceived += (s, e) => Receive(e.Data);
            m_Process.ErrorDataReceived += (s, e) => Receive(e.Data);
            m_Process.Start();
            m_Process.BeginOutputReadLine();
            m_Process.BeginErrorReadLine();
        }

        public static HostProcess Start(string arguments)
        {
            return new HostProcess(arguments);
        }

        /// <summary>A port that nothing listens on now, for a phone started before its TV.</summary>
        public static string FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port.ToString();
        }

        /// <summary>
        /// Waits for the first line (from now on) that matches the pattern. The wait lasts as long as
        /// the program runs: it ends after its --seconds of the game's time, however slowly the machine runs it.
        /// </summary>
        public Match WaitFor(string pattern)
        {
            var regex = new Regex(pattern);
            foreach (string line in m_Lines.GetConsumingEnumerable())
            {
                m_Seen.Enqueue(line);
                Match match = regex.Match(line);
                if (match.Success)
                {
                    return match;
                }
            }
            throw new TimeoutException("the program stopped with no line matching '" + pattern + "'; the last lines:\n"
                + string.Join("\n", m_Seen.ToArray().Skip(Math.Max(0, m_Seen.Count - 40))));
        }

        /// <summary>A line of the output or of the errors; null once one of them has ended, and the program has stopped when both have.</summary>
        private void Receive(string line)
        {
            if (line != null)
            {
                m_Lines.Add(line);
            }
            else if (Interlocked.Decrement(ref m_OpenStreams) == 0)
            {
                m_Lines.CompleteAdding();
            }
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
