/*
 * Runs the native core against the database server that the shared Book fixture starts. It covers
 * the version, hardware-id and licence calls, creating, updating and clearing books with explicit
 * credentials, and the forms that read server, user and password from environment variables. All
 * tests share one Book. Dispose reopens the fixture's book because a test here leaves SQL open on
 * other databases.
 */
using System;
using System.Text;
using LORLENO.Public.Common;
using LORLENO.Public.Data;
using Xunit;

namespace LORLENO.Public.Tests
{
    /// <summary>The native core against the SQL Server stand-in.</summary>
    [Collection("book")]
    public class CoreTests : IDisposable
    {
        readonly Book book;

        public CoreTests(Book book)
        {
            this.book = book;
        }

        /// <summary>
        /// xUnit disposes each test's instance after the test, so every test here ends with SQL
        /// reopened on Book.Name, whatever database the test switched to.
        /// </summary>
        public void Dispose()
        {
            book.Open();
        }

        [Fact]
        public void VersionHardwareIdAndLicence()
        {
            StringBuilder version = new StringBuilder(256), id = new StringBuilder(256), again = new StringBuilder(256);
            Assert.Equal(0, Core.GetVersion(version));
            Assert.NotEqual("", version.ToString());
            Assert.Equal(0, Core.GetHardwareID(id));
            Assert.Equal(0, Core.GetHardwareID(again));
            Assert.NotEqual("", id.ToString());
            // Two calls must return the same hardware id.
            Assert.Equal(id.ToString(), again.ToString());
            // The hardware id used as a licence key, and an empty key, must both return a negative
            // code.
            Assert.True(Core.GetLicense(id.ToString()) < 0);
            Assert.True(Core.GetLicense("") < 0);
        }

        [Fact]
        public void BooksAreCreatedUpdatedAndCleared()
        {
            // The fixture already created Book.Name, so creating it again returns -5. Creating
            // with a wrong password returns -4, and updating the never-created lrnone returns -6.
            Assert.Equal(-5, Core.CreateBookE(book.Source, Book.Name, Book.User, Book.Pass));
            Assert.Equal(-4, Core.CreateBookE(book.Source, "lrother", Book.User, "wrong"));
            Assert.Equal(-6, Core.UpdateBookE(book.Source, "lrnone", Book.User, Book.Pass));
            // After CreateMasterE the lorleno database opens and takes a bookinfo row registering
            // lrcore.
            Assert.Equal(0, Core.CreateMasterE(book.Source, Book.User, Book.Pass));
            Assert.True(SQL.Open("lorleno"));
            Assert.True(SQL.SQLExec("insert into bookinfo values ('lrcore', '测试账套')").Ret);

            Assert.Equal(0, Core.CreateBookE(book.Source, "lrcore", Book.User, Book.Pass));
            Assert.True(SQL.Open("lrcore"));
            System.Data.DataTable dt = null;
            Assert.True(SQL.SQLExec("insert into storeinfo values ('01', '总仓')").Ret);
            // Dropping vstocklist means the query below passes only if UpdateBookE recreates the
            // view. The storeinfo row checks that the update keeps the data.
            Assert.True(SQL.SQLExec("drop view vstocklist").Ret);
            Assert.Equal(0, Core.UpdateBookE(book.Source, "lrcore", Book.User, Book.Pass));
            Assert.True(SQL.SQLExist("select * from storeinfo"));
            Assert.True(SQL.SQLQuery("select * from vstocklist", ref dt).Ret);
            // ClearBookE empties storeinfo but leaves the 12 rows of subjectinfo.
            Assert.Equal(0, Core.ClearBookE(book.Source, "lrcore", Book.User, Book.Pass));
            Assert.False(SQL.SQLExist("select * from storeinfo"));
            Assert.Equal("12", SQL.SQLValue("select count(*) from subjectinfo"));
            Assert.True(SQL.Close());
            // Close must really leave the connection Closed, not only return true.
            Assert.Equal(System.Data.ConnectionState.Closed, SQL.conn.State);
            // The fixture book still has its storeinfo rows, so clearing lrcore did not reach it.
            Assert.True(SQL.Open(Book.Name));
            Assert.True(SQL.SQLExist("select * from storeinfo"));
        }

        [Fact]
        public void LocalFormsTakeTheServerFromSettings()
        {
            Environment.SetEnvironmentVariable("LORLENO_SERVER", book.Source);
            Environment.SetEnvironmentVariable("LORLENO_PASSWORD", Book.Pass);
            try
            {
                // LORLENO_USER is still unset here, which gives -9. Once it is set the same call
                // succeeds.
                Assert.Equal(-9, Core.CreateBookL("lrlocal"));
                Environment.SetEnvironmentVariable("LORLENO_USER", Book.User);
                Assert.Equal(0, Core.CreateBookL("lrlocal"));
                // lrlocal now exists, so the P form returns -5 just as CreateBookE did for an
                // existing book.
                Assert.Equal(-5, Core.CreateBookP("lrlocal"));
                Assert.Equal(0, Core.UpdateBookP("lrlocal"));
                Assert.Equal(0, Core.ClearBookL("lrlocal"));
            }
            finally
            {
                // Unsetting all three variables keeps them from leaking into later tests in the
                // process.
                Environment.SetEnvironmentVariable("LORLENO_SERVER", null);
                Environment.SetEnvironmentVariable("LORLENO_USER", null);
                Environment.SetEnvironmentVariable("LORLENO_PASSWORD", null);
            }
        }
    }
}
