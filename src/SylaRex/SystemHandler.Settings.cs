/*
 * Prepares the add-on's own tables and loads its settings, and writes those settings back later.
 * GetConfFromDB creates the settings table and the log table if they are missing, adds any missing
 * columns, and edits the add-on entries in ConfGeneric. It then deletes old log rows and copies
 * the single settings row into static fields on MyApp, filling in a default send period when none
 * is stored. SaveConfToDB writes those MyApp fields back to the same row, so the first method has
 * to run before the second. Both methods send SQL text through the host's main data provider.
 */
namespace SylaRex
{
    using System;
    using System.Linq;
    using Sage50c.API;
    using S50cData22;
    using ADODB;
    using System.Windows.Forms;
    using System.Reflection;

    partial class SystemHandler: IDisposable
    {
        //GetConfFromDB - SQL a utilizar para buscar configurações SylaRex

        private void GetConfFromDB()
        {
            // The same main provider runs every statement below, in the order written, because
            // each later statement depends on the tables and columns made by the earlier ones.
            DataProvider prov = APIEngine.DataManager.MainProvider;
            Recordset rec;
            // get DB version to confirm we deal the correct structure
            string sqlConf = "SELECT DBVersion from ConfDBVersion";
            int recordsAffected, options;

            recordsAffected = 0;
            options = -1;
            // This query has no try block, so a failure here leaves the method by an exception
            // before any table is created.
            rec = prov.Execute(sqlConf, ref recordsAffected, ref options);
            rec.Close();

            // The table is created together with exactly one row, ConfID 1. Every later read and
            // write in this file targets confID = 1, so that row must exist. The text columns
            // start as empty strings, and the period columns start as NULL.
            string sqlConfUpdate = "IF OBJECT_ID(N'dbo.UX_BrareTorConf', N'U') IS NULL " +
                "BEGIN " +
                    "  CREATE TABLE [dbo].[UX_BrareTorConf]( " +
                    "[ConfID][int] NOT NULL, " +
                    "[LastSendSuccess] [datetime] NULL, " +
                    "[LastSendTry][datetime] NULL, " +
                    "[SFTPUser][varchar] (32) NOT NULL, " +
                    "[SFTPPass] [varchar] (32) NOT NULL, " +
                    "[CustomerID] [varchar] (32) NOT NULL, " +
                    "[LastSentYear][int] NULL, " +
                    "[LastSentMonth][int] NULL" +
                    ") ON[PRIMARY]; " +
                    "INSERT INTO dbo.UX_BrareTorConf (ConfID, LastSendSuccess, LastSendTry, SFTPUser, SFTPPass, CustomerID, LastSentYear, LastSentMonth) VALUES(1, NULL, NULL, '', '', '', NULL, NULL); " +
                "END;";
            try
            {
                recordsAffected = 0;
                options = -1;
                // On failure the message is shown and the method returns. Every later step is then
                // skipped, and the MyApp settings keep whatever values they already had.
                rec = prov.Execute(sqlConfUpdate, ref recordsAffected, ref options);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "BrareTorConf");
                return;
            }

            // Each column is added only when sys.columns does not list it, so the statement can
            // run on every start. An existing row gets NULL for LastSentDay, which the read loop
            // below replaces.
            string sqlConfPeriodo = "IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID('UX_BrareTorConf') AND name = 'LastSentDay') " +
                "BEGIN " +
                    "ALTER TABLE UX_BrareTorConf ADD LastSentDay INT NULL DEFAULT NULL " +
                "END;";
            try
            {
                recordsAffected = 0;
                options = -1;
                rec = prov.Execute(sqlConfPeriodo, ref recordsAffected, ref options);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "BrareTorConf");
                return;
            }

