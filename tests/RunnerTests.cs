using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Threading;
using System.Xml.Serialization;
using SmtpServer;
using Xunit;
using ZalnoTo.lanteTor;
using ZalnoTo.lanteTor.SiLAServiceRunner;

namespace ZalnoTo.Tests
{
    /// <summary>
    /// Starts the service runner as its users do (mono under the display of the test run) and ends
    /// it with the processes it started.
    /// </summary>
    public sealed class RunnerProcess : IDisposable
    {
        /// <summary>
        /// RunnerDirectory climbs four levels from this folder and takes the runner's bin folder
        /// for the same configuration: /src/tests/bin/Debug/net48/ gives
        /// /src/ZalnoTo.lanteTor.SiLAServiceRunner/bin/Debug/net48, Parent.Name being Debug.
        /// </summary>
        private static readonly string BaseDirectory = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>The runner's build output, beside which it writes its Logs folder.</summary>
        public static readonly string RunnerDirectory = Path.GetFullPath(Path.Combine(BaseDirectory, "..", "..", "..", "..",
            "ZalnoTo.lanteTor.SiLAServiceRunner", "bin", new DirectoryInfo(BaseDirectory).Parent.Name, "net48"));

        private readonly Process _process;

        /// <summary>Where the runner's event log (its messages) is kept.</summary>
        public string EventLogDirectory { get; private set; }

        /// <summary>
        /// Starts the runner with the arguments, or through the lanteTor stand-in.
        /// </summary>
        public RunnerProcess(string arguments, bool fromLanteTor = false)
        {
            string runner = Path.Combine(RunnerDirectory, "ZalnoTo.lanteTor.SiLAServiceRunner.exe");
            EventLogDirectory = Path.Combine(Path.GetTempPath(), "runner-events-" + Guid.NewGuid().ToString("N"));
            // Via lanteTor the runner's quoted path is the only argument and arguments is not
            // used; otherwise mono gets the quoted path followed by arguments, a null giving
            // nothing.
            var start = fromLanteTor
                            ? new ProcessStartInfo(Path.Combine(RunnerDirectory, "..", "..", "..", "..", "stubs", "lanteTor", "bin", "lanteTor"), "\"" + runner + "\"")
                            : new ProcessStartInfo("mono", string.Format("\"{0}\" {1}", runner, arguments));
            start.UseShellExecute = false;
            start.WorkingDirectory = RunnerDirectory;
            // Mono's local event-log implementation keeps the entries as files under this fresh
            // folder, so each runner's messages stay apart.
            start.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + EventLogDirectory;
            _process = Process.Start(start);
        }

        /// <summary>
        /// Waits until the URI answers a GET, or fails after a minute.
        /// </summary>
        public static string WaitForPage(string uri)
        {
            // Each attempt uses a new WebClient; a WebException, as while the runner is still
            // starting, is retried every 500 ms until the deadline and then rethrown, while any
            // other exception ends the wait at once.
            DateTime end = DateTime.Now.AddSeconds(60);
            while (true)
            {
                try
                {
                    return new WebClient().DownloadString(uri);
                }
                catch (WebException)
                {
                    if (DateTime.Now > end) throw;
                    Thread.Sleep(500);
                }
            }
        }

        public void Dispose()
        {
            // the children of the process first (the runner started by lanteTor)
            foreach (string stat in Directory.GetDirectories("/proc").Select(dir => Path.Combine(dir, "stat")).Where(File.Exists))
            {
                try
                {
                    string text = File.ReadAllText(stat);
                    string[] fields = text.Substring(text.LastIndexOf(')') + 2).Split(' ');
                    if (int.Parse(fields[1]) == _process.Id)
                        Process.GetProcessById(int.Parse(Path.GetFileName(Path.GetDirectoryName(stat)))).Kill();
                }
                catch (Exception)
                {
                    // the process has ended meanwhile
                }
            }
            if (!_process.HasExited) _process.Kill();
            _process.WaitForExit();
        }
    }

    /// <summary>
    /// A runner in normal mode, started with a configuration file that hosts the shaker's service.
    /// </summary>
    public sealed class RunnerFixture : IDisposable
    {
        public string ServiceUri { get; private set; }
        public RunnerProcess Runner { get; private set; }

        public RunnerFixture()
        {
            ServiceUri = SiLATestSupport.FreeUri("SiLAServiceRalreLio");
            string configFile = Path.Combine(Path.GetTempPath(), "runner-config.xml");
            // One BioShake item under the fixed name runner-config.xml in the temp folder, passed
            // quoted as the runner's only argument.
            RunnerTests.SaveConfiguration(configFile, new ConfigurationItem
                {
                    ServiceType = "BioShake", ServiceUri = ServiceUri, DeviceId = "Shaker1", Enabled = true, ParallelCommands = 1
                });
            Runner = new RunnerProcess("\"" + configFile + "\"");
            // Blocks until the service answers its WSDL, so every fact starts with the service up;
            // after a minute the WebException ends the fixture.
            RunnerProcess.WaitForPage(ServiceUri + "?wsdl");
        }

