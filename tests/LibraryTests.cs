/*
 * Checks the zalraTo library's helpers against exact expected text. These cover an HTTP POST
 * helper, builders of INSERT and UPDATE statements and their quoting, and text cleaning. They also
 * cover turning date text into DateTime and back under several thread cultures, and appending to a
 * log file. Culture-dependent cases run inside InCulture. The log file is deleted before a test
 * reads it, so only that test's entries are there.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Xunit;
using zalraTo;
using static zalraTo.csDate;

namespace Tests
{
    /// <summary>The zalraTo library.</summary>
    public class LibraryTests
    {
        /// <summary>
        /// Day 4 and month 1 differ, so any swap of day and month shows in the results, and 15:05
        /// separates 24-hour from 12-hour output.
        /// </summary>
        static readonly DateTime Jan4 = new DateTime(2017, 1, 4, 15, 5, 0);
        static readonly string LogFile = AppDomain.CurrentDomain.BaseDirectory + "LogFile/zalraToLogFile.txt";

        /// <summary>
        /// The culture is restored in finally, so a failing assert does not leave the changed
        /// culture on the thread for other tests.
        /// </summary>
        static void InCulture(string name, Action action)
        {
            CultureInfo before = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(name);
            try { action(); }
            finally { Thread.CurrentThread.CurrentCulture = before; }
        }

        /// <summary>
        /// A single key keeps the column order of the built statement fixed, since Hashtable order
        /// is not defined.
        /// </summary>
        static Hashtable Row(string key, object value) => new Hashtable { { key, value } };

        [Fact]
        public void wHttpPost_returns_the_reply_and_throws_when_refused()
        {
            int port = StandIns.FreePort();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            // The listener serves exactly one request and echoes its method and body, so the reply
            // proves a POST was sent and that "Café" went out and came back in UTF-8.
            var server = new Thread(() =>
            {
                HttpListenerContext context = listener.GetContext();
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                byte[] reply = Encoding.UTF8.GetBytes("<Reply>" + context.Request.HttpMethod + " " + body + "</Reply>");
                context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
            });
            server.Start();
            Assert.Equal("<Reply>POST <Q>Café</Q></Reply>", cHttpPost.wHttpPost("http://127.0.0.1:" + port + "/", "<Q>Café</Q>"));
            // Join waits for that one request to be answered before the listener stops.
            server.Join();
            listener.Stop();

            // Nothing listens on a fresh free port, so the refused connection surfaces as
            // WebException.
            Assert.Throws<WebException>(() => cHttpPost.wHttpPost("http://127.0.0.1:" + StandIns.FreePort() + "/", "<Q/>"));
        }

        [Fact]
        public void Builders_make_insert_and_update_statements()
        {
            var row = new Hashtable { { "#ROOMS", "2" }, { "GUEST_NM", "Ann" } };
            string insert = cDbUntility.wInsertQry("BOOKING", row);
            // Hashtable order is not defined, so either column order is accepted; the '#' key is
            // written without its '#' and its value unquoted.
            Assert.True(insert == "INSERT INTO BOOKING(ROOMS,GUEST_NM) VALUES (2,'Ann')" || insert == "INSERT INTO BOOKING(GUEST_NM,ROOMS) VALUES ('Ann',2)", insert);
            string update = cDbUntility.wUpdateQry_New("BOOKING", row, "ID=1");
            Assert.True(update == "UPDATE BOOKING SET ROOMS=2,GUEST_NM= 'Ann' WHERE ID=1" || update == "UPDATE BOOKING SET GUEST_NM= 'Ann',ROOMS=2 WHERE ID=1", update);
        }

        [Fact]
        public void Builders_quote_by_key_and_write_blanks_as_null()
        {
            // Going by the asserts, an empty value and null become NULL, while a single space
            // stays a quoted ' '; a blank or empty where text adds no WHERE clause.
            Assert.Equal("INSERT INTO T(N) VALUES (NULL)", cDbUntility.wInsertQry("T", Row("N", "")));
            Assert.Equal("INSERT INTO T(N) VALUES (NULL)", cDbUntility.wInsertQry_New("T", Row("#N", null)));
            Assert.Equal("INSERT INTO T(N) VALUES (' ')", cDbUntility.wInsertQry("T", Row("N", " ")));
            Assert.Equal("UPDATE T SET N=NULL", cDbUntility.wUpdateQry("T", Row("#N", "  "), " "));
            Assert.Equal("UPDATE T SET N= NULL", cDbUntility.wUpdateQry_New("T", Row("N", null), ""));
            Assert.Equal("UPDATE T SET N= ' ' WHERE K=2", cDbUntility.wUpdateQry("T", Row("N", " "), "K=2"));
        }

        [Fact]
        public void Builders_strip_quotes_where_the_New_forms_double_them()
        {
            // The older forms replace each ' and " with a space, while the _New forms double ' and
            // keep ".
            Assert.Equal("INSERT INTO T(N) VALUES ('O Brien  X ')", cDbUntility.wInsertQry("T", Row("N", "O'Brien \"X\"")));
            Assert.Equal("INSERT INTO T(N) VALUES ('O''Brien \"X\"')", cDbUntility.wInsertQry_New("T", Row("N", "O'Brien \"X\"")));
            Assert.Equal("UPDATE T SET N= 'O Brien'", cDbUntility.wUpdateQry("T", Row("N", "O'Brien"), ""));
            Assert.Equal("UPDATE T SET N= 'O''Brien'", cDbUntility.wUpdateQry_New("T", Row("N", "O'Brien"), ""));
            // A quoted value is cleaned even when it mentions LEFT(; only a raw '#' value keeps its quotes.
            Assert.Equal("INSERT INTO T(N) VALUES ('Turn LEFT(lift) to O''Brien''s')", cDbUntility.wInsertQry_New("T", Row("N", "Turn LEFT(lift) to O'Brien's")));
            Assert.Equal("INSERT INTO T(M) VALUES (LEFT('2017-01',4))", cDbUntility.wInsertQry("T", Row("#M", "LEFT('2017-01',4)")));
        }

        [Fact]
        public void Text_cleaning()
        {
            // Traced: é, each double quote, the backtick, the single quote and the tab each become
            // one space, while the brackets, the symbols and CR LF are kept.
            Assert.Equal("Caf  x  a b [#$%&!]\r\n", cDbUntility.wSuperTrim("Caf\u00e9\"x\"`a'b\t[#$%&!]\r\n"));
            // An existing entity is encoded again, so &lt; becomes &amp;lt;, and the double quote
            // is left as it is.
            Assert.Equal("a&lt;b&gt;&amp;lt;\"", cDbUntility.whtmlencode("a<b>&lt;\""));
            Assert.Equal("O Brien  X ", cDbUntility.wTrim("O'Brien \"X\""));
            Assert.Equal("O''Brien \"X\"", cDbUntility.wTrim_New("O'Brien \"X\""));
            Assert.Equal("LEFT(N, x )", cDbUntility.wTrim("LEFT(N,'x')"));
            Assert.Equal("LEFT(N,''x'')", cDbUntility.wTrim_New("LEFT(N,'x')"));
        }

        [Fact]
        public void Date_text_to_DateTime_by_culture()
        {
            // "04/01/2017" reads as 4 January under both en-GB and en-US, so the text is read day
            // first whatever the culture.
            InCulture("en-GB", () => Assert.Equal(Jan4.Date, wFormatDate("04/01/2017")));
            InCulture("en-US", () => Assert.Equal(Jan4.Date, wFormatDate("04/01/2017")));
            InCulture("en-US", () => Assert.Equal(Jan4, wFormatDate("04/01/2017 15:05:00", true)));
        }

        [Fact]
        public void Date_text_parsing_rules()
        {
            InCulture("en-US", () =>
            {
                Assert.Equal(Jan4.Date, wFormatDate("4-1-2017"));
                // Text the parser cannot read gives the default DateTime rather than an exception.
                Assert.Equal(new DateTime(), wFormatDate("20170104"));
                Assert.Equal(Jan4.Date, wFormatDate("04/01/2017 15:05:00", false));
            });
            // A day-first culture parses the text as it stands, time included whatever the flag.
            InCulture("en-GB", () => Assert.Equal(Jan4, wFormatDate("04/01/2017 15:05:00", false)));

            File.Delete(LogFile);
            // 31 February fails to parse; the result is the default DateTime and a FormatException
            // is written to the log.
            InCulture("en-GB", () => Assert.Equal(new DateTime(), wFormatDate("31/02/2017")));
            Assert.Contains("FormatException", File.ReadAllText(LogFile));
        }

        [Fact]
        public void DateTime_to_text_by_culture()
        {
            InCulture("en-GB", () =>
            {
                Assert.Equal("04/01/2017", wFormatDate(Jan4));
                Assert.Equal("04/01/2017 15:05:00", wFormatDate(Jan4, true));
            });
            InCulture("en-US", () =>
            {
                Assert.Equal("4/1/2017", wFormatDate(Jan4));
                Assert.Equal("4/1/2017 3:05:00 PM", wFormatDate(Jan4, true));
            });
            // ja-JP's own pattern is year first, yet the output is day first, so this form does
            // not follow that culture's pattern.
            InCulture("ja-JP", () => Assert.Equal("04/01/2017 15:05:00", wFormatDate(Jan4, true)));
        }

        [Fact]
        public void DateTime_text_reads_back_in_each_culture()
        {
            foreach (string culture in new[] { "en-GB", "en-US", "de-DE" })
                InCulture(culture, () =>
                {
                    // Date text written in a culture reads back to the same date, and a false time
                    // flag gives the same text as no flag.
                    Assert.Equal(Jan4.Date, wFormatDate(wFormatDate(Jan4)));
                    Assert.Equal(wFormatDate(Jan4), wFormatDate(Jan4, false));
                });
        }

        [Fact]
        public void Dates_to_a_chosen_format()
        {
            InCulture("en-GB", () =>
            {
                // wMMDDYYY puts the month first even under en-GB.
                Assert.Equal("01/04/2017", wFormatDate(Jan4, wDateFormat.wMMDDYYY));
                Assert.Equal("01/04/2017 15:05:00", wFormatDate(Jan4, wDateFormat.wMMDDYYY, true));
            });
            Assert.Equal("01/04/2017", wFormatDate("04/01/2017", wDateFormat.wMMDDYYY));
            Assert.Equal("01/04/2017 15:05", wFormatDate("04-01-2017 15:05", wDateFormat.wMMDDYYY, true));
        }

        [Fact]
        public void DateTime_formats_pad_parts_in_each_culture()
        {
            foreach (string culture in new[] { "en-GB", "en-US", "de-DE", "ja-JP" })
                InCulture(culture, () =>
                {
                    // These forms pad each part to two digits, with the same text in all four
                    // cultures.
                    Assert.Equal("01/04/2017", wFormatDate(Jan4, wDateFormat.wMMDDYYY));
                    Assert.Equal("0117", wFormatDate(Jan4, wDateFormat.wMMYY));
                    Assert.Equal("1701", wFormatDate(Jan4, wDateFormat.wYYMM));
                    Assert.Equal("170104", wFormatDate(Jan4, wDateFormat.wYYMMDD));
                    Assert.Equal("0104", wFormatDate(Jan4, wDateFormat.wMMDD));
                });
            InCulture("en-GB", () => Assert.Equal("04/01/2017", wFormatDate(Jan4, wDateFormat.wDDMMYYYY)));
            InCulture("en-US", () =>
            {
                // Under en-US, wDDMMYYYY gives the culture's unpadded 12-hour text rather than a
                // padded day-first form.
                Assert.Equal("4/1/2017", wFormatDate(Jan4, wDateFormat.wDDMMYYYY));
                Assert.Equal("4/1/2017 3:05:00 PM", wFormatDate(Jan4, wDateFormat.wDDMMYYYY, true));
                Assert.Equal("1/4/2017 3:05:00 PM", wFormatDate(Jan4, wDateFormat.wMMDDYYY, true));
            });
        }

        [Fact]
        public void Text_formats_read_day_month_year_whatever_the_culture()
        {
            InCulture("en-US", () =>
            {
                Assert.Equal("0117", wFormatDate("4/1/2017", wDateFormat.wMMYY));
                Assert.Equal("1701", wFormatDate("4-1-2017", wDateFormat.wYYMM));
                Assert.Equal("170104", wFormatDate("4/1/2017", wDateFormat.wYYMMDD));
                Assert.Equal("0104", wFormatDate("4/1/2017", wDateFormat.wMMDD));
                // Traced: "04/01/2017" read day first gives 4 January, written as the day, then
                // the month's upper-case abbreviation.
                Assert.Equal("04JAN", wFormatDate("04/01/2017", wDateFormat.wDDMMM));
                // wDDMMYYYY gives back the trimmed input as it stands, with no padding.
                Assert.Equal("4-1-2017", wFormatDate(" 4-1-2017 ", wDateFormat.wDDMMYYYY));
                // Compact text with no separators gives an empty result.
                Assert.Equal("", wFormatDate("20170104", wDateFormat.wMMDDYYY));
                Assert.Equal("04/01/2017 15:05", wFormatDate(" 04/01/2017 15:05 ", wDateFormat.wDDMMYYYY, true));
                // Asking for a time on text that has none gives an empty result.
                Assert.Equal("", wFormatDate("04/01/2017", wDateFormat.wMMYY, true));
            });
        }

        [Fact]
        public void fnCreateTextFile_appends_to_the_log()
        {
            File.Delete(LogFile);
            fnCreateTextFile("first entry");
            fnCreateTextFile("second entry");
            // The second call adds to the file rather than replacing it; the file's second line is
            // its path, followed by the first entry, a "Date :" line and the second entry.
            string[] lines = File.ReadAllLines(LogFile);
            Assert.Equal(new[] { LogFile, "first entry" }, new[] { lines[1], lines[2] });
            Assert.StartsWith("Date :", lines[3]);
            Assert.Equal("second entry", lines[4]);
        }
    }
}
