/*
 * Wraps one SqlConnection and one reused SqlCommand. Server, database, user and password are
 * static fields loaded from wins.xml in the program folder by FnGetServerName, which the
 * constructor calls. wsOpenConnection() turns these fields into the default connection string,
 * while the other overloads take a string from the caller or from wsConString. Every open overload
 * opens only when the current connection is missing, closed or broken, so callers must close
 * before pointing the object at another database. The query helpers run on whatever connection is
 * current, and the bool overloads can attach a transaction that wsCloseConnection(bool, bool)
 * ends.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;


namespace StaahFetchService
{
    public class clsDbUtil
    {
        private SqlTransaction wsTrn;
        private DataTable wsTbl;

        public static SqlConnection con;
        /// <summary>
        /// Settings file read by FnGetServerName; it sits next to the executable.
        /// </summary>
        public static string m_Doc = AppDomain.CurrentDomain.BaseDirectory + "\\wins.xml";
        /// <summary>
        /// Static, so every instance shares these values and the last successful read wins.
        /// </summary>
        public static string SNM = "";
        public static string DbNm = "";
        public static string Uid = "";
        public static string Pwd = "";

        /// <summary>
        /// The single connection; each open overload replaces it with a new SqlConnection.
        /// </summary>
        public SqlConnection wsCon = new SqlConnection();
        bool bTrans;
        /// <summary>
        /// One command shared by every query helper. Each call overwrites its connection and text,
        /// and the parameterised calls also overwrite its parameters.
        /// </summary>
        SqlCommand wsCmd = new SqlCommand();
        SqlDataReader wsRedr = null;

        string wsResVal = string.Empty;
        int wsResInt = 0;
        /// <summary>
        /// Set by wsOpenConnection() and by callers such as Service1, and read by
        /// wsOpenConnection(bool).
        /// </summary>
        public string wsConString = string.Empty;
        private string connectionString;
        private string postUrl;
        private string rosetApiKey;
        private string detectLangKey;
        private string otherLangs;
        public string ConString
        {
            get { return connectionString; }
            set { connectionString = value; }
        }
        public string PostURL
        {
            get { return postUrl; }
            set { postUrl = value; }
        }

        public string _rosetApiKey
        {
            get { return rosetApiKey; }
            set { rosetApiKey = value; }
        }

        public string _detectLangKey
        {
            get { return detectLangKey; }
            set { detectLangKey = value; }
        }

        public string othLangs
        {
            get { return otherLangs; }
            set { otherLangs = value; }
        }
        
        
        public clsDbUtil()
        {

            // Loads the settings at construction and ignores the result; any exception from
            // reading wins.xml escapes the constructor.
            FnGetServerName();
            
        }
        
        /// <summary>
        /// Reads the first row of the first table, using columns SNM, DNM, USR, PWD and POSTURL. It
        /// returns true only when server, database, user and password are all non-blank after
        /// trimming; POSTURL is not checked. If the table has no rows, the earlier static values
        /// are kept and judged instead.
        /// </summary>
        public bool FnGetServerName()
        {
            bool res = false;
            DataSet ds = new DataSet();
            ds.ReadXml(m_Doc);

            DataTable dt = new DataTable();
            dt = ds.Tables[0];
            if ((dt != null) && (dt.Rows.Count > 0))
            {
                SNM = dt.Rows[0]["SNM"].ToString();
                DbNm = dt.Rows[0]["DNM"].ToString();
                Uid = dt.Rows[0]["USR"].ToString();
                Pwd = dt.Rows[0]["PWD"].ToString();
                this.PostURL = dt.Rows[0]["POSTURL"].ToString();


            }
            if(((SNM.Trim().Length > 0) && (DbNm.Trim().Length > 0) && (Uid.Trim().Length > 0) && (Pwd.Trim().Length > 0)))
                 {
                     res = true;
                 }
            return res;
        }

        public void wsOpenConnection()
        {
            if (wsCon == null || wsCon.State == ConnectionState.Closed || wsCon.State == ConnectionState.Broken)
            {
                try
                {
                    // Adds pooling with at most 100 connections, a 300-second connect timeout and
                    // MultipleActiveResultSets. The result is stored in both ConString and
                    // wsConString.
                    wsConString = "Server=" + SNM + ";Database=" + DbNm + ";UID =" + Uid + "; Pwd=" + Pwd + ";" + ";Max pool size=100;" + "Pooling=yes;Connection Timeout=300;" + "MultipleActiveResultSets=true;";
                    this.ConString = wsConString;
                    wsCon = new SqlConnection(wsConString);
                    wsCon.Open();
                }
                catch (SqlException Ex) { throw new Exception("SQLError: " + Ex.Message); }
                catch (Exception Ex)
                { throw new Exception(Ex.Message); }
            }

        }
        /// <summary>
        /// Uses the caller's string without storing it in wsConString.
        /// </summary>
        public void wsOpenConnection(string wsConSrr)
        {
            if (wsCon == null || wsCon.State == ConnectionState.Closed || wsCon.State == ConnectionState.Broken)
            {
                try
                {
                    wsCon = new SqlConnection(wsConSrr);
                    wsCon.Open();
                }
                catch (SqlException Ex) { throw new Exception("SQLError: " + Ex.Message); }
                catch (Exception Ex)
                { throw new Exception(Ex.Message); }
            }

        }
        /// <summary>
        /// Opens from wsConString, and when isTrans is true, starts a transaction and attaches it
        /// to the shared command. If the connection is already open, nothing changes and the
        /// command is returned with whatever transaction it already has.
        /// </summary>
        public SqlCommand wsOpenConnection(bool isTrans)
        {
            if (wsCon == null || wsCon.State == ConnectionState.Closed || wsCon.State == ConnectionState.Broken)
            {
                try
                {
                    wsCon = new SqlConnection(wsConString);
                    wsCon.Open();
                    bTrans = false;
                    if (isTrans == true)
                    {
                        wsCmd.Connection = wsCon;
                        wsTrn = wsCon.BeginTransaction();
                        bTrans = true;
                        wsCmd.Transaction = wsTrn;
                    }
                }
                catch (SqlException Ex) { throw new Exception("SQLError: " + Ex.Message); }
                catch (Exception Ex)
                { throw new Exception(Ex.Message); }
            }
            return wsCmd;
        }
        public SqlCommand wsOpenConnection(string wsConSrr, bool isTrans)
        {
            if (wsCon == null || wsCon.State == ConnectionState.Closed || wsCon.State == ConnectionState.Broken)
            {
                try
                {
                    wsCon = new SqlConnection(wsConSrr);
                    wsCon.Open();
                    bTrans = false;
                    if (isTrans == true)
                    {
                        wsCmd.Connection = wsCon;
                        wsTrn = wsCon.BeginTransaction();
                        bTrans = true;
                        wsCmd.Transaction = wsTrn;
                    }
                }
                catch (SqlException Ex) { throw new Exception("SQLError: " + Ex.Message); }
                catch (Exception Ex)
                { throw new Exception(Ex.Message); }
            }
            return wsCmd;
        }
        public void wsCloseConnection()
        {
            if (wsCon != null)
            {
                wsCon.Close();
            }

        }
        /// <summary>
        /// Commits or rolls back only when a transaction was started by a bool overload. Pass at
        /// most one flag as true, because after Commit a Rollback throws. With both flags false,
        /// SqlConnection.Close rolls back the pending transaction.
        /// </summary>
        public void wsCloseConnection(bool IsCommit, bool IsRollback)
        {
            if (wsCon != null)
            {
                if (bTrans == true)
                {
                    if (IsCommit == true)
                    {
                        wsTrn.Commit();
                    }
                    if (IsRollback == true)
                    {
                        wsTrn.Rollback();
                    }
                    bTrans = false;
                }
                wsCon.Close();
            }
        }
        /// <summary>
        /// Does not open the connection and does not clear parameters, so parameters from an
        /// earlier parameterised call stay on the command.
        /// </summary>
        public DataTable wsGetRows(string wsQry)
        {
            wsTbl = new DataTable();
            wsCmd.Connection = wsCon;
            wsCmd.CommandText = wsQry;
            wsRedr = wsCmd.ExecuteReader();
            wsTbl.Load(wsRedr);
            return wsTbl;
        }
        public DataTable wsGetRows(string wsQry, params SqlParameter[] wsParams)
        {
            wsTbl = new DataTable();
            wsCmd.Connection = wsCon;
            wsCmd.CommandText = wsQry;
            wsCmd.Parameters.Clear();
            if (wsParams != null)
                wsCmd.Parameters.AddRange(wsParams);
            wsRedr = wsCmd.ExecuteReader();
            wsTbl.Load(wsRedr);
            return wsTbl;
        }
        /// <summary>
        /// Reopens only a Closed connection, using its existing string. A null or DBNull result
        /// becomes an empty string, so no matching row gives "".
        /// </summary>
        public string wsGetVal(string wsQry)
        {
            if (wsCon.State == ConnectionState.Closed)
                wsCon.Open();
            wsCmd.Connection = wsCon;
            wsCmd.CommandText = wsQry;
            wsResVal = Convert.ToString(wsCmd.ExecuteScalar());
            return wsResVal;
        }
        public string wsGetVal(string wsQry, params SqlParameter[] wsParams)
        {
            if (wsCon.State == ConnectionState.Closed)
                wsCon.Open();
            wsCmd.Connection = wsCon;
            wsCmd.CommandText = wsQry;
            wsCmd.Parameters.Clear();
            if (wsParams != null)
                wsCmd.Parameters.AddRange(wsParams);
            wsResVal = Convert.ToString(wsCmd.ExecuteScalar());
            return wsResVal;
        }
        /// <summary>
        /// Does not open the connection. A null or DBNull scalar gives 0.
        /// </summary>
        public int wsGetInt(string wsQry)
        {
            wsCmd.Connection = wsCon;
            wsCmd.CommandText = wsQry;
            object wsRes = wsCmd.ExecuteScalar();
            wsResInt = Convert.IsDBNull(wsRes) ? 0 : Convert.ToInt32(wsRes);
            return wsResInt;
        }
        /// <summary>
        /// Runs any non-query statement on the current connection, with whatever parameters the
        /// command still holds.
        /// </summary>
        public void wsInsert(string wsQry)
        {
            wsCmd.Connection = wsCon;
            wsCmd.CommandText = wsQry;
            wsCmd.ExecuteNonQuery();
        }
    }
}
