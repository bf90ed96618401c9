/*
 * Launches the stub service as a child `dotnet` process on a loopback port and waits until it
 * accepts TCP connections. It then passes the service URL to the app through an environment
 * variable and starts the app once. Every test class in the "app" collection shares this one
 * instance, and disposing it kills the service process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace ValvoLix.Tests
{
    /// <summary>
    /// Starts the service replacement on a free loopback port and points the app at it.
    /// </summary>
    public class AppFixture : IDisposable
    {
        readonly Process service;

        public AppFixture()
        {
            // Binding to port 0 makes the OS choose a free port; the listener is stopped right
            // away so the service can bind that port itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // Climbs from the test output folder toward the root until a folder holding
            // stubs/Service is found.
            string dir = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs", "Service"))) dir = Path.GetDirectoryName(dir);
            string serviceDir = Path.Combine(dir, "stubs", "Service");
            string dll = Directory.GetFiles(Path.Combine(serviceDir, "bin"), "ValvoLix.Service.dll", SearchOption.AllDirectories)[0];
            string url = "http://127.0.0.1:" + port;
            service = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --urls {url}") { WorkingDirectory = serviceDir, RedirectStandardOutput = true });
            // Reading the redirected output with an empty handler keeps the pipe drained, so the
            // child never stalls on a full output buffer.
            service.OutputDataReceived += (s, e) => { };
            service.BeginOutputReadLine();
            // Polls up to 100 times at 100 ms, about ten seconds, and stops at the first
            // successful connect; if none succeeds, setup carries on anyway.
            for (int i = 0; i < 100; i++)
            {
                try { using (new TcpClient("127.0.0.1", port)) break; }
                catch (SocketException) { Thread.Sleep(100); }
            }
            Environment.SetEnvironmentVariable(ValvoLix.Start.Host.ServiceSetting, url);
            App = ValvoLix.Start.Host.Start();
        }

        public App App { get; }

        public void Dispose()
        {
            service.Kill();
        }
    }

    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<AppFixture> { }
}
