/*
 * Starts one process, the built Stubs.dll run with dotnet, which serves SQL, a channel endpoint
 * and a receiver on three loopback ports. It creates the service's schema in each named database
 * and waits for a readiness line before the tests continue. The settings file at clsDbUtil.m_Doc
 * is pointed at those ports, tests add rows through Insert, and Dispose kills the process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using StaahFetchService;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Starts the stand-ins (stubs/, built with the solution) on free loopback ports, with the
    /// service's schema in every database that the tests use, and writes wins.xml beside the test
    /// assembly pointing at them. Mono's event log goes to a folder of this run.
    /// </summary>
    public sealed class StandIns : IDisposable
    {
        public readonly int SqlPort = FreePort(), ChannelPort = FreePort(), ReceiverPort = FreePort();
        /// <summary>
        /// Root is the solution folder; Work is a fresh temporary folder for this run, holding the
        /// data, the event log and the inbox the receiver writes posted bodies to.
        /// </summary>
        public readonly string Root, Work, Inbox;
        readonly Process process;

        public StandIns()
        {
            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            Root = baseDirectory;
            // Walks up parent folders until it reaches the one holding StaahFetchService.slnx.
            while (!File.Exists(Path.Combine(Root, "StaahFetchService.slnx")))
                Root = Path.GetDirectoryName(Root.TrimEnd('/'));
            Work = Path.Combine(Path.GetTempPath(), "staah-tests-" + Guid.NewGuid().ToString("N"));
            Inbox = Path.Combine(Work, "inbox");
            // Set before any event log access in this process, so Mono writes entries under this
            // run's Work folder.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(Work, "eventlog"));
            // For a base directory ending bin/Debug/net10.0/ this gives Debug, so the Stubs build
            // of the same configuration is used.
            string configuration = new DirectoryInfo(baseDirectory).Parent.Name;
            string stubs = Path.Combine(Root, "stubs", "bin", configuration, "net10.0", "Stubs.dll");
            string arguments = "\"" + stubs + "\" --sql " + SqlPort + " --data \"" + Path.Combine(Work, "data") + "\"";
            foreach (string database in new[] { "SETTINGSDB", "URLDB", "DBUTILDB", "HOTEL_A", "HOTEL_B", "HOTEL_C" })
                arguments += " --run " + database + "=\"" + Path.Combine(Root, "StaahFetchService", "schema.sql") + "\"";
            arguments += " --channel " + ChannelPort + " --bookings \"" + Path.Combine(Root, "stubs", "sample-bookings.xml") + "\""
                + " --receiver " + ReceiverPort + " --inbox \"" + Inbox + "\"";
            process = Process.Start(new ProcessStartInfo("dotnet", arguments) { UseShellExecute = false, RedirectStandardOutput = true });
            string line;
            // Blocks until the readiness line; a null line means standard output closed first, so
            // startup failed.
            while ((line = process.StandardOutput.ReadLine()) != "stand-ins ready")
                if (line == null)
                    throw new InvalidOperationException("The stand-ins did not start: " + stubs);
            // The password "staah" matches the credentials in ConnectionString and in the rows the
            // tests insert.
            WriteSettings("staah");
        }

        public string ConnectionString(string database) =>
            "Server=127.0.0.1," + SqlPort + ";Database=" + database + ";UID=sa;Pwd=staah;";

        public void WriteSettings(string password) =>
            File.WriteAllText(clsDbUtil.m_Doc, "<NewDataSet><Settings><SNM>127.0.0.1," + SqlPort + "</SNM><DNM>SETTINGSDB</DNM>"
                + "<USR>sa</USR><PWD>" + password + "</PWD><POSTURL>http://127.0.0.1:" + ReceiverPort + "/</POSTURL></Settings></NewDataSet>");

        /// <summary>Runs write statements through clsDbUtil in one committed transaction.</summary>
        public void Insert(string database, params string[] statements)
        {
            clsDbUtil db = new clsDbUtil();
            db.wsConString = ConnectionString(database);
            db.wsOpenConnection(true);
            // Statements run in the order given, on one connection.
            foreach (string statement in statements)
                db.wsInsert(statement);
            db.wsCloseConnection(true, false);
        }

        public static int FreePort()
        {
            // Port 0 lets the operating system pick an unused port, which is read back and then
            // released.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            // Waiting for exit means the process has ended before the run finishes.
            process.Kill();
            process.WaitForExit();
        }
    }

    /// <summary>
    /// xUnit builds one StandIns for every test class in this collection and disposes it after the
    /// last of them.
    /// </summary>
    [CollectionDefinition("stand-ins")]
    public class StandInsCollection : ICollectionFixture<StandIns> { }
}
