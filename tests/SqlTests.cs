/*
 * Checks the static SQL helpers and the Local code builders against the database behind the shared
 * "book" collection fixture: login failure, queries into DataSet and DataTable, single values,
 * existence checks, commands, the work log, descendant queries and stored procedures. Every test
 * in the collection uses the one Book instance and its connection, so a test that breaks the
 * connection reopens it, and rows it inserts are deleted again. Expected values depend on the
 * fixture's rows, such as stores 01 and 02 and goods class 0101.
 */
using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using LORLENO.Public.Common;
using LORLENO.Public.Data;
using Xunit;

namespace LORLENO.Public.Tests
{
    /// <summary>The data layer against the SQL Server stand-in: open, queries, commands, procedures.</summary>
    [Collection("book")]
    public class SqlTests
    {
        readonly Book book;

        public SqlTests(Book book)
        {
            this.book = book;
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            // SQL.Password is static, so the finally block reopens through book.Open to leave
            // later tests a working connection.
            SQL.Password = "wrong";
            try
            {
                // Open must return false and show an error box; Ui.Message closes that box and
                // returns its text.
                string shown = Ui.Message(() => Assert.False(SQL.Open(Book.Name)));
                Assert.Equal("连接数据库失败，Login failed for user 'lrtest'.", shown);
            }
            finally
            {
                book.Open();
            }
        }

        [Fact]
        public void QueriesValuesAndCommands()
        {
            DataSet ds = null;
            // Ordering by sricode makes Rows[1] store '02'.
            Assert.True(SQL.SQLQuery("select sricode,sriname from storeinfo order by sricode", ref ds).Ret);
            Assert.Equal("门店仓", ds.Tables[0].Rows[1]["sriname"]);
            // With the flag set, the result goes into the DataSet filled above as a second table
            // named TB1 instead of replacing it, as the count of 2 shows.
            Assert.True(SQL.SQLQuery("select * from emplinfo", ref ds, true).Ret);
            Assert.Equal(new object[] { "TB1", 2 }, new object[] { ds.Tables[1].TableName, ds.Tables.Count });
            DataTable dt = null;
            Assert.True(SQL.SQLQuery("select gdicode from goodsinfo where gdiclass = 0101", ref dt).Ret);
            Assert.Equal(2, dt.Rows.Count);

            Assert.Equal("总仓", SQL.SQLValue("select sriname from storeinfo where sricode = '01'"));
            string code = null, name = null;
            // The two ref arguments take the first two columns of the first row; descending order
            // makes that the highest code, 002.
            Assert.True(SQL.SQLValue("select top 1 emicode,eminame from emplinfo order by emicode desc", ref code, ref name).Ret);
            Assert.Equal("002 刘业务", code + " " + name);
            Assert.True(SQL.SQLExist("select * from branchinfo where bricode = '02'"));
            Assert.False(SQL.SQLExist("select * from branchinfo where bricode = '99'"));

            // The row is deleted again right after, so other tests sharing the database never see
            // it.
            Assert.True(SQL.SQLExec("insert into branchinfo values ('09', '临时')").Ret);
            Assert.Equal("临时", SQL.SQLValue("select briname from branchinfo where bricode = '09'"));
            Assert.True(SQL.SQLExec("delete from branchinfo where bricode = '09'").Ret);

            Assert.True(SQL.WorkLog("删除 'A'", "成功", "陈会计").Ret);
            // The quote in the logged text must be stored as is, hence the doubled quote in this
            // literal; the date must equal Utils.GetDate().
            Assert.True(SQL.SQLExist("select * from worklog where wlgtext = '删除 ''A''' and wlgdate = '" + Utils.GetDate() + "'"));

            // A failing command returns Ret false and carries the driver's message instead of
            // throwing.
            Result bad = SQL.SQLExec("update nosuchtable set a = 1");
            Assert.False(bad.Ret);
            Assert.Equal("no such table: nosuchtable", bad.Message);
            Assert.False(SQL.SQLQuery("select * from nosuchtable", ref dt).Ret);
            // On error, SQLValue gives an empty string.
            Assert.Equal("", SQL.SQLValue("select * from nosuchtable"));
        }

        [Fact]
        public void SubtreeSqlFindsTheDescendants()
        {
            // An empty code gives empty SQL instead of a query.
            Assert.Equal("", Local.GetClass(""));
            Assert.Equal("", Local.GetSubject(""));
            DataTable dt = null;
            // GetClass returns a bare select, so an order by can be appended; the descendants of
            // 01 are 0101 and 0102.
            Assert.True(SQL.SQLQuery(Local.GetClass("01") + " order by clicode", ref dt).Ret);
            Assert.Equal(new[] { "0101", "0102" }, dt.Rows.Cast<DataRow>().Select(r => (string)r["clicode"]));
            Assert.True(SQL.SQLQuery(Local.GetSubject("04") + " order by sbicode", ref dt).Ret);
            // 040206 lies two levels below 04, so the query reaches beyond direct children.
            Assert.Equal(new[] { "0402", "040206" }, dt.Rows.Cast<DataRow>().Select(r => (string)r["sbicode"]));
            // a code is text, letters and all
            Assert.True(SQL.SQLQuery(Local.GetClass("A1"), ref dt).Ret);
            Assert.True(SQL.SQLQuery(Local.GetSubject("A1"), ref dt).Ret);
        }

        [Fact]
        public void ProceduresGiveBillAndGoodsCodes()
        {
            // A bill number is "03", today's yyyyMMdd and a four-digit serial; each call advances
            // the serial by one.
            string first = Local.GetBill(Global.FLG_BILL_TYPE_JHRK), second = Local.GetBill(Global.FLG_BILL_TYPE_JHRK);
            Assert.Matches("^03" + DateTime.Now.ToString("yyyyMMdd") + @"\d{4}$", first);
            Assert.Equal(long.Parse(first) + 1, long.Parse(second));
            // The next code under a class is that class code plus a four-digit serial: 0101
            // already has two goods, so it gets 0003, while 0401 gets 0001.
            Assert.Equal("01010003", Local.GetCode("0101"));
            Assert.Equal("04010001", Local.GetCode("0401"));
            // a procedure that leaves @errmsg unset and gives a number back
            Assert.True(SQL.SQLExec("create or alter procedure sp_lrtest_count @n int output as select count(*) as n from storeinfo").Ret);
            // The output parameter starts at 0, and Value comes back as 2, the number of rows in
            // storeinfo.
            Result count = SQL.SQLProc("sp_lrtest_count", new ProcParam("@n", SqlDbType.Int, ParameterDirection.Output, 0));
            Assert.True(count.Ret, count.Message);
            Assert.Equal(2, count.Value);
            Result missing = SQL.SQLProc("sp_nosuch", new ProcParam("@code", SqlDbType.VarChar, "01"));
            Assert.False(missing.Ret);
            Assert.Equal("Could not find stored procedure 'sp_nosuch'.", missing.Message);
            // A failed procedure call must leave the connection usable.
            Assert.Equal("总仓", SQL.SQLValue("select sriname from storeinfo where sricode = '01'"));
        }
    }
}
