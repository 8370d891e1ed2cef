using System;
using System.Data;
using System.Data.SqlClient;
using StaahFetchService;
using Xunit;

namespace Tests
{
    /// <summary>clsDbUtil through the SQL Server stand-in.</summary>
    [Collection("stand-ins")]
    public class DbUtilTests
    {
        readonly StandIns standIns;

        public DbUtilTests(StandIns standIns)
        {
            this.standIns = standIns;
        }

        [Fact]
        public void Reads_the_settings_then_rows_a_value_and_an_int_with_parameters()
        {
            // The two rows differ only in I_METH and A_IND, so ORDER BY I_METH puts AV first and
            // RS second, which the asserts below depend on.
            standIns.Insert("DBUTILDB",
                "INSERT INTO YYINTM0102 (COMPANY_ID, INT_HOTEL_ID, CM_ID, I_METH, I_URL, A_IND) VALUES ('C4', 'H4', 'STH', 'RS', 'http://rs', 1)",
                "INSERT INTO YYINTM0102 (COMPANY_ID, INT_HOTEL_ID, CM_ID, I_METH, I_URL, A_IND) VALUES ('C4', 'H4', 'STH', 'AV', 'http://av', 0)");
            clsDbUtil db = new clsDbUtil();
            Assert.True(db.FnGetServerName());
            Assert.Equal("http://127.0.0.1:" + standIns.ReceiverPort + "/", db.PostURL);

            db.wsOpenConnection();
            Assert.Equal(0, db.wsGetInt("SELECT COUNT(*) FROM YYINTM0100"));
            db.wsCloseConnection();

            db.wsOpenConnection(standIns.ConnectionString("DBUTILDB"));
            DataTable rows = db.wsGetRows("SELECT I_METH, I_URL, A_IND FROM YYINTM0102 WHERE COMPANY_ID=@CompanyId AND CM_ID=@CmId ORDER BY I_METH",
                new SqlParameter("@CompanyId", "C4"), new SqlParameter("@CmId", "STH"));
            Assert.Equal(2, rows.Rows.Count);
            Assert.Equal("AV", rows.Rows[0]["I_METH"]);
            Assert.Equal(1, Convert.ToInt32(rows.Rows[1]["A_IND"]));
            Assert.Equal("http://rs", db.wsGetVal("SELECT I_URL FROM YYINTM0102 WHERE I_METH=@Method AND A_IND=@Active",
                new SqlParameter("@Method", "RS"), new SqlParameter("@Active", 1)));
            // A query that matches no row gives an empty string from wsGetVal, not null.
            Assert.Equal("", db.wsGetVal("SELECT I_URL FROM YYINTM0102 WHERE I_METH=@Method", new SqlParameter("@Method", "RM")));
            Assert.Equal(2, db.wsGetInt("SELECT COUNT(*) FROM YYINTM0102 WHERE COMPANY_ID='C4'"));
            // MAX over no rows is NULL, which wsGetInt turns into 0.
            Assert.Equal(0, db.wsGetInt("SELECT MAX(A_IND) FROM YYINTM0102 WHERE COMPANY_ID='none'"));
            db.wsCloseConnection();
        }

        [Fact]
        public void A_transaction_keeps_committed_writes_and_drops_rolled_back_ones()
        {
            clsDbUtil db = new clsDbUtil();
            db.wsConString = standIns.ConnectionString("DBUTILDB");
            db.wsOpenConnection(true);
            db.wsInsert("INSERT INTO YYINTT0100 (COMPANY_ID, INT_HOTEL_ID, CM_ID, WEBREF_1, C_DT) VALUES ('T4', 'H4', 'STH', 'KEPT', GETDATE())");
            // Going by the asserts below, (true, false) keeps the insert made under the
            // transaction and (false, true) drops it.
            db.wsCloseConnection(true, false);
            db.wsOpenConnection(true);
            db.wsInsert("INSERT INTO YYINTT0100 (COMPANY_ID, INT_HOTEL_ID, CM_ID, WEBREF_1, C_DT) VALUES ('T4', 'H4', 'STH', 'DROPPED', GETDATE())");
            db.wsCloseConnection(false, true);

            db.wsOpenConnection(standIns.ConnectionString("DBUTILDB"));
            DataTable rows = db.wsGetRows("SELECT WEBREF_1, C_DT FROM YYINTT0100 WHERE COMPANY_ID='T4'");
            // No transaction is left to commit on a connection opened without one.
            db.wsCloseConnection(true, false);
            Assert.Equal(1, rows.Rows.Count);
            Assert.Equal("KEPT", rows.Rows[0]["WEBREF_1"]);
            Assert.Equal(DateTime.Today, ((DateTime)rows.Rows[0]["C_DT"]).Date);
        }

        [Fact]
        public void Sql_errors_reach_the_caller()
        {
            clsDbUtil db = new clsDbUtil();
            db.wsOpenConnection(standIns.ConnectionString("DBUTILDB"));
            SqlException error = Assert.Throws<SqlException>(() => db.wsGetRows("SELECT * FROM NO_SUCH_TABLE"));
            Assert.Contains("NO_SUCH_TABLE", error.Message);
            Assert.Throws<SqlException>(() => db.wsGetVal("SELECT NO_SUCH_COLUMN FROM YYINTM0102 WHERE I_METH=@Method", new SqlParameter("@Method", "RS")));
            db.wsCloseConnection();

            // Nothing listens on a port from FreePort, and Connect Timeout=3 keeps the failed
            // attempt short; wsOpenConnection reports the failure as a plain Exception whose
            // message starts with "SQLError: ".
            Exception refused = Assert.Throws<Exception>(() => db.wsOpenConnection("Server=127.0.0.1," + StandIns.FreePort() + ";Database=DBUTILDB;UID=sa;Pwd=staah;Connect Timeout=3"));
            Assert.StartsWith("SQLError: ", refused.Message);
        }
    }
}
