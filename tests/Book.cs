using System;
using System.Diagnostics;
using System.IO;
using LORLENO.Public.Common;
using LORLENO.Public.Data;
using Xunit;

namespace LORLENO.Public.Tests
{
    /// <summary>Starts the SQL Server stand-in on a free loopback port with a fresh data folder,
    /// creates a book through the native core, loads example/demo.sql and opens the book.</summary>
    public class Book : IDisposable
    {
        public const string User = "lrtest", Pass = "Pw#2026", Name = "lrbook";
        public static readonly string Here = AppDomain.CurrentDomain.BaseDirectory;
        public readonly string Source, Dir = Path.Combine(Path.GetTempPath(), "lrsql-" + Guid.NewGuid().ToString("N"));
        readonly Process server;

        public Book()
        {
            Directory.CreateDirectory(Dir);
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(Here, "SqlServer.exe") + "\" 0 \"" + Dir + "\" " + User + " " + Pass);
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            server = Process.Start(start);
            string line = server.StandardOutput.ReadLine();
            Assert.NotNull(line);
            Source = "127.0.0.1," + line.Substring(line.LastIndexOf(' ') + 1);
            Assert.Equal(0, Core.CreateBookE(Source, Name, User, Pass));
            Open();
            Assert.True(SQL.SQLExec(File.ReadAllText(Path.Combine(Here, "demo.sql"))).Ret);
        }

        /// <summary>Opens the book with the SQL login, as a caller does.</summary>
        public void Open()
        {
            SQL.DataSource = Source;
            SQL.Authentication = "SQL Server";
            SQL.UserID = User;
            SQL.Password = Pass;
            Assert.True(SQL.Open(Name));
        }

        public void Dispose()
        {
            SQL.Close();
            server.Kill();
            server.WaitForExit();
            Directory.Delete(Dir, true);
        }
    }

    [CollectionDefinition("book")]
    public class BookCollection : ICollectionFixture<Book>
    {
    }
}
