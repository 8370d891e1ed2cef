/*
 * Runs a Windows service that posts OTA_FetchBookingsRQ requests to channel manager endpoints on a
 * ten-second timer and forwards each non-empty reply to a configured URL. On each tick,
 * OnElapsedTime re-checks the server settings through the shared clsDbUtil. At most once per 60
 * seconds of local clock time, it reads active property rows from the master database and switches
 * the shared connection to each property's database in turn. For each account there, xmlBuildFetch
 * builds the request, which is posted to the property's RS URL, and any reply is posted on to
 * PostURL. Progress and failures go to the service event log and to a text log written by
 * LogFileErr.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.ServiceProcess;
using System.Timers;
using System.Data.SqlClient;
using System.Net.Mail;
using System.Net;
using System.Net.Security;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Net.NetworkInformation;

namespace StaahFetchService
    {
    public class Service1 : ServiceBase
        {
        /// <summary>
        /// Set true on the first timer tick and never reset in this class, so the branch that sets
        /// it runs only once.
        /// </summary>
        private bool bStart = false;
        private bool Rstart = false;
        private bool bStop = false;
        /// <summary>
        /// True once FnGetServerName succeeds within a tick; it is set back to false after each
        /// pass, so wins.xml is read again on the next tick.
        /// </summary>
        private bool synStatus = false;
        private string crSql = string.Empty;
        private EventLog eventLog1;
        Timer timer1 = new Timer();
        Timer timer2 = new Timer();
        /// <summary>
        /// Shared by every sync pass and by xmlBuildFetch. Its constructor already reads wins.xml,
        /// and its one connection points first at the master database and then at each property
        /// database in turn.
        /// </summary>
        clsDbUtil objDb = new clsDbUtil();
        private bool mailAuth = false;
        private string MailErrMessage = "";
        private string SMTPIP = "";
        private string strSeparateDomain = "";
        private int SMTPPort = 0;
        private string AuthUserID = "";
        private int SSLInd = 0;
        private string AuthPwd = "";
        private int authenInd = 0;
        private string FromEmailID = "";
        private string IsCancelAvl = "";
        private string ToEmailID = "";
        private string CC1 = "";
        private string BCC = "";

        /// <summary>
        /// Seconds since local midnight as returned by getTimer: systmr is the latest reading, and
        /// Xsystmr is the reading taken after the last time the 60-second gate was passed.
        /// </summary>
        private double systmr = 0.0;
        private double Xsystmr = 0.0;
        //Reservation
        private double RmRtsystmr = 0.0;
        private bool RmTyPosting = false;
        private bool RtTyPosting = false;
        /// <summary>
        /// True while a reservation pass is running; the pass is skipped while it is set.
        /// </summary>
        private bool ResPosting = false;
        private bool PenResPosting = false;

        private string strRequest = string.Empty;
        private string strResponse = string.Empty;
        private string strEchoTkn = string.Empty;
        private int ResSts = 0;

        
        private string crUser = string.Empty;
        private string CRSNo = string.Empty;
        private string ResUniqueId = string.Empty;
        System.Collections.ArrayList arrProp = new System.Collections.ArrayList();
        XmlDocument xmlResponse = new XmlDocument();
        XmlNode ndEcho = null;

        private int ResponseSts = 0;
        private string ResEchoTkn = string.Empty;
        private string ResResponse = string.Empty;
        /// <summary>
        /// Folder where each fetch request is saved before it is posted; it is created on demand.
        /// </summary>
        string DirPth = System.AppDomain.CurrentDomain.BaseDirectory.ToString() + "\\" + "XmlFiles";
        string DirResPth = System.AppDomain.CurrentDomain.BaseDirectory.ToString() + "XmlFiles" + "\\" + "ReservationXml";

        private static TimeSpan waitTime = new TimeSpan(0, 0, 20);
        private static int intCon = 1;
        private static bool IsDayFirst = false;

        string gstNm = "";
        string StaahCRSNo = "";
        string bookingNo = "";
        string rmType = "";
        string rtType = "";
        string chkIn = "";
        string chkOut = "";
        string HotelName = "";
        string rtPlanCode = "";
        string lcResSts = "";
        string resMode = "";
        string isTls = "";
        string OTAVocNo = "";

        private System.ComponentModel.IContainer components = null;
        
        /// <summary>
        /// InitializeComponent must run first because it creates eventLog1. The event source is
        /// registered on first run and bound to StaahFetchServiceLog, so this service's entries go
        /// to that log.
        /// </summary>
        public Service1()
        {

            InitializeComponent();

            if (!System.Diagnostics.EventLog.SourceExists("StaahFetchService"))
                System.Diagnostics.EventLog.CreateEventSource("StaahFetchService", "StaahFetchServiceLog");
            eventLog1.Source = "StaahFetchService";
            eventLog1.Log = "StaahFetchServiceLog";
        }
        /// <summary>
        /// When starting the service
        /// </summary>
        /// <param name="args"></param>
        protected override void OnStart(string[] args)
        {
            // Each start wipes the entries that earlier runs left in the service log.
            eventLog1.Clear();
            timer1.Elapsed += new ElapsedEventHandler(OnElapsedTime);
            timer2.Elapsed += new ElapsedEventHandler(timer2_Elapsed);
            eventLog1.WriteEntry("Service Started");
            

            timer1.Interval = 10000; //10 seconds
            timer1.Enabled = true;
            timer2.Interval = 10800000; // 3 hrs
            timer2.Enabled = true;
            // Checks the settings once at start only to log the result; the timer repeats the
            // check on every tick.
            getPanel();
        }

        protected override void OnStop()
        {
           
        }
        /// <summary>
        /// Logs whether wins.xml supplies all four connection settings; any exception is written to
        /// the event log instead of being thrown.
        /// </summary>
        private void getPanel()
        {
            try
            {
                if (!objDb.FnGetServerName())
                {
                    eventLog1.WriteEntry("Server Setting Problem");
                    return;
                }
                eventLog1.WriteEntry("Basic Requirement Process is finished");

                
            }
            catch (Exception ex)
            {
                eventLog1.WriteEntry(ex.Message.ToString());
            }
        }

        /// <summary>
        /// Timer1 handler. It turns the timer off while it works and turns it back on before
        /// returning, on both the normal path and the exception path.
        /// </summary>
        private void OnElapsedTime(object sender, ElapsedEventArgs e)
        {
            string crBiz = "";
            string crCompId = "";
            string crGDSCode = "WS";
            string strResMethod = "";

            try
            {
                //Date format setting
                string datePattern = System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern;
                // Only the first letter of the culture's short date pattern is checked:
                // "dd/MM/yyyy" gives true, "M/d/yyyy" gives false, and "yyyy-MM-dd" leaves the
                // previous value unchanged.
                if (datePattern.Substring(0, 1).ToString().ToUpper() == "M")
                    IsDayFirst = false;
                else if (datePattern.Substring(0, 1).ToString().ToUpper() == "D")
                    IsDayFirst = true;

                if (bStart == false)
                {
                    bStart = true;
                    synStatus = false;
                }
                timer1.Enabled = false;
                if (bStart)
                {
                    if (!synStatus)
                    {
                        // Stays false when the settings check fails or throws, so the next tick tries again.
                        synStatus = objDb.FnGetServerName();
                        if (synStatus)
                            {
                            // Applied process-wide on each tick that passes the settings check.
                            // Outgoing HTTPS may use TLS 1.0, 1.1 or 1.2, and a server certificate
                            // is accepted only when it has no SSL policy errors.
                            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                            ServicePointManager.ServerCertificateValidationCallback = (object sender1, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, SslPolicyErrors sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;


                                int ResDly = 60;
                                systmr = getTimer();
                                // Handles the midnight rollover. With Xsystmr at 86390 (23:59:50),
                                // a tick at 00:00:05 gives systmr 5, so Xsystmr drops to 0 and the
                                // next pass runs once systmr exceeds 60.
                                if (systmr - Xsystmr <= 0)
                                {
                                    Xsystmr = 0;
                                }
                                // Keeps passes at least 60 seconds apart even though the timer
                                // fires every 10 seconds. At startup Xsystmr is 0, so the first
                                // tick after 00:01:00 runs a pass.
                                if (systmr - Xsystmr > ResDly)
                                {
                                    //Reservation
                                    if (ResPosting == false)
                                    {
                                        try
                                        {
                                            eventLog1.WriteEntry("Reservation Sync Started");
                                            ResPosting = true;
                                            string sPostURL = String.Empty;
                                            string HtlCode = "";
                                            string lcResponse = null;
                                            // Master query: every active row for company WS with
                                            // channel manager code STH or STMX. Each row holds the
                                            // connection details and identifiers of one property
                                            // database.
                                            crSql = "SELECT * FROM YYINTM0100 WHERE COMPANY_ID='"+crGDSCode+"' AND CM_ID IN ('STH','STMX') AND A_IND=1";
                                            objDb.wsOpenConnection();
                                            DataTable WsGDS = objDb.wsGetRows(crSql);
                                            // Closed here so that the open call below, which only
                                            // opens a closed or broken connection, really switches
                                            // to the property database.
                                            objDb.wsCloseConnection();
                                                if (WsGDS.Rows.Count > 0)
                                                {
                                                    for (int y = 0; y < WsGDS.Rows.Count; y++)
                                                    {
                                                        // Built from the row's server, database, user and
                                                        // password columns. Storing it in wsConString also
                                                        // makes it the string used by the bool overloads of
                                                        // wsOpenConnection.
                                                        objDb.wsConString = "Server=" + WsGDS.Rows[y]["SR_N"].ToString().Trim() + ";Database=" + WsGDS.Rows[y]["DB_N"].ToString().Trim() + ";UID =" + WsGDS.Rows[y]["US_ID"].ToString().Trim() + "; Pwd=" + WsGDS.Rows[y]["US_PS"].ToString().Trim() + ";";
                                                        strResMethod = WsGDS.Rows[y]["CM_ID"].ToString().Trim();
                                                        HtlCode = WsGDS.Rows[y]["INT_HOTEL_ID"].ToString().Trim();

                                                        // WIN_PROP_ID from the master row becomes the
                                                        // COMPANY_ID used in every property-database query
                                                        // below.
                                                        crCompId = WsGDS.Rows[y]["WIN_PROP_ID"].ToString().Trim();
                                                        objDb.wsOpenConnection(objDb.wsConString);
                                                        // Selects account rows for this hotel and channel
                                                        // manager that have no OFF_STATUS and have RES_IND
                                                        // set. Each row supplies the user, password and A_ID
                                                        // for one fetch request.
                                                        crSql = "SELECT COMPANY_ID,INT_HOTEL_ID,G_USR,G_PWD,A_ID,CM_ID FROM " +
                                                                "YYINTM0105 WHERE COMPANY_ID=@CompanyId AND INT_HOTEL_ID=@HotelId AND CM_ID =@CmId" +
                                                                " AND OFF_STATUS IS NULL AND RES_IND = 1";

                                                        DataTable AVLGDS = objDb.wsGetRows(crSql, new SqlParameter("@CompanyId", crCompId), new SqlParameter("@HotelId", HtlCode), new SqlParameter("@CmId", strResMethod));
                                                        if (AVLGDS.Rows.Count > 0)
                                                            {
                                                            for(int X =0;X < AVLGDS.Rows.Count;X++)
                                                                {
                                                                crSql = "SELECT I_URL FROM YYINTM0102 WHERE COMPANY_ID=@CompanyId AND " +
                                                                "INT_HOTEL_ID =@HotelId AND CM_ID=@CmId AND A_IND=1 AND I_METH='RS'";

                                                                // wsGetVal returns an empty string when no active RS
                                                                // URL row exists.
                                                                sPostURL = objDb.wsGetVal(crSql, new SqlParameter("@CompanyId", crCompId), new SqlParameter("@HotelId", HtlCode), new SqlParameter("@CmId", strResMethod));
                                                                    
                                                                // Runs its booking-reference lookup on the property
                                                                // connection that is still open on objDb.
                                                                XmlDocument xmlFetch = xmlBuildFetch(crCompId, AVLGDS.Rows[X]["G_USR"].ToString().Trim(), AVLGDS.Rows[X]["G_PWD"].ToString().Trim(), AVLGDS.Rows[X]["A_ID"].ToString().Trim(),strResMethod.Trim(), objDb, HtlCode); 
                                                                crSql = "SELECT CONVERT(VARCHAR,GETDATE(),112) +'.'+ REPLACE(CONVERT(VARCHAR,GETDATE(),108),':','.')";
                                                                string DateTimeStamp = objDb.wsGetVal(crSql);
                                                                
                                                                if (!Directory.Exists(DirPth))
                                                                    Directory.CreateDirectory(DirPth);
                                                                
                                                                // One file per A_ID, overwritten on every pass, so
                                                                // it holds the last request sent for that location.
                                                                xmlFetch.Save(DirPth + "\\" + "fetchbooking" + AVLGDS.Rows[X]["A_ID"].ToString().Trim()  + ".xml");
                                                                LogFileErr("fetchbooking Loc id=" + AVLGDS.Rows[X]["A_ID"].ToString().Trim());
                                                                 lcResponse = "";
                                                                    // If the post throws, lcResponse stays empty, the
                                                                    // forward below is skipped and the empty-value
                                                                    // message is logged instead.
                                                                    try
                                                                    {
                                                                     lcResponse = zalraTo.cHttpPost.wHttpPost(sPostURL, xmlFetch.OuterXml.Trim());
                                                                    }
                                                                    catch (Exception Ex1)
                                                                    {
                                                                        timer1.Enabled = true;
                                                                        LogFileErr("PostError:" + Ex1.Message.ToString());
                                                                    }

                                                                    // A non-empty reply is posted unchanged to PostURL,
                                                                    // the address read from wins.xml.
                                                                    if (lcResponse.Trim() != "")
                                                                    {
                                                                     try
                                                                     {
                                                                            lcResponse = zalraTo.cHttpPost.wHttpPost(objDb.PostURL, lcResponse);
                                                                     }
                                                                     catch (Exception ex)
                                                                     {
                                                                            timer1.Enabled = true;
                                                                            LogFileErr("New Catch Block" + ex.ToString());
                                                                     }
                                                                 }
                                                                else
                                                                    { LogFileErr("sData1 Value is empty"); }
                                                            }
                                                        }
                                                    // Closing after each master row lets the next row's
                                                    // open call create a new connection. If this
                                                    // connection stayed open, wsOpenConnection would
                                                    // keep it, and the next row's queries would run
                                                    // against this database.
                                                    objDb.wsCloseConnection();
                                                    }
                                                }
                                           
                                        }
                                        catch (Exception ex)
                                        {
                                            timer1.Enabled = true;
                                            eventLog1.WriteEntry("Reservation:" + ex.Message.ToString());
                                        }
                                        // Cleared after both success and failure, because the
                                        // catch above does not return.
                                        ResPosting = false;
                                    }
                                    // Stamped whenever the 60-second gate is passed, even when the
                                    // pass was skipped because ResPosting was set.
                                    Xsystmr = getTimer();
                                }
                                timer1.Enabled = true;
                                // Forces the settings check to run again on the next tick.
                                synStatus = false;
                            // Closes whatever connection objDb still holds, including after an
                            // exception inside the pass.
                            objDb.wsCloseConnection();
                            }
                    }
                }
                timer1.Enabled = true;
            }
            catch (Exception ex)
            {
                timer1.Enabled = true;
                eventLog1.WriteEntry(ex.Message.ToString());
            }
        }


        private void timer2_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                LogFileErr("Timer2_Elapsed" + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns seconds since local midnight, including fractions; at 01:30:00 it returns 5400.
        /// The value drops back toward 0 after midnight, and OnElapsedTime detects that drop.
        /// </summary>
        private double getTimer()
        {
            double systmr = 0.0;
            DateTime crTtime1;
            DateTime crTtime2;
            TimeSpan oTs;
            crTtime1 = System.DateTime.Now.ToLocalTime();
            crTtime2 = System.DateTime.Today.ToLocalTime();
            oTs = crTtime1 - crTtime2;
            systmr = oTs.TotalSeconds;
            return systmr;
        }

        /// <summary>
        /// Returns an empty string in every case.
        /// </summary>
        private string fnGetConnectionString()
        {
            string conStr = "";                        
            return conStr;
        }

        /// <summary>
        /// Looks up the active I_URL for a company, hotel, channel manager code (passed as
        /// crGDSCode) and method, using the given connection string; null arguments are sent as
        /// empty strings. The connection is opened only if it is closed or broken, so an already
        /// open connection is used as it is, and it is closed before returning.
        /// </summary>
        public string crSelectPostURL(string crCompId, string crGDSCode, string HotelCode, string crResMethod, string crConString)
        {
            crSql = "SELECT I_URL FROM YYINTM0102 WHERE COMPANY_ID=@CompanyId AND " + "INT_HOTEL_ID =@HotelId AND CM_ID=@CmId AND A_IND=1 AND I_METH=@Method";
            objDb.wsOpenConnection(crConString);
            string retValue = objDb.wsGetVal(crSql, new SqlParameter("@CompanyId", crCompId ?? ""), new SqlParameter("@HotelId", HotelCode ?? ""), new SqlParameter("@CmId", crGDSCode ?? ""), new SqlParameter("@Method", crResMethod ?? ""));
            objDb.wsCloseConnection();
            return retValue;
        }

        /// <summary>
        /// Builds OTA_FetchBookingsRQ: Authentication with trimmed Username and Password, then
        /// Location with LocationId. Inside Location goes LastBookingReceived carrying the stored
        /// UniqueId, or an empty FetchLastBooking when no reference is stored. If an exception
        /// occurs, it is logged and the partly built document is returned.
        /// </summary>
        public XmlDocument xmlBuildFetch(string crCompanyID, string fUsr,string fPwd ,string fAid, string strGdsCode, clsDbUtil objDb, string strHotelCode)
        {
            XmlDocument doc = new XmlDocument();
            string lcUniqueId = string.Empty;
            try
            {
                // Picks the row with the latest C_DT among this channel manager's rows with a
                // non-empty WEBREF_1. If several rows share that C_DT, only the first is used.
                crSql = " SELECT WEBREF_1 FROM YYINTT0100 WHERE COMPANY_ID=@CompanyId AND INT_HOTEL_ID=@HotelId AND CM_ID =@CmId"
                      + " AND WEBREF_1 IS NOT NULL AND WEBREF_1 <> '' AND C_DT IN("
                      + " SELECT MAX(C_DT) FROM YYINTT0100 WHERE COMPANY_ID=@CompanyId "
                      + " AND WEBREF_1 IS NOT NULL AND WEBREF_1 <> '' AND INT_HOTEL_ID=@HotelId AND CM_ID =@CmId)";
                  DataTable dt = objDb.wsGetRows(crSql, new SqlParameter("@CompanyId", crCompanyID ?? ""), new SqlParameter("@HotelId", strHotelCode ?? ""), new SqlParameter("@CmId", strGdsCode ?? ""));

                // The declaration is inserted before the root element is appended, so it comes
                // first in the output.
                XmlNode nodeDeclare = doc.CreateProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");
                doc.InsertBefore(nodeDeclare, doc.ChildNodes[0]);

                XmlElement eleRoot = doc.CreateElement("OTA_FetchBookingsRQ");
                doc.AppendChild(eleRoot);


                XmlElement eleAuthentication = doc.CreateElement("Authentication");
                eleRoot.AppendChild(eleAuthentication);


                XmlElement eleUsename = doc.CreateElement("Username");
                eleUsename.InnerText = fUsr.Trim();
                eleAuthentication.AppendChild(eleUsename);

                eleUsename = doc.CreateElement("Password");
                eleUsename.InnerText = fPwd.Trim();
                eleAuthentication.AppendChild(eleUsename);

                  XmlElement eleLocation = doc.CreateElement("Location");
                  eleLocation.SetAttribute("LocationId",fAid.Trim());
                  eleRoot.AppendChild(eleLocation);
                  XmlElement eleBooking;
                if (dt.Rows.Count > 0)
                {
                    // Only the first row is read, so ties on the latest C_DT give whichever row
                    // the database returns first.
                    lcUniqueId = dt.Rows[0]["WEBREF_1"].ToString().Trim();
                    eleBooking = doc.CreateElement("LastBookingReceived");
                    eleBooking.SetAttribute("UniqueId", lcUniqueId);
                    eleLocation.AppendChild(eleBooking);
                }
                else
                {
                     eleBooking = doc.CreateElement("FetchLastBooking");
                     eleLocation.AppendChild(eleBooking);
                }     
             }
            catch(Exception ex){
            LogFileErr(ex.ToString());
            }
            return doc;
        }
        /// <summary>
        /// Writes to LogFile/iHGDSSyncLogFile.txt under the service folder and creates the folder
        /// and file when needed. Each entry is stamped with the time of this write. Any logging error
        /// is swallowed.
        /// </summary>
        public void LogFileErr(string Logerrors)
        {

            string strLogPath = AppDomain.CurrentDomain.BaseDirectory.ToString() + "/LogFile";

            string strLogFile = AppDomain.CurrentDomain.BaseDirectory.ToString() + "/LogFile/iHGDSSyncLogFile.txt";

            StreamWriter sw;
            try
            {
                lock (strLogPath)
                {
                    if (!(Directory.Exists(strLogPath)))
                        Directory.CreateDirectory(strLogPath);


                    // The first write to a new file starts with the file's last-write time and its
                    // full path; later writes start with "Date :" and the current time.
                    if (!(File.Exists(strLogFile)))
                    {
                        using (sw = File.CreateText(strLogFile))
                        {
                            sw.WriteLine(File.GetLastWriteTime(strLogFile) + Environment.NewLine + strLogFile + Environment.NewLine + Logerrors);
                        }
                    }
                    else
                    {
                        File.AppendAllText(strLogFile, "Date :" + DateTime.Now + Environment.NewLine + Logerrors + Environment.NewLine);
                    }

                }
            }
            catch (Exception ex)
            {

            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates eventLog1 and sets ServiceName; the constructor relies on eventLog1 existing
        /// before it sets the source.
        /// </summary>
        private void InitializeComponent()
        {
            this.eventLog1 = new System.Diagnostics.EventLog();
            ((System.ComponentModel.ISupportInitialize)(this.eventLog1)).BeginInit();
            this.ServiceName = "Service1";
            ((System.ComponentModel.ISupportInitialize)(this.eventLog1)).EndInit();
        }
    } 
}
