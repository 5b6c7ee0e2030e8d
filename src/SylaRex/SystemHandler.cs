using System;
using System.Windows.Forms;
using S50cData22;
using S50cBL22;
using S50cSys22;
using Sage50c.API;
using ADODB;
using Newtonsoft.Json.Linq;
using Renci.SshNet;
using System.Linq;

namespace SylaRex
{
    internal partial class SystemHandler : IDisposable
    {
        private S50cBL22.ExtenderSystemEvents myEvents = null;

        public SystemHandler()
        {
        }

        /// <summary>
        /// Keeps the host's events, so that the host's dispose reaches Dispose, and runs the
        /// start-up sequence: settings, update check, the pending days' exports, stock and log,
        /// then saves the settings and deletes old CSV files.
        /// </summary>
        public void SetExtenderSystemEventHandler(S50cBL22.ExtenderSystemEvents EventHandler)
        {
            myEvents = EventHandler;
            myEvents.OnDispose += Dispose;

            GetConfFromDB();
            MyApp.CheckForUpdates();
            MyApp.LastSendTry = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            // Every day after the last one sent, through yesterday, oldest first. The period
            // advances only past what was sent, so the next start retries the day that failed.
            bool success = true;
            DateTime day = new DateTime(int.Parse(MyApp.LastSentYear), int.Parse(MyApp.LastSentMonth), int.Parse(MyApp.LastSentDay)).AddDays(1);
            for (; success && day < DateTime.Today; day = day.AddDays(1))
            {
                success = ExportSalesReport(day.Day, day.Month, day.Year) && (day.AddDays(1).Day != 1 || ExportMonthlySalesReport(day.Month, day.Year));
                if (success)
                {
                    MyApp.LastSentYear = day.ToString("yyyy");
                    MyApp.LastSentMonth = day.ToString("MM");
                    MyApp.LastSentDay = day.ToString("dd");
                }
            }
            success = ExportStockReport() && success;
            success = ExportLog() && success;
            if (success)
            {
                MyApp.LastSendSuccess = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }
            SaveConfToDB();

            // Same retention as the log events.
            string documents = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            MyApp.DeleteOldFiles(documents + "\\BrareTorStatistics\\", 90);
            MyApp.DeleteOldFiles(documents + "\\MidSidStatistics\\", 90);
        }

        /// <summary>
        /// Called when the host disposes the add-on: stops listening to the host's events.
        /// </summary>
        public void Dispose()
        {
            if (myEvents != null)
            {
                myEvents.OnDispose -= Dispose;
                myEvents = null;
            }
        }