            // #addUpdateCheck 11052021
            string sqlConfAddUpdate = "IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID('UX_BrareTorConf') AND name = 'NextUpdateCheck') " +
                "BEGIN " +
                    "ALTER TABLE UX_BrareTorConf ADD NextUpdateCheck datetime NOT NULL DEFAULT CURRENT_TIMESTAMP " +
                "END;";
            try
            {
                recordsAffected = 0;
                options = -1;
                // Because the new column is NOT NULL with a default, SQL Server fills the existing
                // row with the time the column is added.
                rec = prov.Execute(sqlConfAddUpdate, ref recordsAffected, ref options);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "BrareTorConf");
                return;
            }

            // #addLR 29042024
            string sqlConflastSendLog = "IF NOT EXISTS (SELECT * FROM sys.columns WHERE object_id = OBJECT_ID('UX_BrareTorConf') AND name = 'LastSendLog') " +
                "BEGIN " +
                    "ALTER TABLE UX_BrareTorConf ADD LastSendLog datetime NOT NULL DEFAULT DATEADD(DAY, -90, CURRENT_TIMESTAMP) " +
                "END;";
            try
            {
                recordsAffected = 0;
                options = -1;
                // The default places the first log export 90 days back. This matches the 90-day
                // deletion of log rows further down.
                rec = prov.Execute(sqlConflastSendLog, ref recordsAffected, ref options);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "BrareTorConf");
                return;
            }

            string sqlConfLogAcoes = "IF OBJECT_ID(N'dbo.UX_BrareTorLog', N'U') IS NULL " +
                "BEGIN " +
                    "  CREATE TABLE [dbo].[UX_BrareTorLog]" +
                    "([timestamp][datetime] NOT NULL, " +
                    "[appName] [varchar] (64) NOT NULL, " +
                    "[userName] [varchar] (256) NOT NULL, " +
                    "[event] [text] NOT NULL) ON[PRIMARY]; " +
                "END;";
            try
            {
                recordsAffected = 0;
                options = -1;
                // The log table has no key. Its rows are removed only by the 90-day delete below.
                rec = prov.Execute(sqlConfLogAcoes, ref recordsAffected, ref options);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "BrareTorLog");
                return;
            }

            //corrigir linha de conf de add-ons #addConfggsa
            string sqlgetConfggsa = "UPDATE ConfGeneric SET SettingValue = STUFF(CONVERT(nvarchar(max), SettingValue), CHARINDEX('<Extensibility ExtendedApplicationName=\"LanmelorSync\" ExtendedExecutionFlags=\"', CONVERT(nvarchar(max), SettingValue)), LEN('<Extensibility ExtendedApplicationName=\"LanmelorSync\" ExtendedExecutionFlags=\"3\" ExtendedAssemblyClass=\"LanmelorSync\"/>'), '') WHERE SettingValue LIKE '%<Extensibility ExtendedApplicationName=\"LanmelorSync\" ExtendedExecutionFlags=\"[0-9]\" ExtendedAssemblyClass=\"LanmelorSync\"/>%';";
            try
            {
                recordsAffected = 0;
                options = -1;
                // STUFF starts at the position of the entry's prefix and removes as many
                // characters as the full entry has with a flag of 3. The LIKE pattern allows only
                // one digit as the flag, so that length covers the whole entry for any matching
                // flag, and the entry is replaced by nothing. A failure here is logged, and the
                // method carries on.
                rec = prov.Execute(sqlgetConfggsa, ref recordsAffected, ref options);
            }
            catch (Exception e)
            {
                MyApp.WriteEventToLog("Ocorreu um erro na inactivação do add-on LanmelorSync: " + e.Message);
                MessageBox.Show(e.Message, "SylaRex");
            }

            //#addBackoffice 27012021 - corrigir linha de conf de add-ons para correr no front-office e back-office
            string sqlUpdatefoboil = "UPDATE ConfGeneric SET SettingValue = STUFF(CONVERT(nvarchar(max), SettingValue), CHARINDEX('<Extensibility ExtendedApplicationName=\"SylaRex\" ExtendedExecutionFlags=\"', CONVERT(nvarchar(max), SettingValue)), LEN('<Extensibility ExtendedApplicationName=\"SylaRex\" ExtendedExecutionFlags=\"3\" ExtendedAssemblyClass=\"SylaRex\"/>'), '<Extensibility ExtendedApplicationName=\"SylaRex\" ExtendedExecutionFlags=\"3\" ExtendedAssemblyClass=\"SylaRex\"/>') WHERE SettingValue LIKE '%<Extensibility ExtendedApplicationName=\"SylaRex\" ExtendedExecutionFlags=\"%\" ExtendedAssemblyClass=\"SylaRex\"/>%';";

            try
            {
                recordsAffected = 0;
                options = -1;
                // The add-on's own entry is rewritten so that its flag reads 3, whatever the
                // earlier flag was. Like the statement above, a failure is logged and does not
                // stop the method.
                rec = prov.Execute(sqlUpdatefoboil, ref recordsAffected, ref options);
            }
            catch (Exception e)
            {
                MyApp.WriteEventToLog("Ocorreu um erro na reconfiguração do add-on SylaRex para correr no front-office e back-office: " + e.Message);
                MessageBox.Show(e.Message, "SylaRex");
            }

            Assembly assembly = Assembly.Load(MyApp.assemblyName);

            // Each version part is zero-padded, so Major 1, Minor 2 and Build 3 are logged as
            // v0001.02.03.
            MyApp.WriteEventToLog("SylaRex iniciado (v" + assembly.GetName().Version.Major.ToString("D4") + "." + assembly.GetName().Version.Minor.ToString("D2") + "." + assembly.GetName().Version.Build.ToString("D2") + ")");

            string sqlDeleteOldLogEvents = "DELETE FROM dbo.UX_BrareTorLog WHERE timestamp <= DATEADD(DAY,-90,CURRENT_TIMESTAMP);";
            try
            {
                recordsAffected = 0;
                options = -1;
                // Log rows more than 90 days old are removed on every start.
                rec = prov.Execute(sqlDeleteOldLogEvents, ref recordsAffected, ref options);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "BrareTorLog");
                return;
            }

            // Style 120 turns each datetime into text of the form yyyy-mm-dd hh:mi:ss. A NULL
            // column comes back as DBNull, and its ToString gives an empty string, which the
            // checks in the loop below test for.
            string sqlConfGet = "SELECT convert(varchar, LastSendSuccess, 120) as LastSendSuccess, convert(varchar, LastSendTry, 120) as LastSendTry, SFTPUser, SFTPPass, CustomerID, LastSentYear, LastSentMonth, LastSentDay, convert(varchar, NextUpdateCheck, 120) as NextUpdateCheck, convert(varchar, LastSendLog, 120) as LastSendLog FROM dbo.UX_BrareTorConf WHERE confID = 1";

            try
            {
                recordsAffected = 0;
                options = -1;
                rec = prov.Execute(sqlConfGet, ref recordsAffected, ref options);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "BrareTorConf");
                return;
            }

            //get previous Year's Month now
            DateTime LocalDateTime = DateTime.Today; // get local date to get today's month (and its value is 00:00:00)
            DateTime ThisMonth = new DateTime(LocalDateTime.Year, LocalDateTime.Month, 1);
            // The default period goes back two months from the first of the current month and then
            // two years. A date in March therefore gives January, two years earlier.
            DateTime PreviousMonth = ThisMonth.AddMonths(-2);
            DateTime PreviousYear = PreviousMonth.AddYears(-2);

            // Only the confID 1 row is expected. If no row comes back, the loop never runs, and
            // the MyApp fields keep their earlier values.
            while (rec.EOF == false)
            {
                MyApp.LastSendSuccess = rec.Fields["LastSendSuccess"].Value.ToString();
                MyApp.LastSendTry = rec.Fields["LastSendTry"].Value.ToString();
                MyApp.SFTPUser = rec.Fields["SFTPUser"].Value.ToString();
                MyApp.SFTPPass = rec.Fields["SFTPPass"].Value.ToString();
                MyApp.CustomerID = rec.Fields["CustomerID"].Value.ToString();
                MyApp.LastSentYear = rec.Fields["LastSentYear"].Value.ToString();
                MyApp.LastSentMonth = rec.Fields["LastSentMonth"].Value.ToString();
                MyApp.LastSentDay = rec.Fields["LastSentDay"].Value.ToString();

                //#addUpdateCheck 11052021
                MyApp.NextUpdateCheck = rec.Fields["NextUpdateCheck"].Value.ToString();

                //#addLR 29042024
                MyApp.LastSendLog = rec.Fields["LastSendLog"].Value.ToString();

                //se ausente valor em LastSentYear ou LastSentMonth, ficcionar data do primeiro update em 2 anos anteriores a dois meses antes do mês corrente # addPeriodUpdateWin 21012021
                if (MyApp.LastSentYear == "" || MyApp.LastSentMonth == "")
                {
                    // Both the year and the month are replaced together, even when only one of
                    // them is empty, so they always describe the same month.
                    MyApp.LastSentYear = PreviousYear.ToString("yyyy");
                    MyApp.LastSentMonth = PreviousYear.ToString("MM");
                }

                //se ausente valor na variável LastSentDay, ficcionar o último dia de LastSentMonth em LastSentYear # addPeriodUpdateWin2 21012021
                if (MyApp.LastSentDay == "")
                {
                    // The first of the following month minus one day gives the last day of the
                    // stored month. Month 02 in a non-leap year gives day 28. int.Parse throws if
                    // the stored year or month text is not numeric.
                    DateTime firstDay = new DateTime(int.Parse(MyApp.LastSentYear), int.Parse(MyApp.LastSentMonth), 1).AddMonths(1);
                    DateTime lastDay = firstDay.AddDays(-1);

                    MyApp.LastSentDay = lastDay.ToString("dd");
                }

                rec.MoveNext();
            }
            // The recordset from the settings query is closed here. Recordsets from the earlier
            // DDL steps were replaced without being read.
            rec.Close();
            rec = null;
        }

        // SaveConfToDB - SQL a utilizar para guardar as configurações SylaRex
        private void SaveConfToDB()
        {
            DataProvider prov = APIEngine.DataManager.MainProvider;
            Recordset rec;
            // get DB version to confirm we deal the correct structure
            string sqlConf = "SELECT DBVersion from ConfDBVersion";
            int recordsAffected, options;

            recordsAffected = 0;
            options = -1;
            // As in GetConfFromDB, this version query has no try block. An exception here stops
            // the save before the UPDATE runs.
            rec = prov.Execute(sqlConf, ref recordsAffected, ref options);
            rec.Close();

            // Every value is written as a quoted string with quotes doubled, except an unset send
            // time, which stays NULL. The numeric LastSent columns are left to SQL Server to
            // convert, so they must hold numeric text. NextUpdateCheck and LastSendLog are not
            // written here.
            string sqlConfUpdate = "UPDATE dbo.UX_BrareTorConf SET " +
                "LastSendSuccess = " + (MyApp.LastSendSuccess == "" ? "NULL" : "'" + EscapeSqlLiteral(MyApp.LastSendSuccess) + "'") + ", " +
                "LastSendTry = " + (MyApp.LastSendTry == "" ? "NULL" : "'" + EscapeSqlLiteral(MyApp.LastSendTry) + "'") + ", " +
                "SFTPUser = '" + EscapeSqlLiteral(MyApp.SFTPUser) + "', " +
                "SFTPPass = '" + EscapeSqlLiteral(MyApp.SFTPPass) + "', " +
                "CustomerID = '" + EscapeSqlLiteral(MyApp.CustomerID) + "', " +
                "LastSentYear = '" + EscapeSqlLiteral(MyApp.LastSentYear) + "', " +
                "LastSentMonth = '" + EscapeSqlLiteral(MyApp.LastSentMonth) + "', " +
                "LastSentDay = '" + EscapeSqlLiteral(MyApp.LastSentDay) + "' " +
                "WHERE confID = 1;";
            try
            {
                recordsAffected = 0;
                options = -1;
                // On failure the method shows the message and returns without closing the
                // recordset. The MyApp values stay in memory but are not stored.
                rec = prov.Execute(sqlConfUpdate, ref recordsAffected, ref options);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "BrareTorConf");
                return;
            }

            rec.Close();
            rec = null;
        }

        private static string EscapeSqlLiteral(string value)
        {
            // Doubling each single quote keeps the value inside its SQL string literal, so a'b is
            // written as 'a''b'. A null value becomes an empty literal.
            return value == null ? "" : value.Replace("'", "''");
        }

    }
}
