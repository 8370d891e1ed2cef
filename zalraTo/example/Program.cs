using System;
using System.Collections;
using zalraTo;

namespace zalraToExample
{
    /// <summary>
    /// Builds the INSERT and UPDATE of a booking row from the guest name and the day-first arrival
    /// date given on the command line, and prints them with the cleaned name and the date's forms.
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: mono Example.exe GUEST_NAME DD/MM/YYYY");
                return;
            }
            Hashtable hBooking = new Hashtable();
            hBooking["GUEST_NM"] = args[0];
            hBooking["CHK_IN"] = csDate.wFormatDate(args[1], csDate.wDateFormat.wMMDDYYY);
            hBooking["#ROOMS"] = "1";
            Console.WriteLine("INSERT:      " + cDbUntility.wInsertQry("YYINTT0100", hBooking));
            Console.WriteLine("INSERT _New: " + cDbUntility.wInsertQry_New("YYINTT0100", hBooking));
            Console.WriteLine("UPDATE:      " + cDbUntility.wUpdateQry("YYINTT0100", hBooking, "WEBREF_1='STH-1001'"));
            Console.WriteLine("Clean name:  " + cDbUntility.wSuperTrim(args[0]));
            Console.WriteLine("HTML name:   " + cDbUntility.whtmlencode(args[0]));
            Console.WriteLine("Date:        " + csDate.wFormatDate(csDate.wFormatDate(args[1])));
            Console.WriteLine("Date YYMMDD: " + csDate.wFormatDate(args[1], csDate.wDateFormat.wYYMMDD));
            Console.WriteLine("Date DDMMM:  " + csDate.wFormatDate(args[1], csDate.wDateFormat.wDDMMM));
        }
    }
}
