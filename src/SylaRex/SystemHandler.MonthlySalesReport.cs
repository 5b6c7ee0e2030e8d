/*
 * Exports one month of per-item sales from the point-of-sale SQL database to a semicolon-separated
 * CSV file in the user's documents folder, then uploads that file over SFTP to a statistics
 * server. The steps run in a fixed order: query, make sure the folder exists, write the file,
 * upload. A failure in any guarded step is logged in Portuguese and returns false. The local file
 * is named from the company fiscal number, customer ID, year and month, so exporting the same
 * month again overwrites it.
 */
using ADODB;
using Newtonsoft.Json;
using RestSharp;
using Sage50c;
using Sage50c.API;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;

namespace SylaRex
{
    partial class SystemHandler : IDisposable
    {
        /// <summary>
        /// Returns true only when the query, the CSV write and the upload all succeed; exportMonth
        /// must be 1 to 12, or the DateTime constructor throws before any try block.
        /// </summary>
        private bool ExportMonthlySalesReport(
            int exportMonth,
            int exportYear
        )
        {
            var firstDayOfMonth = new DateTime(exportYear, exportMonth, 1);
            // For a month of February 2024 this gives 2024-02-29, so the query window runs from
            // the 1st at 00:00:00 up to the day after the last day at 00:00:00.
            var lastDayOfMonth = firstDayOfMonth.AddMonths(1).AddDays(-1);

            // Query the SQL Server (Pastry) database for the monthly sales report
            var pastryMainDataProvider = APIEngine.DataManager.MainProvider;
            // The result is discarded, and because this call sits outside the try below, any
            // exception it raises leaves the method instead of returning false.
            _ = pastryMainDataProvider.Execute("SELECT DBVersion from ConfDBVersion", 0);
            // Rows are summed per item, barcode, description, unit and stock quantity; lines on
            // documents whose SignSalesReport is '+' add and all others subtract, so a sale of 5
            // and a return of 2 in the same month give Quantity 3, while TicketCounter counts both
            // lines as 2. Single quotes in CustomerID are doubled so the literal stays intact, and
            // the WHERE on Documents drops detail lines with no matching document.
            string getMonthlySalesReportQuery = "SELECT COUNT(SaleTransactionDetails.ItemID) as TicketCounter, " +
                "SaleTransactionDetails.ItemID as ItemID, " +
                "Item.BarCode as BarCode, " +
                "CAST(SaleTransactionDetails.Description AS NVARCHAR(256)) as Description, " +
                "SUM(IIF(Documents.SignSalesReport = '+', SaleTransactionDetails.Quantity, SaleTransactionDetails.Quantity * -1)) as Quantity, " +
                "SUM(IIF(Documents.SignSalesReport = '+', SaleTransactionDetails.TotalTaxIncludedAmount, SaleTransactionDetails.TotalTaxIncludedAmount * -1)) as TotalTaxIncludedAmount, " +
                "SaleTransactionDetails.UnitOfSaleID as UnitOfSaleID, " +
                "'" + ("" + MyApp.CustomerID).Replace("'", "''") +
                "' as PointOfSaleID, " +
                "Item.PhysicalQty as StockQty, " +
                "CURRENT_TIMESTAMP as StockDate " +
                "FROM SaleTransactionDetails " +
                "LEFT JOIN Item ON SaleTransactionDetails.ItemID = Item.ItemID " +
                "LEFT JOIN Documents on Documents.TransDocumentID = SaleTransactionDetails.TransDocument " +
                "WHERE Documents.UpdateSalesReport = 1 " +
                "AND SaleTransactionDetails.ItemType = 0 " +
                "AND SaleTransactionDetails.CreateDate >= '" + firstDayOfMonth.ToString("yyyy-MM-dd") +
                " 00:00:00' AND SaleTransactionDetails.CreateDate < '" + lastDayOfMonth.AddDays(1).ToString("yyyy-MM-dd") +
                " 00:00:00' " +
                "GROUP BY SaleTransactionDetails.ItemID, Item.BarCode, CAST(SaleTransactionDetails.Description AS NVARCHAR(256)), SaleTransactionDetails.UnitOfSaleID, Item.PhysicalQty " +
                "ORDER BY SaleTransactionDetails.ItemID ASC";
            Recordset monthlySalesReportRecordSet;
            try
            {
                // Failure here only logs, with no message box, unlike the folder and file steps
                // below.
                monthlySalesReportRecordSet = pastryMainDataProvider.Execute(getMonthlySalesReportQuery, 0);
            }
            catch (Exception Ex)
            {
                MyApp.WriteEventToLog("Ocorreu um erro na obtenção da informação referente a " + exportMonth.ToString() + "/" + exportYear.ToString() + ": " + Ex.Message);
                return (false);
            }

            // Make sure a local directory for the CSV files exists
            string CSVDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\MidSidStatistics\";
            // Creation is attempted only when the folder is missing; a creation error is both
            // logged and shown to the user.
            if (!Directory.Exists(CSVDirectory))
            {
                try
                {
                    Directory.CreateDirectory(CSVDirectory);
                }
                catch (Exception Ex2)
                {
                    MyApp.WriteEventToLog("Não foi possível criar a pasta " + CSVDirectory + ": " + Ex2.Message);
                    _ = MessageBox.Show("Não foi possível criar a pasta " + CSVDirectory + ": " + Ex2.Message, "SylaRex");
                    return (false);
                }
            }

            // Create a local CSV file for export
            string CSVFileName = APIEngine.SystemSettings.License.Company.FiscalNumber.ToString()
                + "_"
                + MyApp.CustomerID
                + "_"
                + exportYear.ToString()
                + "_"
                + exportMonth.ToString()
                + ".csv";
            StreamWriter CSVWriter = null;
            try
            {
                // The false argument truncates any earlier export of the same month instead of
                // appending to it.
                CSVWriter = new StreamWriter(CSVDirectory + CSVFileName, false);
            }
            catch (Exception Ex3)
            {
                MyApp.WriteEventToLog("Não foi possível criar o ficheiro local " + CSVDirectory + CSVFileName + ": " + Ex3.Message);
                _ = MessageBox.Show("Não foi possível criar o ficheiro local " + CSVDirectory + CSVFileName + ": " + Ex3.Message, "SylaRex");
                return (false);
            }

            // Write the CSV headers
            CSVWriter.WriteLine("ExportYear;ExportMonth;CustomerID;TicketCounter;ItemID;BarCode;Description;Quantity;TotalTaxIncludedAmount;UnitOfSaleID;StockQty;StockDate");

            // Write the data rows
            string cleanDescription = "";
            string cleanItemID = "";
            // An empty recordset still produces a valid file containing only the header line.
            while (!monthlySalesReportRecordSet.EOF)
            {
                // Remove all line breaks and carriage returns on the product description
                cleanDescription = monthlySalesReportRecordSet.Fields["Description"].Value.ToString();
                // Runs of CR and LF collapse to a single space, so "Bolo\r\nRei" becomes "Bolo
                // Rei" and each item stays on one CSV line.
                cleanDescription = Regex.Replace(cleanDescription, @"[\r\n]+", " ");
                // A NULL column, such as BarCode when no Item row matches, turns into an empty
                // field because DBNull converts to an empty string.
                cleanItemID = monthlySalesReportRecordSet.Fields["ItemID"].Value.ToString();
                // Semicolons in ItemID, BarCode and Description are turned into commas because ';'
                // is the field separator; the other fields are written as they come.
                CSVWriter.WriteLine(exportYear.ToString() + ";" + exportMonth.ToString() + ";" + MyApp.CustomerID + ";"
                    + monthlySalesReportRecordSet.Fields["TicketCounter"].Value.ToString() + ";"
                    + cleanItemID.Replace(";", ",") + ";"
                    + monthlySalesReportRecordSet.Fields["BarCode"].Value.ToString().Replace(";", ",") + ";"
                    + cleanDescription.Replace(";", ",") + ";"
                    + monthlySalesReportRecordSet.Fields["Quantity"].Value.ToString() + ";"
                    + monthlySalesReportRecordSet.Fields["TotalTaxIncludedAmount"].Value.ToString() + ";"
                    + monthlySalesReportRecordSet.Fields["UnitOfSaleID"].Value.ToString() + ";"
                    + monthlySalesReportRecordSet.Fields["StockQty"].Value.ToString() + ";"
                    + DateTime.Parse(monthlySalesReportRecordSet.Fields["StockDate"].Value.ToString()).ToString("yyyy-MM-dd HH:mm:ss")
                );
                // Without this the loop never reaches EOF and keeps writing the same row.
                monthlySalesReportRecordSet.MoveNext();
            }
            // Closing flushes the buffered rows and releases the file, which must happen before it
            // is reopened for upload below.
            CSVWriter.Close();
            MyApp.WriteEventToLog("Ficheiro " + CSVDirectory + CSVFileName + " exportado com sucesso.");

            // Send the local CSV file to the statistics server
            using (var sshClient = new Renci.SshNet.SftpClient(MyApp.StatisticsServer,
                    MyApp.StatisticsSFTPPort,
                    MyApp.StatisticsSFTPUser,
                    MyApp.StatisticsSFTPPass))
            {
                try
                {
                    // The handler has to be attached before Connect; the host is trusted only when
                    // its SHA-256 fingerprint equals the configured value, otherwise connecting
                    // fails and the catch returns false.
                    sshClient.HostKeyReceived += (sender, e) => e.CanTrust = e.FingerPrintSHA256 == MyApp.StatisticsSFTPHostKey;
                    sshClient.Connect();
                    // The remote directory must already exist; this call does not create it.
                    sshClient.ChangeDirectory(MyApp.StatisticsPath);
                    using (var fileStream = new System.IO.FileStream(CSVDirectory + CSVFileName, System.IO.FileMode.Open))
                    {
                        sshClient.BufferSize = 4 * 1024;
                        // The remote file takes the same name as the local one inside
                        // StatisticsPath, with data sent in 4 KiB chunks.
                        sshClient.UploadFile(fileStream, CSVFileName);
                    }
                    sshClient.Disconnect();
                }
                catch (Exception Ex4)
                {
                    MyApp.WriteEventToLog("ERRO: Não foi possível enviar o ficheiro para o servidor SFTP: " + Ex4.Message + ".");
                    // The local CSV stays on disk after a failed upload, so a later export of the
                    // same month rewrites and resends it.
                    return (false);
                }
            }
            return (true);
        }
    }
}
