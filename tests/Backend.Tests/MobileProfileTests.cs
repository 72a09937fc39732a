using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using LorbeRo.Mobile.Profile;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// The SQL Server stand-in of stubs/SqlServer, started on a free loopback port with a fresh data
    /// folder.
    /// </summary>
    public sealed class SqlServerStandIn : IDisposable
    {
        private readonly Process _server;

        public SqlServerStandIn()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "Backend.sln")))
            {
                // TrimEnd drops a trailing separator first, because GetDirectoryName of a path
                // ending in one, such as bin\Debug\, gives bin\Debug back, and the loop would then
                // not move up.
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            }
            string server = Directory.GetFiles(Path.Combine(root, "stubs", "SqlServer", "bin"), "SqlServer.dll", SearchOption.AllDirectories)[0];
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            // Port 0 lets the system pick a free port; the listener is stopped again so that the
            // server can bind that port.
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string data = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            _server = Process.Start(new ProcessStartInfo("dotnet", string.Format("\"{0}\" {1} \"{2}\"", server, Port, data))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // Blocks until the server writes its first line, so no test connects before the server
            // has printed it.
            _server.StandardOutput.ReadLine();
        }

        public int Port { get; }

        public void Dispose()
        {
            _server.Kill();
        }
    }

    public class MobileProfileTests : IClassFixture<SqlServerStandIn>
    {
        private readonly string _server;

        public MobileProfileTests(SqlServerStandIn standIn)
        {
            _server = "127.0.0.1," + standIn.Port;
        }

        /// <summary>
        /// Console.Out is swapped for a StringWriter and restored in finally even if Main throws.
        /// The string[] is wrapped in an object[] because Invoke takes Main's parameter list.
        /// </summary>
        private static string Run(params string[] args)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                typeof(MobileProfileUtility).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        [Fact]
        public void InstallCreatesTheDatabaseOnceAndRemovalDropsTheSchemaOnce()
        {
            Assert.Contains("MobileProfile installation completed.", Run("-S", _server, "-U", "sa", "-P", "any", "-D", "Shop"));
            Assert.Contains("Failed to install the MobileProfile into the database Shop on the specified Server. The actual error is \"Database with the name 'Shop' already exists\"",
                            Run("-S", _server, "-U", "sa", "-P", "any", "-D", "Shop"));

            Assert.Contains("MobileProfile removed successfully.", Run("-S", _server, "-U", "sa", "-P", "any", "-D", "Shop", "-R"));
            string again = Run("-S", _server, "-U", "sa", "-P", "any", "-D", "Shop", "-R");
            Assert.Contains("Failed to uninstall the MobileProfile from the database Shop", again);
            Assert.Contains("no such table: MobileProfile", again);
        }

        [Fact]
        public void RemovalFromADatabaseThatDoesNotExistFails()
        {
            string output = Run("-S", _server, "-U", "sa", "-P", "any", "-D", "Missing", "-R");

            Assert.Contains("Failed to uninstall the MobileProfile from the database Missing", output);
            Assert.Contains("Cannot open database \"Missing\" requested by the login", output);
        }

        [Theory]
        [InlineData("Insufficient arguments specified", "-U", "sa", "-P", "any")]
        [InlineData("No user credentials specified to connect to the database", "-S", "127.0.0.1")]
        [InlineData("Invlaid arguments specified", "-X")]
        [InlineData("Installs or removes the MobileProfile schema", "-?")]
        public void ArgumentsThatCannotRunPrintTheirMessageAndTheUsage(string message, params string[] args)
        {
            string output = Run(args);

            Assert.StartsWith(message, output);
            Assert.Contains("-S server", output);
        }
    }
}
