using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Mirorio;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Mirorio.Tests
{
    /// <summary>
    /// Runs the stand-in server of stubs/ on a free port of 127.0.0.1 with the accounts alice and bob, and points the
    /// library at it through MIRORIO_SERVER.
    /// </summary>
    sealed class StandIn : IDisposable
    {
        readonly Process process;
        readonly List<string> output = new List<string>();

        public StandIn()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);

            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            process = Process.Start(new ProcessStartInfo("mono", "MirorioServer.exe " + port + " alice:secret bob:pw")
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            });
            process.OutputDataReceived += (sender, line) => { if (line.Data != null) lock (output) output.Add(line.Data); };
            process.BeginOutputReadLine();
            Until(() => Count("listening") == 1);
            Environment.SetEnvironmentVariable("MIRORIO_SERVER", "127.0.0.1:" + port);
            Connector.Locale = Locale.EN;
        }

        /// <summary>
        /// How many lines the server printed that contain the text.
        /// </summary>
        public int Count(string text)
        {
            lock (output)
                return output.Count(line => line.Contains(text));
        }

        /// <summary>
        /// Types an operator command and waits until the server has pushed its message.
        /// </summary>
        public void Command(string line)
        {
            int pushed = Count("pushed message");

            process.StandardInput.WriteLine(line);
            Until(() => Count("pushed message") > pushed);
        }

        public static Connector Login(string name, string password)
        {
            Connector connector = new Connector();

            connector.Login(name, password);
            return connector;
        }

        /// <summary>
        /// Waits two ticks, so that what the server pushed before has been handled.
        /// </summary>
        public static void Settle(Connector connector)
        {
            connector.Wait();
            connector.Wait();
        }

        public static void Until(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();

            while (!condition())
            {
                Assert.True(watch.ElapsedMilliseconds < 10000, "timed out");
                Thread.Sleep(10);
            }
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
        }
    }
}