        public void Dispose()
        {
            Runner.Dispose();
        }
    }

    /// <summary>
    /// xUnit makes one RunnerFixture for all facts of this class and disposes it after the last
    /// one, so they share one runner and its log file.
    /// </summary>
    public class RunnerTests : IClassFixture<RunnerFixture>
    {
        private readonly RunnerFixture _fixture;

        public RunnerTests(RunnerFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// Writes a configuration file the way the runner's Save configuration does.
        /// </summary>
        public static void SaveConfiguration(string fileName, params ConfigurationItem[] items)
        {
            // FileMode.Create replaces an existing file; with no items the file holds an empty
            // list, which the refused-configuration fact needs.
            using (var stream = new FileStream(fileName, FileMode.Create))
                new XmlSerializer(typeof(List<ConfigurationItem>)).Serialize(stream, items.ToList());
        }

        private static ISiLAServiceBase Client(string uri)
        {
            return new ChannelFactory<ISiLAServiceBase>(new BasicHttpBinding(), uri).CreateChannel();
        }

        [Fact]
        public void NormalModeHostsTheShakerServiceOfTheConfigurationFile()
        {
            SiLADeviceIdentification identification;
            Assert.Equal(ReturnCode.Success, Client(_fixture.ServiceUri).GetDeviceIdentification(1, null, out identification).returnCode);
            Assert.Equal((int)SiLADeviceClass.Id.Shaker, identification.SiLADeviceClass);
            Assert.Equal(_fixture.ServiceUri + "?wsdl", identification.Wsdl);
        }

        [Fact]
        public void WsdlDocumentsEachOperationAndCarriesItsSchemasInline()
        {
            // The schemaLocation check means the types are not left to separate ?xsd requests, as
            // WCF's generated WSDL has them by default.
            string wsdl = RunnerProcess.WaitForPage(_fixture.ServiceUri + "?wsdl=wsdl0");
            Assert.Contains("<wsdl:documentation", wsdl);
            Assert.Contains("This command is used to shake a labware item.", wsdl);
            Assert.Contains("<xsd:complexType name=\"SiLAReturnValue\">", wsdl);
            Assert.DoesNotContain("schemaLocation", wsdl);
        }

        [Fact]
        public void DeviceEntriesReachTheRunnersLogWhichIsSentByMail()
        {
            Client(_fixture.ServiceUri).GetDeviceIdentification(4242, null, out _);
            string logFile = Path.Combine(RunnerProcess.RunnerDirectory, "Logs", "SiLADevices.log");
            Assert.Contains(File.ReadAllLines(logFile), line => line.Contains("'GetDeviceIdentification'\trequest-id:\t4242"));

            string mailFolder = Path.Combine(Path.GetTempPath(), "mails-" + Guid.NewGuid().ToString("N"));
            new MailStore(mailFolder, 25).Start();
            // An empty string from Send means success; with the last argument true the log goes as
            // SiLADevices.log.gz, and no .gz file is left beside the log.
            Assert.Equal(string.Empty, SendMail.Send("127.0.0.1", "service@example.com", "runner@example.com", "log", "see log", logFile, true));
            // MailStore writes the file before its 250 reply to DATA, so the mail is on disk once
            // that reply has come; Single also requires exactly one stored mail.
            string mail = File.ReadAllText(Directory.GetFiles(mailFolder).Single());
            Assert.Contains("SiLADevices.log.gz", mail);
            Assert.False(File.Exists(logFile + ".gz"));
        }

        [Fact]
        public void AConfigurationFileWithoutServicesIsRefused()
        {
            string configFile = Path.Combine(Path.GetTempPath(), "runner-empty.xml");
            SaveConfiguration(configFile);
            using (var runner = new RunnerProcess("\"" + configFile + "\""))
            {
                DateTime end = DateTime.Now.AddSeconds(60);
                string messages = "";
                // Polls every 500 ms for up to a minute, joining all event-log files under the
                // folder, since the entries only appear as files once written.
                while (!messages.Contains("No service configuration found") && DateTime.Now < end)
                {
                    Thread.Sleep(500);
                    if (Directory.Exists(runner.EventLogDirectory))
                        messages = string.Concat(Directory.GetFiles(runner.EventLogDirectory, "*", SearchOption.AllDirectories).Select(File.ReadAllText));
                }
                Assert.Contains("No service configuration found", messages);
            }
        }

        [Fact]
        public void DemoModeStartedByLanteTorHostsTheFirstSimulatedServiceType()
        {
            // The arguments are not used on the lanteTor path; the fixed URI on port 9999 and the
            // Hotel class are what this fact expects demo mode to host.
            using (new RunnerProcess(null, true))
            {
                const string uri = "http://localhost:9999/SiLAServiceDeskStrg1";
                RunnerProcess.WaitForPage(uri + "?wsdl");
                SiLADeviceIdentification identification;
                Client(uri).GetDeviceIdentification(1, null, out identification);
                Assert.Equal((int)SiLADeviceClass.Id.Hotel, identification.SiLADeviceClass);
            }
        }
    }
}
