using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using StaahFetchService;
using Xunit;

namespace Tests
{
    /// <summary>Service1 started as the host starts it, against the stand-ins.</summary>
    [Collection("stand-ins")]
    public class ServiceTests
    {
        /// <summary>
        /// The fixture is created once for the collection, so rows inserted by one test stay
        /// visible to later ones.
        /// </summary>
        readonly StandIns standIns;
        /// <summary>
        /// The pass test deletes this file first and then reads it to wait for, and to check, the
        /// service's log output.
        /// </summary>
        readonly string logFile = AppDomain.CurrentDomain.BaseDirectory + "/LogFile/iHGDSSyncLogFile.txt";

        public ServiceTests(StandIns standIns)
        {
            this.standIns = standIns;
        }

        /// <summary>
        /// OnStart is non-public, so it is found by reflection and given an empty argument array,
        /// as a host with no start arguments would pass.
        /// </summary>
        static void Start(Service1 service) =>
            typeof(Service1).GetMethod("OnStart", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(service, new object[] { new string[0] });

        /// <summary>
        /// The timers are private fields, read by name; a wrong name makes GetField return null and
        /// this throws.
        /// </summary>
        static System.Timers.Timer Timer(Service1 service, string timer) =>
            (System.Timers.Timer)typeof(Service1).GetField(timer, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(service);

        /// <summary>Stops the service's timers, so that no later pass runs into another test.</summary>
        static void Stop(Service1 service)
        {
            // Disposing both timers stops further Elapsed ticks, so a pass cannot write to the log
            // or inbox after the test ends.
            foreach (string timer in new[] { "timer1", "timer2" })
                Timer(service, timer).Dispose();
        }

        /// <summary>
        /// Reads every entry of the StaahFetchServiceLog log in order, trimming each message so the
        /// comparisons ignore surrounding whitespace.
        /// </summary>
        static string[] Events() =>
            new EventLog("StaahFetchServiceLog").Entries.Cast<EventLogEntry>().Select(e => e.Message.Trim()).ToArray();

        [Fact]
        public void Start_logs_the_settings_check()
        {
            Service1 service = new Service1();
            Start(service);
            Stop(service);
            Assert.Equal(new[] { "Service Started", "Basic Requirement Process is finished" }, Events());

            // A single-space password makes the settings check fail on the next start; the finally
            // block restores the working password for later tests.
            standIns.WriteSettings(" ");
            try
            {
                service = new Service1();
                Start(service);
                Stop(service);
                Assert.Equal(new[] { "Service Started", "Server Setting Problem" }, Events());
            }
            finally
            {
                standIns.WriteSettings("staah");
            }
        }

        [Fact]
        public void A_pass_fetches_each_mappings_bookings_and_forwards_them()
        {
            // Host and port in the "host,port" form that SQL Server connection strings accept.
            string server = "127.0.0.1," + standIns.SqlPort;
            string Mapping(string cm, string database, string hotel, string company) =>
                "INSERT INTO YYINTM0100 (COMPANY_ID, CM_ID, A_IND, SR_N, DB_N, US_ID, US_PS, INT_HOTEL_ID, WIN_PROP_ID) VALUES ('WS', '"
                + cm + "', 1, '" + server + "', '" + database + "', 'sa', 'staah', '" + hotel + "', '" + company + "')";
            string Account(string cm, string hotel, string company, string location, int port) =>
                "INSERT INTO YYINTM0105 (COMPANY_ID, INT_HOTEL_ID, CM_ID, G_USR, G_PWD, A_ID, OFF_STATUS, RES_IND) VALUES ('"
                + company + "', '" + hotel + "', '" + cm + "', 'hotel" + location + "', 'secret" + location + "', '" + location + "', NULL, 1);"
                + "INSERT INTO YYINTM0102 (COMPANY_ID, INT_HOTEL_ID, CM_ID, I_METH, I_URL, A_IND) VALUES ('"
                + company + "', '" + hotel + "', '" + cm + "', 'RS', 'http://127.0.0.1:" + port + "/', 1)";
            // HOTEL_C is mapped twice; Replace turns the second copy's A_IND from 1 to 0, so the
            // single-fetch assertion on location 5003 shows the inactive copy is not fetched.
            standIns.Insert("SETTINGSDB", Mapping("STH", "HOTEL_A", "H1", "C1"), Mapping("STMX", "HOTEL_B", "H2", "C2"),
                Mapping("STH", "HOTEL_C", "H3", "C3"), Mapping("STH", "HOTEL_C", "H3", "C3").Replace("', 1, '", "', 0, '"));
            standIns.Insert("HOTEL_A", Account("STH", "H1", "C1", "5001", standIns.ChannelPort));
            // Of HOTEL_B's two stored bookings, STH-2001 has the later C_DT, and the request for
            // 5002 must name it as the last booking received.
            standIns.Insert("HOTEL_B", Account("STMX", "H2", "C2", "5002", standIns.ChannelPort),
                "INSERT INTO YYINTT0100 (COMPANY_ID, INT_HOTEL_ID, CM_ID, WEBREF_1, C_DT) VALUES ('C2', 'H2', 'STMX', 'STH-2002', '2026-11-01 09:00:00')",
                "INSERT INTO YYINTT0100 (COMPANY_ID, INT_HOTEL_ID, CM_ID, WEBREF_1, C_DT) VALUES ('C2', 'H2', 'STMX', 'STH-2001', '2026-12-01 09:00:00')");
            // HOTEL_C points at a port the fixture has just released and nothing listens on, so
            // its request fails and "PostError:" must appear in the log.
            standIns.Insert("HOTEL_C", Account("STH", "H3", "C3", "5003", StandIns.FreePort()));
            File.Delete(logFile);

            // The first ticks find the settings blank; a later tick must still run the pass.
            standIns.WriteSettings(" ");
            Service1 service = new Service1();
            Start(service);
            try
            {
                // Shortening the interval makes several ticks land in the one-second sleep while
                // the settings are still blank.
                Timer(service, "timer1").Interval = 200;
                Thread.Sleep(1000);
                standIns.WriteSettings("staah");
                // Polls up to 600 × 100 ms, about a minute, until the log contains the line that
                // marks the pass finished.
                for (int wait = 0; wait < 600 && !(File.Exists(logFile) && File.ReadAllText(logFile).Contains("sData1 Value is empty")); wait++)
                    Thread.Sleep(100);
            }
            finally
            {
                Stop(service);
            }

            string log = File.ReadAllText(logFile);
            Assert.Contains("PostError:", log);
            Assert.Equal(1, log.Split(new[] { "fetchbooking Loc id=5003" }, StringSplitOptions.None).Length - 1);
            string xmlFiles = AppDomain.CurrentDomain.BaseDirectory + "/XmlFiles/";
            // HOTEL_A has no stored bookings, so its request asks for the last booking instead of
            // naming one.
            Assert.Contains("<FetchLastBooking />", File.ReadAllText(xmlFiles + "fetchbooking5001.xml"));
            Assert.Contains("<LastBookingReceived UniqueId=\"STH-2001\" />", File.ReadAllText(xmlFiles + "fetchbooking5002.xml"));
            string[] posted = Directory.GetFiles(standIns.Inbox).Select(File.ReadAllText).ToArray();
            // Only the two reachable hotels, 5001 and 5002, should have posted; HOTEL_C's failed
            // fetch posts nothing.
            Assert.Equal(2, posted.Length);
            string hotelA = posted.Single(p => p.Contains("LocationId=\"5001\""));
            Assert.Contains("STH-1003", hotelA);
            Assert.DoesNotContain("STH-1002", hotelA);
            string hotelB = posted.Single(p => p.Contains("LocationId=\"5002\""));
            Assert.Contains("STH-2002", hotelB);
            Assert.Contains("STH-2003", hotelB);
            Assert.DoesNotContain("STH-2001", hotelB);
        }

        [Fact]
        public void crSelectPostURL_gives_the_url_of_a_method_or_nothing()
        {
            // One active RS row and one inactive AV row for the same hotel, so the lookup can be
            // shown to skip A_IND = 0.
            standIns.Insert("URLDB",
                "INSERT INTO YYINTM0102 (COMPANY_ID, INT_HOTEL_ID, CM_ID, I_METH, I_URL, A_IND) VALUES ('C9', 'H9', 'STH', 'RS', 'http://rs.example/fetch', 1)",
                "INSERT INTO YYINTM0102 (COMPANY_ID, INT_HOTEL_ID, CM_ID, I_METH, I_URL, A_IND) VALUES ('C9', 'H9', 'STH', 'AV', 'http://av.example/push', 0)");
            Service1 service = new Service1();
            Assert.Equal("http://rs.example/fetch", service.crSelectPostURL("C9", "STH", "H9", "RS", standIns.ConnectionString("URLDB")));
            // The AV row exists but is inactive, so the lookup returns an empty string, not null.
            Assert.Equal("", service.crSelectPostURL("C9", "STH", "H9", "AV", standIns.ConnectionString("URLDB")));
            // No row matches CM_ID STMX, which also yields an empty string.
            Assert.Equal("", service.crSelectPostURL("C9", "STMX", "H9", "RS", standIns.ConnectionString("URLDB")));
        }
    }
}
