/*
 * Integration tests that run the add-on end to end against a fresh SQLite company file, a real
 * SFTP server and a local HTTP listener, then check its tables, its log rows, the CSV files it
 * writes under the Personal folder and what reached the server. The constructor wires the shared
 * DataManager, the fiscal number and the MyApp settings before any test calls Start. Prepare runs
 * a first start against a port where nothing listens, so the add-on creates its tables without
 * uploading, then seeds items, documents and the last sent day. Dispose removes each local and
 * remote file carrying this instance's prefix. Tests run one at a time because they share the
 * static MyApp settings and the global DataManager.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Mono.Data.Sqlite;
using Renci.SshNet;
using S50cBL22;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SylaRex.Tests;

/// <summary>
/// Each test starts the add-on as the host does, on a company database file of its own, with the
/// SFTP server that the settings SFTP_HOST, SFTP_PORT, SFTP_USER, SFTP_PASS, SFTP_PATH and
/// SFTP_HOSTKEY name and an update server on 127.0.0.1 that serves the add-on's own version.
/// </summary>
public sealed class StartTests : IDisposable
{
    /// <summary>
    /// Text form of times as stored in the log and settings tables; being zero-padded from year
    /// down, it sorts in time order, which the ordinal comparisons in the tests rely on.
    /// </summary>
    private const string Stamp = "yyyy-MM-dd HH:mm:ss";
    /// <summary>
    /// Folder under which the add-on's CSV folders BrareTorStatistics and MidSidStatistics are
    /// looked for.
    /// </summary>
    private static readonly string Documents = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
    private static readonly DateTime Today = DateTime.Today;
    private static readonly Version Version = typeof(MyApp).Assembly.GetName().Version;
    /// <summary>
    /// Major padded to four digits, minor and build to two: version 1.2.3 gives 0001.02.03, the
    /// form expected in the start log line and served as update.info's version.
    /// </summary>
    private static readonly string VersionText = Version.Major.ToString("D4") + "." + Version.Minor.ToString("D2") + "." + Version.Build.ToString("D2");

    /// <summary>
    /// A temp folder of this test instance's own, holding its company file; Dispose deletes it.
    /// </summary>
    private readonly string folder = Path.Combine(Path.GetTempPath(), "sylarex-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// The digit 9, eight hex digits and an underscore, such as 9a1b2c3d4_: without the underscore
    /// it is the fiscal number, and the add-on starts every file name with it, which lets the
    /// asserts and Dispose pick out this test's files in shared folders.
    /// </summary>
    private readonly string prefix = "9" + Guid.NewGuid().ToString("N").Substring(0, 8) + "_";
    private readonly string connectionString;
    private readonly HttpListener updateServer = new HttpListener();
    /// <summary>
    /// Paths asked of the update server; filled on listener threads, so additions lock it.
    /// </summary>
    private readonly List<string> updateRequests = new List<string>();
    /// <summary>
    /// Event source from the latest Start, on which a test can raise OnDispose.
    /// </summary>
    private ExtenderSystemEvents events;

    public StartTests()
    {
        Directory.CreateDirectory(folder);
        string company = Path.Combine(folder, "company.db");
        connectionString = "Data Source=" + company + ";Version=3;";
        // Replaces the shared DataManager with one on this test's file; a new file gets the host's
        // tables.
        new S50cData22.GlobalSettings().DataManager = new S50cData22.DataManager(company);
        Sage50c.API.APIEngine.SystemSettings.License.Company.FiscalNumber = prefix.TrimEnd('_');
        // Points the add-on at the real SFTP server; Setting throws if a variable is missing.
        MyApp.StatisticsServer = Setting("SFTP_HOST");
        MyApp.StatisticsSFTPPort = int.Parse(Setting("SFTP_PORT"));
        MyApp.StatisticsSFTPUser = Setting("SFTP_USER");
        MyApp.StatisticsSFTPPass = Setting("SFTP_PASS");
        MyApp.StatisticsPath = Setting("SFTP_PATH");
        MyApp.StatisticsSFTPHostKey = Setting("SFTP_HOSTKEY");
        // A port found free just before, so the listener can bind it; HttpListener prefixes must
        // end with a slash.
        MyApp.UpdateServer = "http://127.0.0.1:" + FreePort() + "/";
        updateServer.Prefixes.Add(MyApp.UpdateServer);
        updateServer.Start();
        // Takes one request at a time; ServeUpdateInfo re-arms itself after each.
        updateServer.BeginGetContext(ServeUpdateInfo, null);
    }

    [Fact]
    public void NewCompanyDatabaseGetsTheSettingsTablesRowOneTheStartEventAndTheDefaultPeriod()
    {
        // A port nothing listens on, so uploads fail and only the database side is checked.
        MyApp.StatisticsSFTPPort = FreePort();
        Start();

        Assert.Equal(new[] { "ConfID", "LastSendSuccess", "LastSendTry", "SFTPUser", "SFTPPass", "CustomerID", "LastSentYear", "LastSentMonth", "LastSentDay", "NextUpdateCheck", "LastSendLog" },
            Rows("SELECT name FROM pragma_table_info('UX_BrareTorConf')").Select(r => r[0]));
        // The first of this month, two months and two years back: for any day in March this is
        // January two years earlier.
        DateTime period = new DateTime(Today.Year, Today.Month, 1).AddMonths(-2).AddYears(-2);
        string[] conf = Assert.Single(Rows("SELECT ConfID, LastSentYear, LastSentMonth, LastSentDay FROM UX_BrareTorConf"));
        // ConfID 1 is the only settings row, and its day is the last of that month, so DaysInMonth
        // gives 28 or 29 for a February.
        Assert.Equal(new[] { "1", period.Year.ToString(), period.Month.ToString(), DateTime.DaysInMonth(period.Year, period.Month).ToString() }, conf);
        Assert.Contains("SylaRex iniciado (v" + VersionText + ")", Events());
    }

    [Fact]
    public void StartRemovesTheOtherAddOnsLineAndSetsItsOwnFlagsTo3()
    {
        const string other = "<Extensibility ExtendedApplicationName=\"Other\" ExtendedExecutionFlags=\"1\" ExtendedAssemblyClass=\"Other\"/>";
        // Three add-on lines in one setting: the start removes the LanmelorSync line, leaves
        // Other's as it was and rewrites SylaRex's flags from 1 to 3.
        Execute("INSERT INTO ConfGeneric (SettingValue) VALUES (@p0)",
            "<Extensibility ExtendedApplicationName=\"LanmelorSync\" ExtendedExecutionFlags=\"2\" ExtendedAssemblyClass=\"LanmelorSync\"/>" + other
            + "<Extensibility ExtendedApplicationName=\"SylaRex\" ExtendedExecutionFlags=\"1\" ExtendedAssemblyClass=\"SylaRex\"/>");
        MyApp.StatisticsSFTPPort = FreePort();
        Start();

        Assert.Equal(other + "<Extensibility ExtendedApplicationName=\"SylaRex\" ExtendedExecutionFlags=\"3\" ExtendedAssemblyClass=\"SylaRex\"/>",
            Rows("SELECT SettingValue FROM ConfGeneric").Single()[0]);
    }

    [Fact]
    public void StartPurgesLogEventsOver90Days()
    {
        Prepare(Today.AddDays(-1));
        // One row just past and one just inside 90 days, which pins the purge cut within two days;
        // these go in after Prepare, which empties the log.
        Execute("INSERT INTO UX_BrareTorLog VALUES (@p0, 'x', 'x', 'old'), (@p1, 'x', 'x', 'recent')", DateTime.Now.AddDays(-91).ToString(Stamp), DateTime.Now.AddDays(-89).ToString(Stamp));
        Start();

        Assert.DoesNotContain("old", Events());
        Assert.Contains("recent", Events());
    }

    [Fact]
    public void DailySalesGiveOneUploadedFilePerPendingDayAndAdvanceThePeriod()
    {
        DateTime before = Now();
        // Last sent three days ago, so the days two back and one back are pending and today is not
        // yet due.
        Prepare(Today.AddDays(-3));
        Sell("FS", "P1", 3, Today.AddDays(-2), "Pão; caseiro");
        // NC is signed '-', so its quantity subtracts: P1 two days back nets 3 - 1 = 2.
        Sell("NC", "P1", 1, Today.AddDays(-2), "Pão; caseiro");
        Sell("FS", "P2", 4, Today.AddDays(-1), "Bolo\r\nrei");
        // OR has UpdateSalesReport 0 and is left out, so P2 one day back counts only 4.
        Sell("OR", "P2", 9, Today.AddDays(-1), "Bolo\r\nrei");
        Sell("FS", "P1", 7, Today, "Pão; caseiro");
        Start();

        string[] first = Uploaded(SalesFile(Today.AddDays(-2)));
        Assert.Equal(2, first.Length);
        // first[0] is the header; the semicolon inside the description becomes a comma so the
        // fields stay apart, and P1's stock of 10 follows the family.
        Assert.StartsWith(Day(Today.AddDays(-2)) + "LOJA1;2;P1;5601;Pão, caseiro;2;2;UN;Padaria;10;", first[1]);
        string[] second = Uploaded(SalesFile(Today.AddDays(-1)));
        Assert.Equal(2, second.Length);
        // The CR LF inside the description becomes one space; P2's stock of 0 follows the family.
        Assert.StartsWith(Day(Today.AddDays(-1)) + "LOJA1;1;P2;5602;Bolo rei;4;4;UN;Padaria;0;", second[1]);
        Assert.False(File.Exists(Path.Combine(Documents, "BrareTorStatistics", SalesFile(Today))));
        string[] conf = Rows("SELECT LastSentYear, LastSentMonth, LastSentDay, LastSendTry, LastSendSuccess FROM UX_BrareTorConf").Single();
        // The period advances to yesterday, the last day sent.
        Assert.Equal(new[] { Today.AddDays(-1).Year.ToString(), Today.AddDays(-1).Month.ToString(), Today.AddDays(-1).Day.ToString() }, conf.Take(3));
        // Both stamps are Stamp text, so ordinal order is time order: the try is no earlier than
        // the start, the success no earlier than the try.
        Assert.True(string.CompareOrdinal(conf[3], before.ToString(Stamp)) >= 0);
        Assert.True(string.CompareOrdinal(conf[4], conf[3]) >= 0);
    }

    [Fact]
    public void PendingLastDayOfAMonthGivesTheUploadedMonthlyFile()
    {
        DateTime lastDay = new DateTime(Today.Year, Today.Month, 1).AddDays(-1);
        // Last sent the day before lastDay, so lastDay is pending and, being a month's end, also
        // brings the monthly file.
        Prepare(lastDay.AddDays(-1));
        Sell("FS", "P1", 5, lastDay.AddDays(-3), "Pão");
        Sell("NC", "P1", 2, lastDay, "Pão");
        Start();

        // The monthly file goes to MidSidStatistics and is named by year and month only.
        string[] lines = Uploaded(prefix + "LOJA1_" + lastDay.Year + "_" + lastDay.Month + ".csv", "MidSidStatistics");
        Assert.Equal(2, lines.Length);
        // The month's sales net 5 - 2 = 3; unlike the daily line, no family field comes between
        // the unit and the stock.
        Assert.StartsWith(lastDay.Year + ";" + lastDay.Month + ";LOJA1;2;P1;5601;Pão;3;3;UN;10;", lines[1]);
    }

    [Fact]
    public void StockFileHoldsThePositiveStockOfStockItemsOnly()
    {
        Prepare(Today.AddDays(-1));
        Start();

        // Named for today; only P1 qualifies, as P2 has stock 0 and S1 is ItemType 1.
        string[] lines = Uploaded(prefix + "LOJA1_stock_" + Today.Year + "_" + Today.Month + "_" + Today.Day + ".csv");
        Assert.Equal(2, lines.Length);
        Assert.StartsWith("LOJA1;P1;5601;Pão, caseiro;10;UN;", lines[1]);
        Assert.EndsWith(";Padaria", lines[1]);
    }

    [Fact]
    public void LogFileHoldsTheEventsSinceLastSendLogNewestFirstAndStampsIt()
    {
        Prepare(Today.AddDays(-1));
        DateTime before = Now();
        // Only log rows after LastSendLog, a day back here, belong in the log file.
        Execute("UPDATE UX_BrareTorConf SET LastSendLog = @p0", DateTime.Now.AddDays(-1).ToString(Stamp));
        // The later row holds a semicolon and a line break, which must reach the file as a comma
        // and a space.
        Execute("INSERT INTO UX_BrareTorLog VALUES (@p0, 'x', 'x', 'before'), (@p1, 'x', 'x', 'since; with' || char(10) || 'break')", DateTime.Now.AddDays(-2).ToString(Stamp), DateTime.Now.AddHours(-1).ToString(Stamp));
        Start();

        // Found by pattern, as the rest of the name is not fixed by the test.
        string name = Directory.GetFiles(Path.Combine(Documents, "BrareTorStatistics"), prefix + "LOJA1_log_*.csv").Select(Path.GetFileName).Single();
        string[] lines = Uploaded(name);
        Assert.Contains(lines, line => line.EndsWith(";x;x;since, with break"));
        Assert.DoesNotContain(lines, line => line.EndsWith("before"));
        DateTime[] times = lines.Skip(1).Select(line => DateTime.Parse(line.Split(';')[0], CultureInfo.CurrentCulture)).ToArray();
        Assert.Equal(times.OrderByDescending(time => time), times);
        // LastSendLog is stamped anew, no earlier than the start.
        Assert.True(string.CompareOrdinal(Rows("SELECT LastSendLog FROM UX_BrareTorConf").Single()[0], before.ToString(Stamp)) >= 0);
    }

    [Fact]
    public void RowsLoggedWhileTheLogIsWrittenAndUploadedStayForTheNextLogFile()
    {
        Prepare(Today.AddDays(-1));
        // A hundred thousand rows of 200 hex characters, an hour old, make the log file slow to
        // write and upload, so rows from the other thread land meanwhile.
        Execute("WITH RECURSIVE n(x) AS (SELECT 1 UNION ALL SELECT x + 1 FROM n WHERE x < 100000) INSERT INTO UX_BrareTorLog SELECT @p0, 'x', 'x', hex(randomblob(100)) FROM n", DateTime.Now.AddHours(-1).ToString(Stamp));
        bool running = true;
        var other = new Thread(() =>
        {
            for (int i = 0; Volatile.Read(ref running); i++)
            {
                // Every 50 ms a row stamped by SQLite's local time, in the same form as Stamp.
                Execute("INSERT INTO UX_BrareTorLog VALUES (datetime('now', 'localtime'), 'other', 'x', @p0)", "other " + i);
                Thread.Sleep(50);
            }
        });
        other.Start();
        Start();
        // Volatile write and read so the loop sees the stop flag set by this thread.
        Volatile.Write(ref running, false);
        other.Join();

        string file = Directory.GetFiles(Path.Combine(Documents, "BrareTorStatistics"), prefix + "LOJA1_log_*.csv").Single();
        // The last field of each file line, which is the event text.
        var sent = new HashSet<string>(File.ReadLines(file).Select(line => line.Substring(line.LastIndexOf(';') + 1)));
        string lastSendLog = Rows("SELECT LastSendLog FROM UX_BrareTorConf").Single()[0];
        // Each row from the other thread must be in the uploaded file or stamped no earlier than
        // the new LastSendLog, so the next log file takes it; none may fall between.
        Assert.All(Rows("SELECT event, timestamp FROM UX_BrareTorLog WHERE appName = 'other'"), row => Assert.True(sent.Contains(row[0]) || string.CompareOrdinal(row[1], lastSendLog) >= 0, row[0] + " at " + row[1]));
    }

    [Fact]
    public void UpdateCheckReadsUpdateInfoAndLogsThatThereIsNoNewerVersion()
    {
        Prepare(Today.AddDays(-1));
        Start();

        // Prepare cleared the requests of its own start, so this is the tested start's check
        // alone.
        Assert.Equal(new[] { "/update.info" }, updateRequests);
        Assert.Contains("Actualização do programa: não existem actualizações.", Events());
    }

    [Fact]
    public void UpdateCheckWaitsWhileNextUpdateCheckIsAhead()
    {
        Prepare(Today.AddDays(-1));
        // A check due only tomorrow, so the start must leave the server alone.
        Execute("UPDATE UX_BrareTorConf SET NextUpdateCheck = @p0", DateTime.Now.AddDays(1).ToString(Stamp));
        Start();

        Assert.Empty(updateRequests);
        Assert.DoesNotContain("Actualização do programa: não existem actualizações.", Events());
    }

    [Fact]
    public void StartDeletesCsvFilesOver90DaysInBothFolders()
    {
        Prepare(Today.AddDays(-1));
        var files = new Dictionary<string, bool>();
        foreach (string csvFolder in new[] { "BrareTorStatistics", "MidSidStatistics" })
        {
            Directory.CreateDirectory(Path.Combine(Documents, csvFolder));
            foreach (int age in new[] { 100, 10 })
            {
                string file = Path.Combine(Documents, csvFolder, prefix + age + ".csv");
                File.WriteAllText(file, "");
                File.SetLastWriteTime(file, DateTime.Now.AddDays(-age));
                // True for files that must survive: only those younger than 90 days.
                files[file] = age < 90;
            }
        }
        Start();

        Assert.All(files, file => Assert.Equal(file.Value, File.Exists(file.Key)));
    }

    [Fact]
    public void HostsOnDisposeReachesTheAddOnWhichStopsListening()
    {
        MyApp.StatisticsSFTPPort = FreePort();
        Start();
        // A field-like event is backed by a private field of the same name, whose null value means
        // no handler is attached.
        FieldInfo onDispose = typeof(ExtenderSystemEvents).GetField("OnDispose", BindingFlags.NonPublic | BindingFlags.Instance);
        Assert.NotNull(onDispose.GetValue(events));

        events.RaiseOnDispose();

        Assert.Null(onDispose.GetValue(events));
    }

    [Fact]
    public void FailedUploadIsLoggedKeepsThePeriodAndStampsNoSuccess()
    {
        Prepare(Today.AddDays(-3));
        // No SFTP server listens on this port.
        MyApp.StatisticsSFTPPort = FreePort();
        Start();

        Assert.Contains(Events(), e => e.StartsWith("ERRO: Não foi possível enviar o ficheiro para o servidor SFTP"));
        // The day two back is written locally although its upload failed, and the run stops there:
        // the file for the day one back is never written.
        Assert.True(File.Exists(Path.Combine(Documents, "BrareTorStatistics", SalesFile(Today.AddDays(-2)))));
        Assert.False(File.Exists(Path.Combine(Documents, "BrareTorStatistics", SalesFile(Today.AddDays(-1)))));
        // The period stays three days back and LastSendSuccess stays NULL, which IFNULL reads as
        // empty.
        Assert.Equal(new[] { Today.AddDays(-3).Day.ToString(), "" }, Rows("SELECT LastSentDay, IFNULL(LastSendSuccess, '') FROM UX_BrareTorConf").Single());
    }

    [Fact]
    public void UploadsGoOnlyToAServerWithTheSetHostKey()
    {
        Prepare(Today.AddDays(-2));
        // A host key the server doesn't have, so each upload must be refused.
        MyApp.StatisticsSFTPHostKey = new string('A', 43);
        Start();

        Assert.Equal(3, Events().Count(e => e.StartsWith("ERRO: Não foi possível enviar o ficheiro")));
        using (SftpClient client = Sftp())
        {
            Assert.DoesNotContain(client.ListDirectory(Setting("SFTP_PATH")), file => file.Name.StartsWith(prefix));
        }
        // The period stays where Prepare set it.
        Assert.Equal(Today.AddDays(-2).Day.ToString(), Rows("SELECT LastSentDay FROM UX_BrareTorConf").Single()[0]);
    }

    [Fact]
    public void FailedQueryIsLoggedAndWritesNoFile()
    {
        Prepare(Today.AddDays(-2));
        // With Family gone, both the sales query and the stock query fail.
        Execute("DROP TABLE Family");
        Start();

        // Day, month and year unpadded and joined by slashes, as the log message gives them.
        string day = Today.AddDays(-1).Day + "/" + Today.AddDays(-1).Month + "/" + Today.AddDays(-1).Year;
        Assert.Contains(Events(), e => e.StartsWith("Ocorreu um erro na obtenção da informação referente a " + day + ": "));
        Assert.Contains(Events(), e => e.StartsWith("Ocorreu um erro na obtenção do stock: "));
        // LOJA1_s* matches both the sales and the stock file names.
        Assert.Empty(Directory.GetFiles(Path.Combine(Documents, "BrareTorStatistics"), prefix + "LOJA1_s*"));
        Assert.Equal(Today.AddDays(-2).Day.ToString(), Rows("SELECT LastSentDay FROM UX_BrareTorConf").Single()[0]);
    }

    public void Dispose()
    {
        updateServer.Close();
        foreach (string csvFolder in new[] { "BrareTorStatistics", "MidSidStatistics" })
        {
            string path = Path.Combine(Documents, csvFolder);
            // Only files carrying this instance's prefix go; the folders may hold others.
            foreach (string file in Directory.Exists(path) ? Directory.GetFiles(path, prefix + "*") : new string[0])
            {
                File.Delete(file);
            }
        }
        // Connects to the real server, so cleanup needs the SFTP settings and a reachable server.
        using (SftpClient client = Sftp())
        {
            foreach (var file in client.ListDirectory(Setting("SFTP_PATH")).Where(file => file.Name.StartsWith(prefix)))
            {
                client.DeleteFile(file.FullName);
            }
        }
        Directory.Delete(folder, true);
    }

    /// <summary>
    /// A new Extender and event source as the host makes them; the tests read the add-on's database
    /// rows, files and uploads as soon as Start returns.
    /// </summary>
    private void Start()
    {
        var extender = new Extender();
        extender.Initialize("");
        events = new ExtenderSystemEvents();
        extender.SetExtenderSystemEventHandler(events);
    }

    /// <summary>
    /// A first start, with the SFTP server out of reach, lets the add-on create its tables; then the
    /// company gets its items and the add-on its customer and last sent day.
    /// </summary>
    private void Prepare(DateTime lastSent)
    {
        // Keeps the test's port and swaps in one where nothing listens, so the first start uploads
        // nothing; the port is restored before the tested start.
        int port = MyApp.StatisticsSFTPPort;
        MyApp.StatisticsSFTPPort = FreePort();
        Start();
        MyApp.StatisticsSFTPPort = port;
        Execute("UPDATE UX_BrareTorConf SET CustomerID = 'LOJA1', LastSentYear = @p0, LastSentMonth = @p1, LastSentDay = @p2", lastSent.Year, lastSent.Month, lastSent.Day);
        // Empties the first start's log so Events gives the tested start's rows only.
        Execute("DELETE FROM UX_BrareTorLog");
        // P1 has stock 10 and P2 stock 0, while S1 is ItemType 1; FS adds, NC subtracts, and OR
        // has UpdateSalesReport 0.
        Execute("INSERT INTO Family VALUES (1, 'Padaria');" +
            "INSERT INTO Item VALUES ('P1', '5601', 0, 1, 10, 'UN'), ('P2', '5602', 0, 1, 0, 'KG'), ('S1', '5603', 1, 1, 3, 'UN');" +
            "INSERT INTO ItemNames VALUES ('P1', 'PTG', 'Pão; caseiro'), ('P2', 'PTG', 'Bolo rei'), ('S1', 'PTG', 'Entrega');" +
            "INSERT INTO Documents VALUES ('FS', '+', 1), ('NC', '-', 1), ('OR', '+', 0);");
        // Removes files the first start wrote, so later asserts see only the tested start's.
        foreach (string file in Directory.GetFiles(Path.Combine(Documents, "BrareTorStatistics"), prefix + "*"))
        {
            File.Delete(file);
        }
        // The first start's update check is forgotten.
        updateRequests.Clear();
    }

    private void Sell(string document, string item, double quantity, DateTime day, string description)
    {
        // The quantity fills both Quantity and TotalTaxIncludedAmount; noon keeps the sale well
        // inside its day.
        Execute("INSERT INTO SaleTransactionDetails VALUES (@p0, @p1, 0, @p2, @p3, @p3, 'UN', @p4)", document, item, description, quantity, day.AddHours(12).ToString(Stamp));
    }

    private string SalesFile(DateTime day)
    {
        // Day and month unpadded: day 5 of month 3 gives a name ending _3_5.csv.
        return prefix + "LOJA1_sales_" + day.Year + "_" + day.Month + "_" + day.Day + ".csv";
    }

    private static string Day(DateTime day)
    {
        return day.Year + ";" + day.Month + ";" + day.Day + ";";
    }

    /// <summary>
    /// The lines of a CSV file the add-on wrote, after checking that the server got the same file.
    /// </summary>
    private string[] Uploaded(string name, string csvFolder = "BrareTorStatistics")
    {
        string local = File.ReadAllText(Path.Combine(Documents, csvFolder, name));
        using (SftpClient client = Sftp())
        {
            // Whole contents must match, so a partial upload fails the test.
            Assert.Equal(local, client.ReadAllText(Setting("SFTP_PATH") + "/" + name));
        }
        // Split on Environment.NewLine, dropping empty entries, so a trailing newline adds no
        // line.
        return local.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
    }

    private List<string> Events()
    {
        return Rows("SELECT event FROM UX_BrareTorLog").Select(r => r[0]).ToList();
    }

    private void Execute(string sql, params object[] values)
    {
        using (var connection = new SqliteConnection(connectionString))
        using (var command = new SqliteCommand(sql, connection))
        {
            connection.Open();
            for (int i = 0; i < values.Length; i++)
            {
                command.Parameters.AddWithValue("@p" + i, values[i]);
            }
            command.ExecuteNonQuery();
        }
    }

    private List<string[]> Rows(string sql)
    {
        var rows = new List<string[]>();
        using (var connection = new SqliteConnection(connectionString))
        using (var command = new SqliteCommand(sql, connection))
        {
            connection.Open();
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // DateTime values become Stamp text and all others invariant-culture text,
                    // with NULL as empty.
                    rows.Add(Enumerable.Range(0, reader.FieldCount).Select(i => reader.GetValue(i) is DateTime time ? time.ToString(Stamp) : Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture)).ToArray());
                }
            }
        }
        return rows;
    }

    private void ServeUpdateInfo(IAsyncResult result)
    {
        HttpListenerContext context;
        try
        {
            // Throws once Dispose closes the listener; the callback then ends without re-arming.
            context = updateServer.EndGetContext(result);
        }
        catch (Exception)
        {
            return;
        }
        lock (updateRequests)
        {
            updateRequests.Add(context.Request.Url.AbsolutePath);
        }
        // INI text with a [SylaRex] section whose version equals the add-on's own, so the update
        // check finds nothing newer.
        byte[] body = Encoding.ASCII.GetBytes("[SylaRex]\r\nversion=" + VersionText + "\r\n");
        context.Response.OutputStream.Write(body, 0, body.Length);
        context.Response.Close();
        // Waits for the next request.
        updateServer.BeginGetContext(ServeUpdateInfo, null);
    }

    private static SftpClient Sftp()
    {
        var client = new SftpClient(Setting("SFTP_HOST"), int.Parse(Setting("SFTP_PORT")), Setting("SFTP_USER"), Setting("SFTP_PASS"));
        client.Connect();
        return client;
    }

    private static string Setting(string name)
    {
        return Environment.GetEnvironmentVariable(name) ?? throw new InvalidOperationException(name + " is not set: run the tests as the README says.");
    }

    private static int FreePort()
    {
        // Port 0 lets the system pick a free port, which is released at once, so nothing listens
        // there afterwards.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    private static DateTime Now()
    {
        // One second earlier than now, a margin for stamps written in whole seconds.
        return DateTime.Now.AddSeconds(-1);
    }
}