        /// <summary>
        /// Exports log rows recorded since MyApp.LastSendLog to a CSV, uploads it over SFTP and
        /// then stamps the time of its query. Returns false on the first failing step, and the
        /// stamp is written only after a successful upload.
        /// </summary>
        private bool ExportLog()
        {
            var mainProvider = APIEngine.DataManager.MainProvider;

            var recordset = mainProvider.Execute("SELECT DBVersion from ConfDBVersion");

            // The '>=' on LastSendLog keeps rows whose timestamp equals the previous send, so
            // those rows can appear in two consecutive files. Single quotes are doubled so the
            // value cannot end the SQL literal.
            string sql = 
                "SELECT timestamp, appName, userName, event " +
                "FROM UX_BrareTorLog " +
                "WHERE timestamp >= '" + ("" + MyApp.LastSendLog).Replace("'", "''") +
                "' ORDER BY timestamp DESC";

            // On failure the method stops before creating any folder or file. The database time
            // is taken before the query, to become the new LastSendLog.
            string sentUntil;
            try
            {
                recordset = mainProvider.Execute("SELECT CONVERT(varchar, CURRENT_TIMESTAMP, 120) AS sentUntil");
                sentUntil = recordset.Fields["sentUntil"].Value.ToString();
                recordset.Close();
                recordset = mainProvider.Execute(sql);
            }
            catch (Exception err)
            {
                MyApp.WriteEventToLog("Ocorreu um erro na obtenção do log: " + err.Message);
                return false;
            }

            // Exportar (escrever) log para ficheiro csv:
            string statsFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\BrareTorStatistics\\";
            if (!System.IO.Directory.Exists(statsFolder))
            {
                try
                { 
                    System.IO.Directory.CreateDirectory(statsFolder);
                }
                catch (Exception err)
                {
                    MyApp.WriteEventToLog("Não foi possível criar a pasta " + statsFolder + ": " + err.Message);
                    MessageBox.Show("Não foi possível criar a pasta " + statsFolder + ": " + err.Message, "SylaRex");
                    return false;
                }
            }

            // The file name carries the fiscal number, the customer ID and the time to the second,
            // e.g. ..._log_20240131235959.csv. Two exports within the same second would produce
            // the same name and overwrite each other.
            string filename = APIEngine.SystemSettings.License.Company.FiscalNumber + "_" + MyApp.CustomerID + "_log_" + System.DateTime.Now.ToString("yyyyMMddHHmmss") + ".csv";

            System.IO.StreamWriter swTextFile = null;

            try
            {
                // The false argument overwrites any existing file of the same name.
                swTextFile = new System.IO.StreamWriter(statsFolder + filename, false);
            }
            catch (Exception err)
            {
                MyApp.WriteEventToLog("Não foi possível criar o ficheiro local " + statsFolder + filename + ": " + err.Message);
                MessageBox.Show("Não foi possível criar o ficheiro local " + statsFolder + filename + ": " + err.Message, "SylaRex");
                return false;
            }

            swTextFile.WriteLine("timestamp;appName;userName;event");

            string timestamp = "";
            string appName = "";
            string userName = "";
            string eventText = "";

            // The query orders rows newest first, so the CSV follows that order.
            while (!recordset.EOF)
            {
                timestamp = recordset.Fields["timestamp"].Value.ToString();
                appName = recordset.Fields["appName"].Value.ToString();
                userName = recordset.Fields["userName"].Value.ToString();
                eventText = recordset.Fields["event"].Value.ToString();

                // Quebras de linha são substituídas por espaços, pois no ficheiro do MSTR são separadores de conjuntos de campos 
                eventText = System.Text.RegularExpressions.Regex.Replace(eventText, @"[\r\n]+", " ");
                
                swTextFile.WriteLine(timestamp + ";" + appName + ";" + userName + ";" + eventText.Replace(";", ","));  // Convertem-se quaisquer ";" do evento para "," por forma a não haver duplicação de separadores no resultado do ficheiro
                recordset.MoveNext();
            }

            // The writer must be closed before the upload reopens the same path. Otherwise
            // unflushed rows would be missing from the file that is sent.
            swTextFile.Close();

            // Enviar log por SFTP
            using (var sftp = new SftpClient(MyApp.StatisticsServer, MyApp.StatisticsSFTPPort, MyApp.StatisticsSFTPUser, MyApp.StatisticsSFTPPass))
            {
                try
                {
                    sftp.HostKeyReceived += (sender, e) => e.CanTrust = e.FingerPrintSHA256 == MyApp.StatisticsSFTPHostKey;
                    sftp.Connect();
                    sftp.ChangeDirectory(MyApp.StatisticsPath);
                    using (var localFile = new System.IO.FileStream(statsFolder + filename, System.IO.FileMode.Open))
                    {
                        sftp.BufferSize = 4 * 1024;
                        // The remote file keeps the local name, so a later send never overwrites
                        // an earlier one.
                        sftp.UploadFile(localFile, filename);
                    }
                    sftp.Disconnect();
                }
                catch (Exception err)
                {
                    MyApp.WriteEventToLog("ERRO: Não foi possível enviar o ficheiro de log para o servidor SFTP: " + err.Message + ".");
                    return false;
                }
            }

            // The database time taken before the query sets the new LastSendLog, so the next export
            // starts from the server's time rather than this machine's, and holds the rows logged
            // while this file was written and uploaded.
            sql = "UPDATE dbo.UX_BrareTorConf SET LastSendLog = '" + sentUntil + "' WHERE confID = 1;";
            try
            {
                recordset = mainProvider.Execute(sql);
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message, MyApp.assemblyName);
                return false;
            }

            MyApp.WriteEventToLog("Ficheiro " + statsFolder + filename + " exportado com sucesso.");

            return true;
        }
    }
}
