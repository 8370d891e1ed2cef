/*
 * Builds INSERT and UPDATE SQL text from a Hashtable that maps column names to values, and cleans
 * strings for that SQL and for HTML. A key that starts with '#' marks a raw value, which is
 * written without quotes, while other values are wrapped in single quotes. Null and
 * whitespace-only values become NULL. Each value passes through a trim helper before it is placed
 * in the statement. The plain builders use wTrim, which replaces quotes with spaces, and the _New
 * builders use wTrim_New, which doubles single quotes. wSuperTrim and whtmlencode are separate
 * text helpers that no builder calls.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections;
using System.Windows.Forms;

namespace zalraTo
{
    /// <summary>
    /// Stateless helper class: every member is static and shares no fields, so the methods can be
    /// called in any order.
    /// </summary>
    public static class cDbUntility
    {
        /// <summary>
        /// Returns "INSERT INTO table(cols) VALUES (vals)", with the columns in Hashtable
        /// enumeration order rather than the order they were added; the columns and values stay
        /// aligned because both come from the same entry in one pass. For {"#Id":5, "Name":"Bob",
        /// "Note":""} the parts are Id/5, Name/'Bob' and Note/NULL, in whatever order the table
        /// yields them. An empty table gives "INSERT INTO T() VALUES ()".
        /// </summary>
        public static String wInsertQry(String strTableName, Hashtable hTable)
        {
            String sValue = "";
            String sData = "";
            String fChar = "";
            String sValues = "";
            String sColumns = "";
            String sEncrp = "";
            StringBuilder sbSqlqry = new StringBuilder(); //It is used to hold the insert query.

            // Each entry adds one column and one value; the first entry sets the strings and later
            // entries append with a leading comma.
            foreach (DictionaryEntry de in hTable)
            {
                sValue = de.Key.ToString();
                if (de.Value != null)
                {
                    sData = de.Value.ToString();                    
                    // The raw flag is taken from the key before the '#' is stripped, so wTrim
                    // knows whether this value will go into the SQL unquoted.
                    sData = wTrim(sData, sValue.StartsWith("#"));
                }
                else
                {
                    sData = null;
                }
                sEncrp = sData;
                // The first character decides raw or quoted; an empty key string makes Substring
                // throw.
                fChar = sValue.Substring(0, 1);
                // Every '#' in the key is removed, not only the leading one, so "#Qty" becomes the
                // column Qty.
                sValue = sValue.Replace("#", "");

                // An empty column list means this is the first column, so no comma is written
                // before it.
                if (sColumns.Trim() == "")
                {
                    if (fChar.Trim() == "#")
                    {
                        if (sData != null && sData.Trim().Length > 0)
                        {
                            sColumns = sValue;
                            sValues = sData;
                        }
                        else
                        {
                            sColumns = sValue;
                            sValues = "NULL";
                        }
                    }
                    else
                    {
                        // A value of exactly one space is kept as ' ' instead of turning into
                        // NULL. wTrim can produce it, for example from a value that was a single
                        // quote character.
                        if(sData == " ")
                        {
                            sColumns = sValue;
                            sValues = "'" + sData + "'";
                        }
                            else
                        {
                            // A null, empty or whitespace-only value (other than the single space
                            // above) is written as the NULL keyword, not as an empty string.
                            if (sData != null && sData.Trim().Length > 0)
                            {
                                sColumns = sValue;
                                sValues = "'" + sData + "'";
                            }
                            else
                            {
                                sColumns = sValue;
                                sValues = "NULL";
                            }
                        }
                    }
                }
                else
                {

                    if (fChar.Trim() == "#")
                    {
                        if (sData != null && sData.Trim().Length > 0)
                        {
                            sColumns += "," + sValue;
                            sValues += "," + sData;
                        }
                        else
                        {
                            sColumns += "," + sValue;
                            sValues += ",NULL";
                        }
                    }
                    else
                    {
                        if (sData == " ")
                        {
                            sColumns += "," + sValue;
                            sValues += ",'" + sData + "'";


                        }
                        else
                        {
                            if (sData != null && sData.Trim().Length > 0)
                            {
                                sColumns += "," + sValue;
                                sValues += ",'" + sData + "'";
                            }
                            else
                            {
                                sColumns += "," + sValue;
                                sValues += ",NULL";
                            }
                        }
                    }
                }
            }

            // The table name and the collected lists are appended as they are; no brackets or
            // escaping are added here.
            sbSqlqry.Append("INSERT INTO ");
            sbSqlqry.Append(strTableName);
            sbSqlqry.Append("(");
            sbSqlqry.Append(sColumns);
            sbSqlqry.Append(")");
            sbSqlqry.Append(" VALUES ");
            sbSqlqry.Append("(");
            sbSqlqry.Append(sValues);
            sbSqlqry.Append(")");

            return sbSqlqry.ToString();
        }

        /// <summary>
        /// Returns "UPDATE table SET a=..., b=... WHERE cond". Raw values are written as "Col=val",
        /// quoted values as "Col= 'val'", and empty values as "Col=NULL" (raw) or "Col= NULL"
        /// (quoted). As in the insert builder, the pairs follow Hashtable enumeration order.
        /// </summary>
        public static String wUpdateQry(String strTableName, Hashtable hTable, String strWhereCond)
        {
            String sValue = "";
            String sData = "";
            String fChar = "";
            String sValues = "";
            String sUpdateFields = "";

            StringBuilder sbSqlqry = new StringBuilder(); //It is used to hold the update query.

            foreach (DictionaryEntry de in hTable)
            {
                sValue = de.Key.ToString();
                if (de.Value != null)
                {
                    sData = de.Value.ToString();
                    // As in the insert builder, the raw flag is taken from the key before '#' is
                    // stripped.
                    sData = wTrim(sData, sValue.StartsWith("#"));
                }
                else
                {
                    sData = null;
                }
                fChar = sValue.Substring(0, 1);
                sValue = sValue.Replace("#", "");
                // sValues is empty only before the first pair, because each pair adds at least
                // "col=". It therefore marks the first entry, which gets no leading comma.
                if (sValues.Trim() == "")
                {
                    if (fChar.Trim() == "#")
                    {
                        if (sData != null && sData.Trim().Length > 0)
                        {
                            sValues = sValue + "=" + sData;
                        }
                        else
                        {
                            sValues = sValue + "=NULL";
                        }
                    }
                    else
                    {
                        if( sData == " ")
                        {
                            sValues = sValue + "= '" + sData + "'";
                        }
                            else
                        {
                            if (sData != null && sData.Trim().Length > 0)
                            {
                                sValues = sValue + "= '" + sData + "'";
                            }
                            else
                            {
                                sValues = sValue + "= NULL";
                            }
                        }
                    }
                }
                else
                {
                    if (fChar.Trim() == "#")
                    {
                        sUpdateFields = sUpdateFields + "," + sValue;

                        if (sData != null && sData.Trim().Length > 0)
                        {
                            sValues = sValues + "," + sValue + "=" + sData;
                        }
                        else
                        {
                            sValues = sValues + "," + sValue + "=NULL";
                        }
                    }
                    else
                    {
                        sUpdateFields = sUpdateFields + "," + sValue;

                        if (sData == " ")
                        {
                            sValues = sValues + "," + sValue + "= '" + sData + "'";
                        }
                            else
                        {
                            if (sData != null && sData.Trim().Length > 0)
                            {
                                sValues = sValues + "," + sValue + "= '" + sData + "'";
                            }
                            else
                            {
                                sValues = sValues + "," + sValue + "= NULL";
                            }
                        }
                    }
                }
            }

            sbSqlqry.Append("UPDATE ");
            sbSqlqry.Append(strTableName);
            sbSqlqry.Append(" SET ");
            sbSqlqry.Append(sValues);

            // strWhereCond must not be null, because Trim is called on it. An empty or
            // whitespace-only condition leaves out the WHERE clause, so the statement then affects
            // every row.
            if (strWhereCond.Trim().Length > 0)
            {
                sbSqlqry.Append(" WHERE ");
                sbSqlqry.Append(strWhereCond);
            }


            return sbSqlqry.ToString();
        }
        /// <summary>
        /// Same steps and output format as wInsertQry. The only difference is wTrim_New, which
        /// doubles single quotes instead of replacing them with spaces, so "O'Neil" becomes
        /// 'O''Neil' rather than 'O Neil'.
        /// </summary>
        public static String wInsertQry_New(String strTableName, Hashtable hTable)
        {
            String sValue = "";
            String sData = "";
            String fChar = "";
            String sValues = "";
            String sColumns = "";
            String sEncrp = "";
            StringBuilder sbSqlqry = new StringBuilder(); //It is used to hold the insert query.

            foreach (DictionaryEntry de in hTable)
            {
                sValue = de.Key.ToString();
                if (de.Value != null)
                {
                    sData = de.Value.ToString();
                    // wTrim_New keeps double quotes as they are and turns each ' into ''.
                    sData = wTrim_New(sData, sValue.StartsWith("#"));
                }
                else
                {
                    sData = null;
                }
                sEncrp = sData;
                fChar = sValue.Substring(0, 1);
                sValue = sValue.Replace("#", "");

                if (sColumns.Trim() == "")
                {
                    if (fChar.Trim() == "#")
                    {
                        if (sData != null && sData.Trim().Length > 0)
                        {
                            sColumns = sValue;
                            sValues = sData;
                        }
                        else
                        {
                            sColumns = sValue;
                            sValues = "NULL";
                        }
                    }
                    else
                    {
                        if (sData == " ")
                        {
                            sColumns = sValue;
                            sValues = "'" + sData + "'";
                        }
                        else
                        {
                            if (sData != null && sData.Trim().Length > 0)
                            {
                                sColumns = sValue;
                                sValues = "'" + sData + "'";
                            }
                            else
                            {
                                sColumns = sValue;
                                sValues = "NULL";
                            }
                        }
                    }
                }
                else
                {

                    if (fChar.Trim() == "#")
                    {
                        if (sData != null && sData.Trim().Length > 0)
                        {
                            sColumns += "," + sValue;
                            sValues += "," + sData;
                        }
                        else
                        {
                            sColumns += "," + sValue;
                            sValues += ",NULL";
                        }
                    }
                    else
                    {
                        if (sData == " ")
                        {
                            sColumns += "," + sValue;
                            sValues += ",'" + sData + "'";


                        }
                        else
                        {
                            if (sData != null && sData.Trim().Length > 0)
                            {
                                sColumns += "," + sValue;
                                sValues += ",'" + sData + "'";
                            }
                            else
                            {
                                sColumns += "," + sValue;
                                sValues += ",NULL";
                            }
                        }
                    }
                }
            }

            sbSqlqry.Append("INSERT INTO ");
            sbSqlqry.Append(strTableName);
            sbSqlqry.Append("(");
            sbSqlqry.Append(sColumns);
            sbSqlqry.Append(")");
            sbSqlqry.Append(" VALUES ");
            sbSqlqry.Append("(");
            sbSqlqry.Append(sValues);
            sbSqlqry.Append(")");

            return sbSqlqry.ToString();
        }

        /// <summary>
        /// Same steps and SET/WHERE format as wUpdateQry. The only difference is that values pass
        /// through wTrim_New, so embedded single quotes are doubled.
        /// </summary>
        public static String wUpdateQry_New(String strTableName, Hashtable hTable, String strWhereCond)
        {
            String sValue = "";
            String sData = "";
            String fChar = "";
            String sValues = "";
            String sUpdateFields = "";

            StringBuilder sbSqlqry = new StringBuilder(); //It is used to hold the update query.

            foreach (DictionaryEntry de in hTable)
            {
                sValue = de.Key.ToString();
                if (de.Value != null)
                {
                    sData = de.Value.ToString();
                    // With quotes doubled, a value "it's" is written as 'it''s' in the SET list.
                    sData = wTrim_New(sData, sValue.StartsWith("#"));
                }
                else
                {
                    sData = null;
                }
                fChar = sValue.Substring(0, 1);
                sValue = sValue.Replace("#", "");
                if (sValues.Trim() == "")
                {
                    if (fChar.Trim() == "#")
                    {
                        if (sData != null && sData.Trim().Length > 0)
                        {
                            sValues = sValue + "=" + sData;
                        }
                        else
                        {
                            sValues = sValue + "=NULL";
                        }
                    }
                    else
                    {
                        if (sData == " ")
                        {
                            sValues = sValue + "= '" + sData + "'";
                        }
                        else
                        {
                            if (sData != null && sData.Trim().Length > 0)
                            {
                                sValues = sValue + "= '" + sData + "'";
                            }
                            else
                            {
                                sValues = sValue + "= NULL";
                            }
                        }
                    }
                }
                else
                {
                    if (fChar.Trim() == "#")
                    {
                        sUpdateFields = sUpdateFields + "," + sValue;

                        if (sData != null && sData.Trim().Length > 0)
                        {
                            sValues = sValues + "," + sValue + "=" + sData;
                        }
                        else
                        {
                            sValues = sValues + "," + sValue + "=NULL";
                        }
                    }
                    else
                    {
                        sUpdateFields = sUpdateFields + "," + sValue;

                        if (sData == " ")
                        {
                            sValues = sValues + "," + sValue + "= '" + sData + "'";
                        }
                        else
                        {
                            if (sData != null && sData.Trim().Length > 0)
                            {
                                sValues = sValues + "," + sValue + "= '" + sData + "'";
                            }
                            else
                            {
                                sValues = sValues + "," + sValue + "= NULL";
                            }
                        }
                    }
                }
            }

            sbSqlqry.Append("UPDATE ");
            sbSqlqry.Append(strTableName);
            sbSqlqry.Append(" SET ");
            sbSqlqry.Append(sValues);

            if (strWhereCond.Trim().Length > 0)
            {
                sbSqlqry.Append(" WHERE ");
                sbSqlqry.Append(strWhereCond);
            }


            return sbSqlqry.ToString();
        }
        /// <summary>
        /// Returns a string of the same length in which every character that wCheckAllowed rejects
        /// is replaced by one space. For example, "a\tb" becomes "a b", because a tab (code 9) is
        /// not on the allowed list. A null argument throws when Length is read.
        /// </summary>
        public static String wSuperTrim(String sData)
        {
            String sText = "";
            char cData;
            String sTex = sData;
            // Walks the string one character at a time, so each position in the output matches the
            // same position in the input.
            for (int iC = 0; iC < sTex.Length; iC = iC + 1)
            {
                cData = sTex[iC];

                if (wCheckAllowed(cData))
                {
                    sText = sText + cData;
                }
                else
                {
                    // A rejected character becomes a space rather than being dropped, which keeps
                    // the length and positions unchanged.
                    sText = sText + " ";
                }
            }
            return sText;
        }
        /// <summary>
        /// Accepts LF, CR and the listed code ranges from 32 to 126. Codes 34, 39 and 96, every
        /// code below 32 other than 10 and 13, and every code above 126 (all non-ASCII text) are
        /// rejected.
        /// </summary>
        private static Boolean wCheckAllowed(char sData)
        {
            // Check: Enter, Carriage
            int icData;

            // Perform the conversion from character to its Unicode value.
            icData = Convert.ToInt32(sData);

            //10:LF
            //13:CR
            if (icData == 10 || icData == 13 || icData == 32 ||
                icData == 33 || (icData >= 35 && icData <= 38) ||
                (icData >= 40 && icData <= 95) || (icData >= 97 && icData <= 126))
            {
                return true;
            }

            return false;

        }
        /// <summary>
        /// Encodes only &amp;, &lt; and &gt;; quotes and other characters are left as they are. A
        /// null argument throws on the first Replace.
        /// </summary>
        public static String whtmlencode(String str)
        {
            // & must be replaced first. If it came later, the & inside the "&lt;" and "&gt;" just
            // produced would be encoded again. For example, "<a&b>" becomes "&lt;a&amp;b&gt;".
            str = str.Replace("&", "&amp;");
            str = str.Replace("<", "&lt;");
            str = str.Replace(">", "&gt;");
            return str;
        }
        /// <summary>
        /// Cleans a value for the plain builders. sData must not be null, and both callers check
        /// for null before calling. When the condition holds, each double or single quote is
        /// replaced by one space, so the length does not change: "O'Neil" becomes "O Neil".
        /// </summary>
        public static String wTrim(String sData, Boolean bRaw = false)
        {
            // Only a raw value (a '#' key, written without quotes) may keep the quotes of a LEFT( expression.
            if (!(bRaw && sData.Contains("LEFT(")))
            {
                // Double quotes are turned into spaces here as well as single quotes, even though
                // the SQL quoting in this class uses only single quotes.
                sData = sData.Replace("\"", " ");
                sData = sData.Replace("'", " ");
            }
            return sData;
        }
        /// <summary>
        /// Cleans a value for the _New builders. It keeps the same LEFT( exception as wTrim for raw
        /// values, but otherwise doubles each single quote, which SQL reads back as one quote
        /// inside a quoted literal.
        /// </summary>
        public static String wTrim_New(String sData, Boolean bRaw = false)
        {
            if (!(bRaw && sData.Contains("LEFT(")))
            {
                // Double quotes are left as they are here, unlike in wTrim, and the result is one
                // character longer for each quote found.
                sData = sData.Replace("'", "''");
            }
            return sData;
        }
    }
}
