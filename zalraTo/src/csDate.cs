using System;
namespace zalraTo
{
    /// <summary>
    /// All methods read the separators and part order from the current thread's culture, so the
    /// same call can give different results on different threads or machines. Output dates are
    /// always rebuilt with '/'.
    /// </summary>
    public static class csDate
    {
        /// <summary>
        /// Mit der Funktion kann ein String Datum in ein DateTime Objekt mit ShortDate formatiert werden
        /// </summary>
        /// <param name="wDate"></param>
        /// <returns></returns>
        public static DateTime wFormatDate(String wDate)
        {
            // Stays the default DateTime whenever no branch assigns it.
            DateTime wDateRet = new DateTime();
            try
            {
                string datePattern = System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern;
                
                // nch string ShortDate='2017-05-31'
                // deswegen formatierung
                bool isDayFirst = false;
                // isDayFirst ends up true only when the short date pattern starts with d or D;
                // an M pattern, a year-first pattern or any other first letter leaves it false, so
                // all of those take the swapping branch below.
                if (datePattern.Substring(0, 1).ToString().ToUpper() == "M")
                    isDayFirst = false;
                else if (datePattern.Substring(0, 1).ToString().ToUpper() == "D")
                    isDayFirst = true;
                
                //Wenn culture info aktuell deutsch ist
                if (isDayFirst == true)
                {
                    // A day-first culture parses the text as it stands; any parse error goes to
                    // the catch, which logs it and returns the default DateTime.
                    wDateRet = Convert.ToDateTime(wDate.Trim());
                }
                else
                {
                    // StringArry welche später das auftrennen des Datums übernimmt
                    string[] array_strDate = null;
                    // If the text has neither '/' nor '-', no branch runs and the default DateTime
                    // (0001-01-01) is returned without a log entry.
                    if (wDate.Contains("/"))
                    {
                        //Wenn culture info aktuell ENGLISCH ist
                        //Kann so möglich sein, wenn Datum '14/01/2017' ist
                        array_strDate = wDate.Split('/');
                        //mit 0 befüllen, wenn nicht vorhanden ist
                        if (array_strDate[0].Length < 1) array_strDate[0] = "0" + array_strDate[0];
                        if (array_strDate[1].Length < 1) array_strDate[1] = "0" + array_strDate[1];
                        // Convert.ToDateTime parses with the current culture, so the first two
                        // parts are swapped first: "14/01/2017" becomes "01/14/2017" and is read
                        // as 14 January in a month-first culture. The result always uses '/' even
                        // when the input used '-'.
                        wDateRet = Convert.ToDateTime(array_strDate[1] + "/" + array_strDate[0] + "/" + array_strDate[2]); // deswegen array_strDate[1]*/array_strDate[2]
                    }
                    else if (wDate.Contains("-"))
                    {
                        //Wenn culture info aktuell ENGLISCH ist
                        //Kann so möglich sein, wenn Datum '14-01-2017' ist
                        array_strDate = wDate.Split('-');
                        //mit 0 befüllen, wenn nicht vorhanden ist
                        if (array_strDate[0].Length < 1) array_strDate[0] = "0" + array_strDate[0];
                        if (array_strDate[1].Length < 1) array_strDate[1] = "0" + array_strDate[1];
                        wDateRet = Convert.ToDateTime(array_strDate[1] + "/" + array_strDate[0] + "/" + array_strDate[2]); // deswegen array_strDate[1]*/array_strDate[2]
                    }
                }
            }
            catch (Exception ex)
            {
                // A failed parse is only logged, and the caller gets the default DateTime.
                // fnCreateTextFile rethrows its own errors, so a failure to write the log still
                // leaves this method as an exception.
                fnCreateTextFile(ex.ToString());
            }
            // The value the caller gets, including the default DateTime after a logged error.
            return wDateRet;
        }
        /// <summary>
        /// Mit der Funktion kann das DateTime Obj als String mit ShortDate im aktuellen CultureInfo formatiert werden
        /// </summary>
        /// <param name="wDate"></param>
        /// <returns></returns>
        public static string wFormatDate(DateTime wDate)
        {
            String wDateRet = "";
            String wTmpDateTime;
            // The culture test below works the same way as in the other overloads: true only for a
            // pattern starting with d or D.
            string datePattern = System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern;

            // string ShortDate='2017-05-31'
            // deswegen formatierung
            bool isDayFirst = false;
            if (datePattern.Substring(0, 1).ToString().ToUpper() == "M")
                isDayFirst = false;
            else if (datePattern.Substring(0, 1).ToString().ToUpper() == "D")
                isDayFirst = true;

            //Wenn culture info aktuell deutsch ist
            if (isDayFirst == true)
            {
                // StringArry welche später das auftrennen des Datums übernimmt und das formatiert
                string[] array_strDate = wDate.ToString().Split(' ');
                wTmpDateTime = array_strDate[0].Replace('.', '/');
                array_strDate = null;
                // A '.' separator (e.g. "04.01.2017") is read as '/'. With any other separator but
                // '-', neither branch runs and the result stays empty.
                if (wTmpDateTime.Contains("/"))
                {
                    //Wenn culture info aktuell ENGLISCH ist --> Kann so möglich sein, wenn Datum '14/01/2017' ist
                    array_strDate = wTmpDateTime.ToString().Split('/');
                    //mit 0 befüllen, wenn nicht vorhanden ist
                    if (array_strDate[0].Length < 1) array_strDate[0] = "0" + array_strDate[0];
                    if (array_strDate[1].Length < 1) array_strDate[1] = "0" + array_strDate[1];
                    // In a day-first culture the order is kept and only the separator is unified
                    // to '/', e.g. "14-01-2017" gives "14/01/2017".
                    wDateRet = Convert.ToString(array_strDate[0] + "/" + array_strDate[1] + "/" + array_strDate[2]); // deswegen array_strDate[1]*/array_strDate[2]
                }
                else if (wTmpDateTime.Contains("-"))
                {
                    //Wenn culture info aktuell ENGLISCH ist --> Kann so möglich sein, wenn Datum '14/01/2017' ist
                    array_strDate = wTmpDateTime.ToString().Split('-');
                    //mit 0 befüllen, wenn nicht vorhanden ist
                    if (array_strDate[0].Length < 1) array_strDate[0] = "0" + array_strDate[0];
                    if (array_strDate[1].Length < 1) array_strDate[1] = "0" + array_strDate[1];
                    wDateRet = Convert.ToString(array_strDate[0] + "/" + array_strDate[1] + "/" + array_strDate[2]); // deswegen array_strDate[1]*/array_strDate[2]
                }
            }
            //Wenn culture info aktuell englisch ist
            else
            {
                // StringArry welche später das auftrennen des Datums übernimmt und das formatiert
                string[] array_strDate = wMonthFirstText(wDate).Split(' ');
                wTmpDateTime = array_strDate[0];
                array_strDate = null;

                if (wTmpDateTime.Contains("/"))
                {
                    //Wenn culture info aktuell ENGLISCH ist --> Kann so möglich sein, wenn Datum '14/01/2017' ist
                    array_strDate = wTmpDateTime.ToString().Split('/');
                    //mit 0 befüllen, wenn nicht vorhanden ist
                    if (array_strDate[0].Length < 1) array_strDate[0] = "0" + array_strDate[0];
                    if (array_strDate[1].Length < 1) array_strDate[1] = "0" + array_strDate[1];
                    // deswegen array_strDate[1]*/array_strDate[2]
                    wDateRet = Convert.ToString(array_strDate[1] + "/" + array_strDate[0] + "/" + array_strDate[2]);
                }
                else if (wTmpDateTime.Contains("-"))
                {
                    //Wenn culture info aktuell ENGLISCH ist --> Kann so möglich sein, wenn Datum '14/01/2017' ist
                    array_strDate = wTmpDateTime.ToString().Split('-');
                    //mit 0 befüllen, wenn nicht vorhanden ist
                    if (array_strDate[0].Length < 1) array_strDate[0] = "0" + array_strDate[0];
                    if (array_strDate[1].Length < 1) array_strDate[1] = "0" + array_strDate[1];
                    // deswegen array_strDate[1]*/array_strDate[2]
                    wDateRet = Convert.ToString(array_strDate[1] + "/" + array_strDate[0] + "/" + array_strDate[2]);
                }
            }
            // An empty string means no known separator was found in the date part.
            return wDateRet;
        }
        /// <summary>
        /// METHODE JE NACH CULTURE INFO WIRD DAS DATUM IN DEN STRING GESETZT  ('14/01/2017' ODER '01/14/2017')
        /// DATUM UND UHRZEIT
        /// </summary>
        /// <param name="wDate"></param>
        /// <param name="wIncTime"></param>
        /// <returns></returns>
        public static string wFormatDate(DateTime wDate, bool wIncTime)
        {
            String wDateRet = "";
            String wTmpDateTime;
            String wTmpDateTimeMe = string.Empty;
            string datePattern = System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern;

            // nach string ShortDate='2017-05-31'
            // deswregen formatierung
            bool isDayFirst = false;
            if (datePattern.Substring(0, 1).ToString().ToUpper() == "M")
                isDayFirst = false;
            else if (datePattern.Substring(0, 1).ToString().ToUpper() == "D")
                isDayFirst = true;

            //Wenn culture info aktuell deutsch ist
            if (isDayFirst == true)
            {
                // StringArry welche später das auftrennen des Datums übernimmt und das formatiert
                string[] array_strDate = wDate.ToString().Split(' ');
                wTmpDateTime = array_strDate[0].Replace('.', '/');
                // Joins every part after the date back into the time with single spaces, so a
                // designator such as "PM" is kept, e.g. "15:05:00" or "3:05:00 PM".
                for (int i = 1; i < array_strDate.Length; i++)
                {
                    wTmpDateTimeMe = wTmpDateTimeMe + array_strDate[i] + ' ';
                }
                wTmpDateTimeMe = wTmpDateTimeMe.Trim();
                array_strDate = null;
                if (wTmpDateTime.Contains("/"))
                {
                    //Wenn culture info aktuell ENGLISCH ist --> Kann so möglich sein, wenn Datum '14/01/2017' ist
                    array_strDate = wTmpDateTime.ToString().Split('/');
                    //mit 0 befüllen, wenn nicht vorhanden ist
                    if (array_strDate[0].Length < 1) array_strDate[0] = "0" + array_strDate[0];
                    if (array_strDate[1].Length < 1) array_strDate[1] = "0" + array_strDate[1];
                    // deswegen array_strDate[1]*/array_strDate[2]
                    wDateRet = Convert.ToString(array_strDate[0] + "/" + array_strDate[1] + "/" + array_strDate[2]);
                }
                else if (wTmpDateTime.Contains("-"))
                {
                    //Wenn culture info aktuell ENGLISCH ist --> Kann so möglich sein, wenn Datum '14/01/2017' ist
                    array_strDate = wTmpDateTime.ToString().Split('-');
                    //mit 0 befüllen, wenn nicht vorhanden ist
                    if (array_strDate[0].Length < 1) array_strDate[0] = "0" + array_strDate[0];
                    if (array_strDate[1].Length < 1) array_strDate[1] = "0" + array_strDate[1];
                    // deswegen array_strDate[1]*/array_strDate[2]
                    wDateRet = Convert.ToString(array_strDate[0] + "/" + array_strDate[1] + "/" + array_strDate[2]);
                }
                // aktuelle Uhrzeit hinzufügen
                if (wIncTime)
                    wDateRet += ' ' + wTmpDateTimeMe;
            }
            else
            {
                // StringArry welche später das auftrennen des Datums übernimmt und das formatiert
                string[] array_strDate = wMonthFirstText(wDate).Split(' ');
                wTmpDateTime = array_strDate[0];
                // Every part after the date is the time, with or without a designator, e.g.
                // "1/14/2017 3:05:00 PM" gives "3:05:00 PM" and "01/14/2017 15:05:00" "15:05:00".
                wTmpDateTimeMe = String.Join(" ", array_strDate, 1, array_strDate.Length - 1);
                array_strDate = null;
                if (wTmpDateTime.Contains("/"))
                {
                    //Wenn culture info aktuell ENGLISCH ist --> Kann so möglich sein, wenn Datum '14/01/2017' ist
                    array_strDate = wTmpDateTime.ToString().Split('/');
                    //mit 0 befüllen, wenn nicht vorhanden ist
                    if (array_strDate[0].Length < 1) array_strDate[0] = "0" + array_strDate[0];
                    if (array_strDate[1].Length < 1) array_strDate[1] = "0" + array_strDate[1];
                    // deswegen array_strDate[1]*/array_strDate[2]
                    wDateRet = Convert.ToString(array_strDate[1] + "/" + array_strDate[0] + "/" + array_strDate[2]);
                }
                else if (wTmpDateTime.Contains("-"))
                {
                    //Wenn culture info aktuell ENGLISCH ist --> Kann so möglich sein, wenn Datum '14/01/2017' ist
                    array_strDate = wTmpDateTime.ToString().Split('-');
                    //mit 0 befüllen, wenn nicht vorhanden ist
                    if (array_strDate[0].Length < 1) array_strDate[0] = "0" + array_strDate[0];
                    if (array_strDate[1].Length < 1) array_strDate[1] = "0" + array_strDate[1];
                    // deswegen array_strDate[1]*/array_strDate[2]
                    wDateRet = Convert.ToString(array_strDate[1] + "/" + array_strDate[0] + "/" + array_strDate[2]);
                }
                // aktuelle Uhrzeit hinzufügen
                if (wIncTime)
                    wDateRet += ' ' + wTmpDateTimeMe;
            }
            // Empty when the date part has neither '/' nor '-'.
            return wDateRet;
        }
        /// <summary>
        /// enuue Mehtode für die Formatieurng zum DateTime Format
        /// </summary>
        /// <param name="wDate"></param>
        /// <param name="wDtF"></param>
        /// <returns></returns>
        public static String wFormatDate(DateTime wDate, wDateFormat wDtF)
        {
            String wDateRet = "";
            String wTmpDateTime;
            string datePattern = System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern;

            // nch string ShortDate='2017-05-31'
            // deswegen r die formatierung
            bool isDayFirst = false;
            if (datePattern.Substring(0, 1).ToString().ToUpper() == "M")
                isDayFirst = false;
            else if (datePattern.Substring(0, 1).ToString().ToUpper() == "D")
                isDayFirst = true;

            // string ShortDate='DD-MM-YY'
            if (isDayFirst == true && wDtF == wDateFormat.wDDMMYYYY)
            {

                // StringArry welche später das auftrennen des Datums übernimmt und das formatiert
                string[] array_strDate = wDate.ToString().Split(' ');
                wTmpDateTime = array_strDate[0].Replace('.', '/');
                array_strDate = null;
                if (wTmpDateTime.Contains("/"))
                {
                    array_strDate = wTmpDateTime.ToString().Split('/');

                    //mit 0 befüllen, wenn nicht vorhanden ist
                    if (array_strDate[0].Length < 1) array_strDate[0] = "0" + array_strDate[0];
                    if (array_strDate[1].Length < 1) array_strDate[1] = "0" + array_strDate[1];
                    wDateRet = Convert.ToString(array_strDate[0] + "/" + array_strDate[1] + "/" + array_strDate[2]);
                }
                else if (wTmpDateTime.Contains("-"))
                {
                    //Wenn culture info aktuell ENGLISCH ist --> Kann so möglich sein, wenn Datum '14/01/2017' ist
                    array_strDate = wTmpDateTime.ToString().Split('-');

                    //mit 0 befüllen, wenn nicht vorhanden ist
                    if (array_strDate[0].Length < 1) array_strDate[0] = "0" + array_strDate[0];
                    if (array_strDate[1].Length < 1) array_strDate[1] = "0" + array_strDate[1];
                    wDateRet = Convert.ToString(array_strDate[0] + "/" + array_strDate[1] + "/" + array_strDate[2]);
                }
            }

            // string ShortDate='MM/DD/YYYY'
            else if (isDayFirst == true && wDtF == wDateFormat.wMMDDYYY)
            {
                // StringArry welche später das auftrennen des Datums übernimmt und das formatiert
                string[] array_strDate = wDate.ToString().Split(' ');
                wTmpDateTime = array_strDate[0].Replace('.', '/');
                array_strDate = null;
                if (wTmpDateTime.Contains("/"))
                {
                    array_strDate = wTmpDateTime.ToString().Split('/');
                }
                else if (wTmpDateTime.Contains("-"))
                {
                    array_strDate = wTmpDateTime.ToString().Split('-');
                }

                // Pads every one-digit part to two digits, e.g. "5" becomes "05". This holds for
                // the branches with this loop, not for the Length < 1 checks. A date with neither
                // '/' nor '-' leaves the array null, and this loop then throws; this overload has
                // no catch.
                for (int i = 0; i < array_strDate.Length; i++)
                {
                    // mit 0 befüllen, wenn nicht vorhanden ist
                    if (array_strDate[i].Length == 1)
                    {
                        array_strDate[i] = "0" + array_strDate[i];
                    }
                }
                // Day-first parts [day, month, year]: "14/1/2017" gives "01/14/2017".
                wDateRet = Convert.ToString(array_strDate[1] + "/" + array_strDate[0] + "/" + array_strDate[2]);
            }
            // string ShortDate='MMYY'
            else if (isDayFirst == true && wDtF == wDateFormat.wMMYY)
            {
                // StringArry welche später das auftrennen des Datums übernimmt und das formatiert
                string[] array_strDate = wDate.ToString().Split(' ');
                wTmpDateTime = array_strDate[0].Replace('.', '/');
                array_strDate = null;
                if (wTmpDateTime.Contains("/"))
                {
                    array_strDate = wTmpDateTime.ToString().Split('/');
                }
                else if (wTmpDateTime.Contains("-"))
                {
                    array_strDate = wTmpDateTime.ToString().Split('-');
                }

                for (int i = 0; i < array_strDate.Length; i++)
                {
                    // mit 0 befüllen, wenn nicht vorhanden ist
                    if (array_strDate[i].Length == 1)
                    {
                        array_strDate[i] = "0" + array_strDate[i];
                    }
                }
                // Month plus the year from its third character on: "14/01/2017" gives "0117". The
                // year part must have at least two characters, or Substring throws.
                wDateRet = Convert.ToString(array_strDate[1] + array_strDate[2].Substring(2));
            }
            // string ShortDate='YY/MM'
            else if (isDayFirst == true && wDtF == wDateFormat.wYYMM)
            {
                // StringArry welche später das auftrennen des Datums übernimmt und das formatiert
                string[] array_strDate = wDate.ToString().Split(' ');
                wTmpDateTime = array_strDate[0].Replace('.', '/');
                array_strDate = null;
                if (wTmpDateTime.Contains("/"))
                {
                    array_strDate = wTmpDateTime.ToString().Split('/');
                }
                else if (wTmpDateTime.Contains("-"))
                {
                    array_strDate = wTmpDateTime.ToString().Split('-');
                }

                for (int i = 0; i < array_strDate.Length; i++)
                {
                    // mit 0 befüllen, wenn nicht vorhanden ist
                    if (array_strDate[i].Length == 1)
                    {
                        array_strDate[i] = "0" + array_strDate[i];
                    }
                }
                // Year from its third character plus month: "14/01/2017" gives "1701".
                wDateRet = Convert.ToString(array_strDate[2].Substring(2) + array_strDate[1]);
            }
            // string ShortDate='YY/MM/DD'
            else if (isDayFirst == true && wDtF == wDateFormat.wYYMMDD)
            {
                // StringArry welche später das auftrennen des Datums übernimmt und das formatiert
                string[] array_strDate = wDate.ToString().Split(' ');
                wTmpDateTime = array_strDate[0].Replace('.', '/');
                array_strDate = null;
                if (wTmpDateTime.Contains("/"))
                {
                    array_strDate = wTmpDateTime.ToString().Split('/');
                }
                else if (wTmpDateTime.Contains("-"))
                {
                    array_strDate = wTmpDateTime.ToString().Split('-');
                }

                for (int i = 0; i < array_strDate.Length; i++)
                {
                    // mit 0 befüllen, wenn nicht vorhanden ist
                    if (array_strDate[i].Length == 1)
                    {
                        array_strDate[i] = "0" + array_strDate[i];
                    }
                }
                // Two-digit year, month, day with no separator: "14/01/2017" gives "170114".
                wDateRet = Convert.ToString(array_strDate[2].Substring(2) + array_strDate[1] + array_strDate[0]);
            }
            else if (isDayFirst == true && wDtF == wDateFormat.wMMDD)
            {
                // StringArry welche später das auftrennen des Datums übernimmt und das formatiert
                string[] array_strDate = wDate.ToString().Split(' ');
                wTmpDateTime = array_strDate[0].Replace('.', '/');
                array_strDate = null;
                if (wTmpDateTime.Contains("/"))
                { array_strDate = wTmpDateTime.ToString().Split('/'); }
                else if (wTmpDateTime.Contains("-"))
                {
                    array_strDate = wTmpDateTime.ToString().Split('-');
                }

                for (int i = 0; i < array_strDate.Length; i++)
                {
                    // mit 0 befüllen, wenn nicht vorhanden ist
                    if (array_strDate[i].Length == 1)
                    {
                        array_strDate[i] = "0" + array_strDate[i];
                    }
                }
                // Month then day with no separator: "14/01/2017" gives "0114".
                wDateRet = Convert.ToString(array_strDate[1] + array_strDate[0]);
            }
            else if (isDayFirst == false && wDtF == wDateFormat.wDDMMYYYY)
            {
                // StringArry welche später das auftrennen des Datums übernimmt und das formatiert
                string[] array_strDate = wMonthFirstText(wDate).Split(' ');

                wTmpDateTime = array_strDate[0];
                if (wTmpDateTime.Contains("/"))
                {
                    array_strDate = wTmpDateTime.ToString().Split('/');
                    if (array_strDate[0].Length < 1) array_strDate[0] = "0" + array_strDate[0];
                    if (array_strDate[1].Length < 1) array_strDate[1] = "0" + array_strDate[1];
                    // Month-first parts [month, day, year] are swapped to day first: "1/14/2017"
                    // gives "14/1/2017", with no padding of one-digit parts.
                    wDateRet = Convert.ToString(array_strDate[1] + "/" + array_strDate[0] + "/" + array_strDate[2]);
                }
                else if (wTmpDateTime.Contains("-"))
                {
                    array_strDate = wTmpDateTime.ToString().Split('-');
                    if (array_strDate[0].Length < 1) array_strDate[0] = "0" + array_strDate[0];
                    if (array_strDate[1].Length < 1) array_strDate[1] = "0" + array_strDate[1];
                    wDateRet = Convert.ToString(array_strDate[1] + "/" + array_strDate[0] + "/" + array_strDate[2]);
                }
            }
            else if (isDayFirst == false && wDtF == wDateFormat.wMMDDYYY)
            {
                // StringArry welche später das auftrennen des Datums übernimmt und das formatiert
                string[] array_strDate = wMonthFirstText(wDate).Split(' ');
                wTmpDateTime = array_strDate[0];
                array_strDate = null;
                if (wTmpDateTime.Contains("/"))
                {
                    array_strDate = wTmpDateTime.ToString().Split('/');
                }
                else if (wTmpDateTime.Contains("-"))
                {
                    array_strDate = wTmpDateTime.ToString().Split('-');
                }

                for (int i = 0; i < array_strDate.Length; i++)
                {
                    // mit 0 befüllen, wenn nicht vorhanden ist
                    if (array_strDate[i].Length == 1)
                    {
                        array_strDate[i] = "0" + array_strDate[i];
                    }
                }
                // Parts are already month first, so only the padding changes: "1/14/2017" gives
                // "01/14/2017".
                wDateRet = Convert.ToString(array_strDate[0] + "/" + array_strDate[1] + "/" + array_strDate[2]);
            }
            else if (isDayFirst == false && wDtF == wDateFormat.wMMYY)
            {
                // StringArry welche später das auftrennen des Datums übernimmt und das formatiert
                string[] array_strDate = wMonthFirstText(wDate).Split(' ');
                wTmpDateTime = array_strDate[0];
                array_strDate = null;
                if (wTmpDateTime.Contains("/"))
                {
                    array_strDate = wTmpDateTime.ToString().Split('/');
                }
                else if (wTmpDateTime.Contains("-"))
                {
                    array_strDate = wTmpDateTime.ToString().Split('-');
                }

                for (int i = 0; i < array_strDate.Length; i++)
                {
                    // mit 0 befüllen, wenn nicht vorhanden ist
                    if (array_strDate[i].Length == 1)
                    {
                        array_strDate[i] = "0" + array_strDate[i];
                    }
                }
                // Month-first parts: "1/14/2017" gives "0117".
                wDateRet = Convert.ToString(array_strDate[0] + array_strDate[2].Substring(2));
            }
            else if (isDayFirst == false && wDtF == wDateFormat.wYYMM)
            {
                // StringArry welche später das auftrennen des Datums übernimmt und das formatiert
                string[] array_strDate = wMonthFirstText(wDate).Split(' ');
                wTmpDateTime = array_strDate[0];
                array_strDate = null;
                if (wTmpDateTime.Contains("/"))
                {
                    array_strDate = wTmpDateTime.ToString().Split('/');
                }
                else if (wTmpDateTime.Contains("-"))
                {
                    array_strDate = wTmpDateTime.ToString().Split('-');
                }

                for (int i = 0; i < array_strDate.Length; i++)
                {
                    // mit 0 befüllen, wenn nicht vorhanden ist
                    if (array_strDate[i].Length == 1)
                    {
                        array_strDate[i] = "0" + array_strDate[i];
                    }
                }
                // Month-first parts: "1/14/2017" gives "1701".
                wDateRet = Convert.ToString(array_strDate[2].Substring(2) + array_strDate[0]);
            }
            else if (isDayFirst == false && wDtF == wDateFormat.wYYMMDD)
            {
                // StringArry welche später das auftrennen des Datums übernimmt und das formatiert
                string[] array_strDate = wMonthFirstText(wDate).Split(' ');
                wTmpDateTime = array_strDate[0];
                array_strDate = null;
                if (wTmpDateTime.Contains("/"))
                {
                    array_strDate = wTmpDateTime.ToString().Split('/');
                }
                else if (wTmpDateTime.Contains("-"))
                {
                    array_strDate = wTmpDateTime.ToString().Split('-');
                }

                for (int i = 0; i < array_strDate.Length; i++)
                {
                    // mit 0 befüllen, wenn nicht vorhanden ist
                    if (array_strDate[i].Length == 1)
                    {
                        array_strDate[i] = "0" + array_strDate[i];
                    }
                }
                // Month-first parts: "1/14/2017" gives "170114".
                wDateRet = Convert.ToString(array_strDate[2].Substring(2) + array_strDate[0] + array_strDate[1]);
            }
            else if (isDayFirst == false && wDtF == wDateFormat.wMMDD)
            {
                // StringArry welche später das auftrennen des Datums übernimmt und das formatiert
                string[] array_strDate = wMonthFirstText(wDate).Split(' ');
                wTmpDateTime = array_strDate[0];
                array_strDate = null;
                if (wTmpDateTime.Contains("/"))
                {
                    array_strDate = wTmpDateTime.ToString().Split('/');
                }
                else if (wTmpDateTime.Contains("-"))
                {
                    array_strDate = wTmpDateTime.ToString().Split('-');
                }

                for (int i = 0; i < array_strDate.Length; i++)
                {
                    // mit 0 befüllen, wenn nicht vorhanden ist
                    if (array_strDate[i].Length == 1)
                    {
                        array_strDate[i] = "0" + array_strDate[i];
                    }
                }
                // Month-first parts: "1/14/2017" gives "0114".
                wDateRet = Convert.ToString(array_strDate[0] + array_strDate[1]);
            }
            else
            {
                // StringArry welche später das auftrennen des Datums übernimmt und das formatiert
                string[] array_strDate = wDate.ToString().Split(' ');

                wTmpDateTime = array_strDate[0].Replace('.', '/');
                if (wTmpDateTime.Contains("/"))
                {
                    array_strDate = wTmpDateTime.ToString().Split('/');
                    if (array_strDate[0].Length < 1) array_strDate[0] = "0" + array_strDate[0];
                    if (array_strDate[1].Length < 1) array_strDate[1] = "0" + array_strDate[1];
                    wDateRet = Convert.ToString(array_strDate[0] + "/" + array_strDate[1] + "/" + array_strDate[2]);
                }
                else if (wTmpDateTime.Contains("-"))
                {
                    array_strDate = wTmpDateTime.ToString().Split('-');
                    if (array_strDate[0].Length < 1) array_strDate[0] = "0" + array_strDate[0];
                    if (array_strDate[1].Length < 1) array_strDate[1] = "0" + array_strDate[1];
                    wDateRet = Convert.ToString(array_strDate[0] + "/" + array_strDate[1] + "/" + array_strDate[2]);
                }
            }
            // Empty when the date part has neither '/' nor '-'.
            return wDateRet;
        }
        /// <summary>
        /// enuue Mehtode für die Formatieurng zum DateTime Format
        /// MIT DATUM UND UHRZEIT
        /// </summary>
        /// <param name="wDate"></param>
        /// <param name="wDtF"></param>
        /// <param name="wIncTime"></param>
        /// <returns></returns>
        public static String wFormatDate(DateTime wDate, wDateFormat wDtF, Boolean wIncTime)
        {
            String wDateRet = "";
            String wTmpDateTime;
            String wTmpDateTimeMe = string.Empty;
            string datePattern = System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern;

            // nch string ShortDate='2017-05-31'
            // deswegen formatierung
            bool isDayFirst = false;
            // Unlike the overload without the time flag, any exception here is logged, and the
            // text built so far (often empty) is returned.
            try
            {
                if (datePattern.Substring(0, 1).ToString().ToUpper() == "M")
                    isDayFirst = false;
                else if (datePattern.Substring(0, 1).ToString().ToUpper() == "D")
                    isDayFirst = true;

                // string ShortDate='DD-MM-YY'
                if (isDayFirst == true && wDtF == wDateFormat.wDDMMYYYY)
                {
                    // StringArry welche später das auftrennen des Datums übernimmt und das formatiert
                    string[] array_strDate = wDate.ToString().Split(' ');

                    wTmpDateTime = array_strDate[0].Replace('.', '/');
                    // Collects everything after the date as the time text, with single spaces,
                    // before the date part is split.
                    for (int i = 1; i < array_strDate.Length; i++)
                    {
                        wTmpDateTimeMe = wTmpDateTimeMe + array_strDate[i] + ' ';
                    }
                    wTmpDateTimeMe = wTmpDateTimeMe.Trim();
                    array_strDate = null;
                    if (wTmpDateTime.Contains("/"))
                    {
                        array_strDate = wTmpDateTime.ToString().Split('/');
                        // mit 0 befüllen, wenn nicht vorhanden ist
                        if (array_strDate[0].Length < 1) array_strDate[0] = "0" + array_strDate[0];
                        if (array_strDate[1].Length < 1) array_strDate[1] = "0" + array_strDate[1];
                        // Day-first culture, day-first output: order kept, separator unified to
                        // '/'.
                        wDateRet = Convert.ToString(array_strDate[0] + "/" + array_strDate[1] + "/" + array_strDate[2]);
                    }
                    else if (wTmpDateTime.Contains("-"))
                    {
                        array_strDate = wTmpDateTime.ToString().Split('-');
                        // mit 0 befüllen, wenn nicht vorhanden ist
                        if (array_strDate[0].Length < 1) array_strDate[0] = "0" + array_strDate[0];
                        if (array_strDate[1].Length < 1) array_strDate[1] = "0" + array_strDate[1];
                        wDateRet = Convert.ToString(array_strDate[0] + "/" + array_strDate[1] + "/" + array_strDate[2]);
                    }
                    if (wIncTime)
                        wDateRet = wDateRet + ' ' + wTmpDateTimeMe;
                }
                // string ShortDate='MM/DD/YYYY'
                else if (isDayFirst == true && wDtF == wDateFormat.wMMDDYYY)
                {
                    // StringArry welche später das auftrennen des Datums übernimmt und das formatiert
                    string[] array_strDate = wDate.ToString().Split(' ');
                    wTmpDateTime = array_strDate[0].Replace('.', '/');
                    for (int i = 1; i < array_strDate.Length; i++)
                    {
                        wTmpDateTimeMe = wTmpDateTimeMe + array_strDate[i] + ' ';
                    }
                    wTmpDateTimeMe = wTmpDateTimeMe.Trim();
                    array_strDate = null;
                    if (wTmpDateTime.Contains("/"))
                    {
                        array_strDate = wTmpDateTime.ToString().Split('/');
                        // mit 0 befüllen, wenn nicht vorhanden ist
                        if (array_strDate[0].Length < 1) array_strDate[0] = "0" + array_strDate[0];
                        if (array_strDate[1].Length < 1) array_strDate[1] = "0" + array_strDate[1];
                        // Day-first culture, month-first output: "14/01/2017" gives "01/14/2017".
                        wDateRet = Convert.ToString(array_strDate[1] + "/" + array_strDate[0] + "/" + array_strDate[2]);
                    }
                    else if (wTmpDateTime.Contains("-"))
                    {
                        array_strDate = wTmpDateTime.ToString().Split('-');
                        // mit 0 befüllen, wenn nicht vorhanden ist
                        if (array_strDate[0].Length < 1) array_strDate[0] = "0" + array_strDate[0];
                        if (array_strDate[1].Length < 1) array_strDate[1] = "0" + array_strDate[1];
                        wDateRet = Convert.ToString(array_strDate[1] + "/" + array_strDate[0] + "/" + array_strDate[2]);
                    }
                    if (wIncTime)
                        wDateRet = wDateRet + ' ' + wTmpDateTimeMe;
                }
                else if (!isDayFirst && wDtF == wDateFormat.wDDMMYYYY)
                {
                    // StringArry welche später das auftrennen des Datums übernimmt und das formatiert
                    string[] array_strDate = wMonthFirstText(wDate).Split(' ');
                    wTmpDateTime = array_strDate[0];
                    for (int i = 1; i < array_strDate.Length; i++)
                    {
                        wTmpDateTimeMe = wTmpDateTimeMe + array_strDate[i] + ' ';
                    }
                    wTmpDateTimeMe = wTmpDateTimeMe.Trim();
                    array_strDate = null;
                    if (wTmpDateTime.Contains("/"))
                    {
                        array_strDate = wTmpDateTime.ToString().Split('/');
                        // mit 0 befüllen, wenn nicht vorhanden ist
                        if (array_strDate[0].Length < 1) array_strDate[0] = "0" + array_strDate[0];
                        if (array_strDate[1].Length < 1) array_strDate[1] = "0" + array_strDate[1];
                        // Month-first culture, day-first output: "1/14/2017" gives "14/1/2017".
                        wDateRet = Convert.ToString(array_strDate[1] + "/" + array_strDate[0] + "/" + array_strDate[2]);
                    }
                    else if (wTmpDateTime.Contains("-"))
                    {
                        array_strDate = wTmpDateTime.ToString().Split('-');
                        // mit 0 befüllen, wenn nicht vorhanden ist
                        if (array_strDate[0].Length < 1) array_strDate[0] = "0" + array_strDate[0];
                        if (array_strDate[1].Length < 1) array_strDate[1] = "0" + array_strDate[1];
                        wDateRet = Convert.ToString(array_strDate[1] + "/" + array_strDate[0] + "/" + array_strDate[2]);
                    }
                    if (wIncTime)
                        wDateRet = wDateRet + ' ' + wTmpDateTimeMe;
                }
                else if (!isDayFirst && wDtF == wDateFormat.wMMDDYYY)
                {
                    // StringArry welche später das auftrennen des Datums übernimmt und das formatiert
                    string[] array_strDate = wMonthFirstText(wDate).Split(' ');
                    wTmpDateTime = array_strDate[0];
                    for (int i = 1; i < array_strDate.Length; i++)
                    {
                        wTmpDateTimeMe = wTmpDateTimeMe + array_strDate[i] + ' ';
                    }
                    wTmpDateTimeMe = wTmpDateTimeMe.Trim();
                    array_strDate = null;
                    if (wTmpDateTime.Contains("/"))
                    {
                        array_strDate = wTmpDateTime.ToString().Split('/');
                        // mit 0 befüllen, wenn nicht vorhanden ist
                        if (array_strDate[0].Length < 1) array_strDate[0] = "0" + array_strDate[0];
                        if (array_strDate[1].Length < 1) array_strDate[1] = "0" + array_strDate[1];
                        // Month-first culture, month-first output: order kept, separator unified
                        // to '/'.
                        wDateRet = Convert.ToString(array_strDate[0] + "/" + array_strDate[1] + "/" + array_strDate[2]);
                    }
                    else if (wTmpDateTime.Contains("-"))
                    {
                        array_strDate = wTmpDateTime.ToString().Split('-');
                        // mit 0 befüllen, wenn nicht vorhanden ist
                        if (array_strDate[0].Length < 1) array_strDate[0] = "0" + array_strDate[0];
                        if (array_strDate[1].Length < 1) array_strDate[1] = "0" + array_strDate[1];
                        wDateRet = Convert.ToString(array_strDate[0] + "/" + array_strDate[1] + "/" + array_strDate[2]);
                    }
                    if (wIncTime)
                        wDateRet = wDateRet + ' ' + wTmpDateTimeMe;
                }
                else
                {
                    // StringArry welche später das auftrennen des Datums übernimmt und das formatiert
                    string[] array_strDate = wDate.ToString().Split(' ');
                    wTmpDateTime = array_strDate[0].Replace('.', '/');
                    for (int i = 1; i < array_strDate.Length; i++)
                    {
                        wTmpDateTimeMe = wTmpDateTimeMe + array_strDate[i] + ' ';
                    }
                    wTmpDateTimeMe = wTmpDateTimeMe.Trim();
                    array_strDate = null;
                    if (wTmpDateTime.Contains("/"))
                    {
                        array_strDate = wTmpDateTime.ToString().Split('/');
                        // mit 0 befüllen, wenn nicht vorhanden ist
                        if (array_strDate[0].Length < 1) array_strDate[0] = "0" + array_strDate[0];
                        if (array_strDate[1].Length < 1) array_strDate[1] = "0" + array_strDate[1];
                        wDateRet = Convert.ToString(array_strDate[0] + "/" + array_strDate[1] + "/" + array_strDate[2]);
                    }
                    else if (wTmpDateTime.Contains("-"))
                    {
                        array_strDate = wTmpDateTime.ToString().Split('-');
                        // mit 0 befüllen, wenn nicht vorhanden ist
                        if (array_strDate[0].Length < 1) array_strDate[0] = "0" + array_strDate[0];
                        if (array_strDate[1].Length < 1) array_strDate[1] = "0" + array_strDate[1];
                        wDateRet = Convert.ToString(array_strDate[0] + "/" + array_strDate[1] + "/" + array_strDate[2]);
                    }

                    if (wIncTime)
                        wDateRet = wDateRet + ' ' + wTmpDateTimeMe;
                }
            }
            catch (Exception ex)
            {

                // Logging can itself throw; that exception then leaves this method despite the
                // catch.
                fnCreateTextFile("ex=" + ex.ToString());
            }
            // Empty or partly built when an exception was logged.
            return wDateRet;
        }
        /// <summary>
        /// Mit der Funktion kann ein String Datum in ein DateTime Objekt mit ShortDate und Zeit formatiert werden
        /// </summary>
        /// <param name="wDate"></param>
        /// <param name="wIncTime"></param>
        /// <returns></returns>
        public static DateTime wFormatDate(String wDate, bool wIncTime)
        {
            DateTime wDateRet = new DateTime();
            String wTmpDateTime;
            String wTmpDateTimeMe = string.Empty;
            string datePattern = System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern;

            // nach string ShortDate='2017-05-31'
            // deswegen formatierung
            bool isDayFirst = false;
            // Same culture test as in the other overloads; there is no catch here, so a parse
            // error reaches the caller.
            if (datePattern.Substring(0, 1).ToString().ToUpper() == "M")
                isDayFirst = false;
            else if (datePattern.Substring(0, 1).ToString().ToUpper() == "D")
                isDayFirst = true;

            //Wenn culture info aktuell deutsch ist
            if (isDayFirst == true)
            {
                // In a day-first culture the whole text, time included, is parsed as it stands,
                // whatever wIncTime is.
                wDateRet = Convert.ToDateTime(wDate.Trim());
            }
            //Wenn culture info aktuell englisch ist
            else
            {
                // StringArry welche später das auftrennen des Datums übernimmt und das formatiert
                string[] array_strDate = wDate.ToString().Split(' ');
                // The input is split on spaces: the first part is the date, and the rest is kept
                // as time text.
                wTmpDateTime = array_strDate[0];
                for (int i = 1; i < array_strDate.Length; i++)
                {
                    wTmpDateTimeMe = wTmpDateTimeMe + array_strDate[i] + ' ';
                }
                wTmpDateTimeMe = wTmpDateTimeMe.Trim();
                array_strDate = null;
                if (wTmpDateTime.Contains("/"))
                {
                    //Wenn culture info aktuell ENGLISCH ist --> Kann so möglich sein, wenn Datum '14/01/2017' ist
                    array_strDate = wTmpDateTime.ToString().Split('/');
                    //mit 0 befüllen, wenn nicht vorhanden ist
                    if (array_strDate[0].Length < 1) array_strDate[0] = "0" + array_strDate[0];
                    if (array_strDate[1].Length < 1) array_strDate[1] = "0" + array_strDate[1];
                    // deswegen array_strDate[1]*/array_strDate[2]
                    wDateRet = Convert.ToDateTime(array_strDate[1] + "/" + array_strDate[0] + "/" + array_strDate[2]);
                }
                else if (wTmpDateTime.Contains("-"))
                {
                    //Wenn culture info aktuell ENGLISCH ist --> Kann so möglich sein, wenn Datum '14/01/2017' ist
                    array_strDate = wTmpDateTime.ToString().Split('-');
                    //mit 0 befüllen, wenn nicht vorhanden ist
                    if (array_strDate[0].Length < 1) array_strDate[0] = "0" + array_strDate[0];
                    if (array_strDate[1].Length < 1) array_strDate[1] = "0" + array_strDate[1];
                    // deswegen array_strDate[1]*/array_strDate[2]
                    wDateRet = Convert.ToDateTime(array_strDate[1] + "/" + array_strDate[0] + "/" + array_strDate[2]);
                }
                // aktuelle Uhrzeit hinzufügen
                if (wIncTime && array_strDate != null)
                    wDateRet = Convert.ToDateTime(
                        array_strDate[1] + "/" + array_strDate[0] + "/" + array_strDate[2] + ' ' + wTmpDateTimeMe.Trim());
            }

            return wDateRet;
        }
        /// <summary>
        /// METHODE JE NACH CULTURE INFO WIRD DAS DATUM  IN DEN STRING GESETZT  ('14/01/2017' ODER '01/14/2017')
        /// </summary>
        /// <param name="wDate"></param>
        /// <param name="wDtF"></param>
        /// <returns></returns>
        public static String wFormatDate(String wDate, wDateFormat wDtF)
        {
            String wDateRet = String.Empty;
            // These string overloads never read the culture. They treat the input as day, month,
            // year in that order, separated by '/' or '-'.
            if (wDtF == wDateFormat.wDDMMYYYY)
            {
                // Returned trimmed but otherwise unchanged; the separator and padding are not
                // normalized.
                wDateRet = wDate.Trim();
            }
            else if (wDtF == wDateFormat.wMMDDYYY)
            {
                string[] array_strDate = null;
                if (wDate.Contains("/"))
                {
                    array_strDate = wDate.Split('/');
                    if (array_strDate[0].Length < 1) array_strDate[0] = "0" + array_strDate[0];
                    if (array_strDate[1].Length < 1) array_strDate[1] = "0" + array_strDate[1];
                    // "14/01/2017" gives "01/14/2017"; the separator becomes '/'.
                    wDateRet = array_strDate[1] + "/" + array_strDate[0] + "/" + array_strDate[2];
                }
                else if (wDate.Contains("-"))
                {
                    array_strDate = wDate.Split('-');
                    if (array_strDate[0].Length < 1) array_strDate[0] = "0" + array_strDate[0];
                    if (array_strDate[1].Length < 1) array_strDate[1] = "0" + array_strDate[1];
                    wDateRet = array_strDate[1] + "/" + array_strDate[0] + "/" + array_strDate[2];
                }
            }
            else if (wDtF == wDateFormat.wMMYY)
            {
                string[] array_strDate = null;
                if (wDate.Contains("/"))
                {
                    array_strDate = wDate.Split('/');
                }
                else if (wDate.Contains("-"))
                {
                    array_strDate = wDate.Split('-');
                }

                // Pads one-digit parts to two digits. With neither '/' nor '-' the array is null
                // and this loop throws.
                for (int i = 0; i < array_strDate.Length; i++)
                {
                    // mit 0 befüllen, wenn nicht vorhanden ist
                    if (array_strDate[i].Length == 1)
                    {
                        array_strDate[i] = "0" + array_strDate[i];
                    }
                }
                // "14/1/2017" gives "0117".
                wDateRet = array_strDate[1] + array_strDate[2].Substring(2);
            }
            else if (wDtF == wDateFormat.wYYMM)
            {
                string[] array_strDate = null;
                if (wDate.Contains("/"))
                {
                    array_strDate = wDate.Split('/');
                }
                else if (wDate.Contains("-"))
                {
                    array_strDate = wDate.Split('-');
                }

                for (int i = 0; i < array_strDate.Length; i++)
                {
                    // mit 0 befüllen, wenn nicht vorhanden ist
                    if (array_strDate[i].Length == 1)
                    {
                        array_strDate[i] = "0" + array_strDate[i];
                    }
                }
                // "14/1/2017" gives "1701".
                wDateRet = array_strDate[2].Substring(2) + array_strDate[1];
            }
            else if (wDtF == wDateFormat.wYYMMDD)
            {
                string[] array_strDate = null;
                if (wDate.Contains("/"))
                {
                    array_strDate = wDate.Split('/');
                }
                else if (wDate.Contains("-"))
                {
                    array_strDate = wDate.Split('-');
                }

                for (int i = 0; i < array_strDate.Length; i++)
                {
                    // mit 0 befüllen, wenn nicht vorhanden ist
                    if (array_strDate[i].Length == 1)
                    {
                        array_strDate[i] = "0" + array_strDate[i];
                    }
                }
                // "14/1/2017" gives "170114".
                wDateRet = array_strDate[2].Substring(2) + array_strDate[1] + array_strDate[0];
            }
            else if (wDtF == wDateFormat.wMMDD)
            {
                string[] array_strDate = null;
                if (wDate.Contains("/"))
                {
                    array_strDate = wDate.Split('/');
                }
                else if (wDate.Contains("-"))
                {
                    array_strDate = wDate.Split('-');
                }

                for (int i = 0; i < array_strDate.Length; i++)
                {
                    // mit 0 befüllen, wenn nicht vorhanden ist
                    if (array_strDate[i].Length == 1)
                    {
                        array_strDate[i] = "0" + array_strDate[i];
                    }
                }
                // "14/1/2017" gives "0114".
                wDateRet = array_strDate[1] + array_strDate[0];
            }
            else if (wDtF == wDateFormat.wDDMMM)
            {
                string strDate = string.Empty;
                // Drops any time after the first space before the date is split.
                string[] array_strDate = wDate.ToString().Split(' ');
                strDate = array_strDate[0];

                if (strDate.Contains("/"))
                {
                    array_strDate = strDate.Split('/');
                    if (array_strDate[0].Length < 1) array_strDate[0] = "0" + array_strDate[0];
                    // wFormatDate(wDate) here resolves to the string-to-DateTime overload, so the
                    // month is parsed with the culture rules above. The first three letters of the
                    // culture's full month name are then upper-cased: "14/01/2017" gives "14JAN"
                    // in an English culture.
                    wDateRet = array_strDate[0] + String.Format("{0:MMMM}", wFormatDate(wDate)).Substring(0, 3).ToUpper();
                }
                else if (strDate.Contains("-"))
                {
                    array_strDate = strDate.Split('-');
                    if (array_strDate[0].Length < 1) array_strDate[0] = "0" + array_strDate[0];
                    wDateRet = array_strDate[0] + String.Format("{0:MMMM}", wFormatDate(wDate)).Substring(0, 3).ToUpper();
                }
            }
            // Empty for an input with neither separator, or for a format with no branch here.
            return wDateRet;
        }
        /// <summary>
        /// METHODE JE NACH CULTURE INFO WIRD DAS DATUM IN DEN STRING GESETZT  ('14/01/2017' ODER '01/14/2017') MIT UHRZEIT
        /// </summary>
        /// <param name="wDate"></param>
        /// <param name="wDtF"></param>
        /// <param name="wIncTime"></param>
        /// <returns></returns>
        public static String wFormatDate(String wDate, wDateFormat wDtF, Boolean wIncTime)
        {
            string strDateRet = string.Empty;
            String wTmpDateTime;
            String wTmpDateTimeMe = string.Empty;
            // Only wDDMMYYYY and wMMDDYYY are handled; every other format returns an empty string.
            if (wDtF == wDateFormat.wDDMMYYYY)
            {
                // Returned trimmed with any time kept as it is; wIncTime is not read in this
                // branch.
                strDateRet = wDate.Trim();
            }
            else if (wDtF == wDateFormat.wMMDDYYY)
            {
                string[] array_strDate = wDate.ToString().Split(' ');
                wTmpDateTime = array_strDate[0];
                for (int i = 1; i < array_strDate.Length; i++)
                {
                    wTmpDateTimeMe = wTmpDateTimeMe + array_strDate[i] + ' ';
                }
                wTmpDateTimeMe = wTmpDateTimeMe.Trim();
                array_strDate = null;
                if (wTmpDateTime.Contains("/"))
                {
                    array_strDate = wTmpDateTime.ToString().Split('/');
                    // mit 0 befüllen, wenn nicht vorhanden ist
                    if (array_strDate[0].Length < 1) array_strDate[0] = "0" + array_strDate[0];
                    if (array_strDate[1].Length < 1) array_strDate[1] = "0" + array_strDate[1];
                    // "14/01/2017" gives "01/14/2017".
                    strDateRet = array_strDate[1] + "/" + array_strDate[0] + "/" + array_strDate[2];
                }
                else if (wTmpDateTime.Contains("-"))
                {
                    array_strDate = wTmpDateTime.ToString().Split('-');
                    // mit 0 befüllen, wenn nicht vorhanden ist
                    if (array_strDate[0].Length < 1) array_strDate[0] = "0" + array_strDate[0];
                    if (array_strDate[1].Length < 1) array_strDate[1] = "0" + array_strDate[1];
                    strDateRet = array_strDate[1] + "/" + array_strDate[0] + "/" + array_strDate[2];
                }
                // aktuelle Uhrzeit hinzufügen
                if (wIncTime)
                    strDateRet = strDateRet + ' ' + wTmpDateTimeMe;
            }
            return strDateRet;
        }
        /// <summary>
        /// The DateTime's text as the branches for a culture that is not day-first read it: month,
        /// day, year. A culture that puts the year first gives the invariant culture's text.
        /// </summary>
        private static string wMonthFirstText(DateTime wDate)
        {
            if (System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern.ToUpper().StartsWith("Y"))
                return wDate.ToString(System.Globalization.CultureInfo.InvariantCulture);
            return wDate.ToString();
        }
        /// <summary>
        /// Appends an error text to LogFile/zalraToLogFile.txt under the application base
        /// directory, creating the directory and the file when they are absent.
        /// </summary>
        public static void fnCreateTextFile(String Logerrors)
        {
            try
            {
                // Plain concatenation, so this relies on BaseDirectory ending with a path
                // separator.
                string zstrLogDirecPath = AppDomain.CurrentDomain.BaseDirectory.ToString() + @"LogFile";
                string zstrLogFile = AppDomain.CurrentDomain.BaseDirectory.ToString() + @"LogFile/zalraToLogFile.txt";
                if (!System.IO.Directory.Exists(zstrLogDirecPath)) System.IO.Directory.CreateDirectory(zstrLogDirecPath);
                if (!System.IO.File.Exists(zstrLogFile)) //If File is not exits then create and append
                {
                    using (System.IO.StreamWriter sw = System.IO.File.CreateText(zstrLogFile)) //Create the textfile with Path
                    {

                        // The file has just been created, so its last write time stands for the
                        // moment of this first entry.
                        sw.WriteLine(System.IO.File.GetLastWriteTime(zstrLogFile) + Environment.NewLine + zstrLogFile + Environment.NewLine + Logerrors);



                    }
                }
                else
                { //if File is there just append the Test.
                    System.IO.File.AppendAllText(zstrLogFile, "Date :" + DateTime.Now + Environment.NewLine + Logerrors + Environment.NewLine);
                }
            }
            catch (Exception ex)
            {
                // Rethrows as a plain Exception with the message and stack trace in its text; the
                // original exception type is lost.
                throw new System.Exception(ex.Message + ex.StackTrace);
            }
        }
        /// <summary>
        /// KONTANTE TYPE
        /// WIE ER SICH DAS DATUM ALS STRING SETZEN SOLL
        /// </summary>
        public enum wDateFormat : int
        {
            /// <summary>
            /// The numbers are not consecutive. The code compares by name, so the values matter
            /// only where they are stored or cast to int.
            /// </summary>
            wDDMMYYYY = 1,
            wMMDDYYY = 2,
            wMMYY = 3,
            wYYMM = 5,
            wYYMMDD = 7,
            wMMDD = 9,
            wDDMMM = 10
        }
    }
}
