/*
 * Exports one day's net sales per item from the Sage 50c database to a semicolon-separated CSV in
 * the user's Documents folder, then uploads that file over SFTP. The steps run in a fixed order:
 * query, folder creation, file writing, closing the writer, then upload. Each handled failure is
 * logged and returns false at once, so later steps never run. A true result means the file was
 * both written locally and uploaded.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Text.RegularExpressions;
using RestSharp;
using Newtonsoft.Json;
using Sage50c.API;
using S50cData22;
using ADODB;
using Renci.SshNet;
using Renci.SshNet.Common;

namespace SylaRex
{
  partial class SystemHandler : IDisposable
  {
    private bool ExportSalesReport(int exportDay, int exportMonth, int exportYear)
    {
      // An impossible combination such as day 31 of month 4 throws here, before anything is
      // logged.
      DateTime exportDate = new DateTime(exportYear, exportMonth, exportDay);

      // The same provider runs both queries. The ref counters are shared between the two calls.
      S50cData22.DataProvider dp = Sage50c.API.APIEngine.DataManager.MainProvider;
      int recordsAffected = 0;
      int options = -1;
      string versionQuery = "SELECT DBVersion from ConfDBVersion";
      dynamic version = dp.Execute(versionQuery, ref recordsAffected, ref options);

      // Documents with sign '-' subtract quantity and amount, so returns net against sales; an
      // item sold 3 and returned 1 exports Quantity 2. The customer ID is embedded with quotes
      // doubled, and the day window runs from 00:00:00 of exportDate to 00:00:00 of the next day.
      string querysource = "SELECT COUNT(SaleTransactionDetails.ItemID) as TicketCounter, SaleTransactionDetails.ItemID as ItemID, Item.BarCode as BarCode, CAST(SaleTransactionDetails.Description AS NVARCHAR(256)) as Description, SUM(IIF(Documents.SignSalesReport = '+', SaleTransactionDetails.Quantity, SaleTransactionDetails.Quantity * -1)) as Quantity, SUM(IIF(Documents.SignSalesReport = '+', SaleTransactionDetails.TotalTaxIncludedAmount, SaleTransactionDetails.TotalTaxIncludedAmount * -1)) as TotalTaxIncludedAmount, SaleTransactionDetails.UnitOfSaleID as UnitOfSaleID, '" + Convert.ToString(MyApp.CustomerID).Replace("'", "''") + "' as PointOfSaleID, Item.PhysicalQty as StockQty, CURRENT_TIMESTAMP as StockDate, CAST(Family.FullPath AS NVARCHAR(256)) as FamilyPath FROM SaleTransactionDetails LEFT JOIN Item ON SaleTransactionDetails.ItemID = Item.ItemID LEFT JOIN Documents on Documents.TransDocumentID = SaleTransactionDetails.TransDocument LEFT JOIN Family on Family.FamilyID = Item.FamilyID WHERE Documents.UpdateSalesReport = 1 AND SaleTransactionDetails.ItemType = 0 AND SaleTransactionDetails.CreateDate >= '" + exportDate.ToString("yyyy-MM-dd") + " 00:00:00' AND SaleTransactionDetails.CreateDate < '" + exportDate.AddDays(1).ToString("yyyy-MM-dd") + " 00:00:00' GROUP BY SaleTransactionDetails.ItemID, Item.BarCode, CAST(SaleTransactionDetails.Description AS NVARCHAR(256)), SaleTransactionDetails.UnitOfSaleID, Item.PhysicalQty, CAST(Family.FullPath AS NVARCHAR(256)) ORDER BY SaleTransactionDetails.ItemID ASC";

      dynamic resultado = null;
      try
      {
        // Reset because the earlier Execute received both counters by ref and may have changed
        // them.
        recordsAffected = 0;
        options = -1;
        resultado = dp.Execute(querysource, ref recordsAffected, ref options);
      }
      catch (Exception ex)
      {
        // The date is logged as day/month/year with no zero padding.
        MyApp.WriteEventToLog("Ocorreu um erro na obtenção da informação referente a " + exportDay.ToString() + "/" + exportMonth.ToString() + "/" + exportYear.ToString() + ": " + ex.Message);
        return false;
      }

      // Criar diretoria caso não exista
      string statisticsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\BrareTorStatistics\\";
      // The path always ends in a backslash, so the file name is appended directly at 68 and 111.
      if (!Directory.Exists(statisticsPath))
      {
        try
        {
          Directory.CreateDirectory(statisticsPath);
        }
        catch (Exception ex)
        {
          MyApp.WriteEventToLog("Não foi possível criar a pasta " + statisticsPath + ": " + ex.Message);
          MessageBox.Show("Não foi possível criar a pasta " + statisticsPath + ": " + ex.Message, "SylaRex");
          return false;
        }
      }

      // Month and day are not zero-padded, so day 5 of month 3 produces a name ending in _3_5.csv.
      // Exporting the same day again reuses the same name.
      string exportedName = Sage50c.API.APIEngine.SystemSettings.License.Company.FiscalNumber.ToString() + "_" + MyApp.CustomerID + "_sales_" + exportYear.ToString() + "_" + exportMonth.ToString() + "_" + exportDay.ToString() + ".csv";

      // Criar ficheiro
      System.IO.StreamWriter ficheiroTexto = null;
      try
      {
        // Passing false overwrites any earlier export for the same day instead of appending to it.
        ficheiroTexto = new StreamWriter(statisticsPath + exportedName, false);
      }
      catch (Exception ex)
      {
        MyApp.WriteEventToLog("Não foi possível criar o ficheiro local " + statisticsPath + exportedName + ": " + ex.Message);
        MessageBox.Show("Não foi possível criar o ficheiro local " + statisticsPath + exportedName + ": " + ex.Message, "SylaRex");
        return false;
      }

      // Cabeçalho
      ficheiroTexto.WriteLine("ExportYear;ExportMonth;ExportDay;CustomerID;TicketCounter;ItemID;BarCode;Description;Quantity;TotalTaxIncludedAmount;UnitOfSaleID;Family;StockQty;StockDate");

      // Dados
      string itemDescription = "";
      string itemBarCode = "";
      string itemID = "";
      string itemFamily = "";
      // The result is a recordset walked with EOF and MoveNext. If the query returns no rows, the
      // loop is skipped and a header-only file is still written and uploaded.
      while (!resultado.EOF)
      {
        itemDescription = resultado.Fields["Description"].Value.ToString();
        // Line breaks are collapsed to spaces so that one item always occupies exactly one CSV
        // line.
        itemDescription = Regex.Replace(itemDescription, @"[\r\n]+", " "); //Remoção de quebras de linha
        itemBarCode = resultado.Fields["BarCode"].Value.ToString();
        itemBarCode = Regex.Replace(itemBarCode, @"[\r\n]+", " "); //Remoção de quebras de linha
        itemID = resultado.Fields["ItemID"].Value.ToString();
        itemFamily = resultado.Fields["FamilyPath"].Value.ToString();
        itemFamily = Regex.Replace(itemFamily, @"[\r\n]+", " "); //Remoção de quebras de linha
        // Fields are joined with ';' and no quoting, so ItemID, barcode, description and family
        // path have ';' swapped for ','. StockDate is reparsed and rewritten as yyyy-MM-dd HH:mm:ss.
        ficheiroTexto.WriteLine(exportYear.ToString() + ";" + exportMonth.ToString() + ";" + exportDay.ToString() + ";" + MyApp.CustomerID + ";" + resultado.Fields["TicketCounter"].Value.ToString() + ";" + itemID.Replace(";",",") + ";" + itemBarCode.Replace(";", ",") + ";" + itemDescription.Replace(";", ",") + ";" + resultado.Fields["Quantity"].Value.ToString() + ";" + resultado.Fields["TotalTaxIncludedAmount"].Value.ToString() + ";" + resultado.Fields["UnitOfSaleID"].Value.ToString() + ";" + itemFamily.Replace(";", ",") + ";" + resultado.Fields["StockQty"].Value.ToString() + ";" + DateTime.Parse(resultado.Fields["StockDate"].Value.ToString()).ToString("yyyy-MM-dd HH:mm:ss"));
        resultado.MoveNext();
      }
      // Closing flushes the writer and releases the file, which must happen before it is reopened
      // for upload at 111.
      ficheiroTexto.Close();

      // This success message refers only to the local file. The upload can still fail afterwards.
      MyApp.WriteEventToLog("Ficheiro " + statisticsPath + exportedName + " exportado com sucesso.");

      // Enviar o ficheiro para o servidor
      using (var client = new SftpClient(MyApp.StatisticsServer, MyApp.StatisticsSFTPPort, MyApp.StatisticsSFTPUser, MyApp.StatisticsSFTPPass))
      {
        try
        {
          // The handler must be attached before Connect. The server is trusted only if its SHA-256
          // fingerprint equals the configured value; otherwise Connect throws and the catch below
          // returns false.
          client.HostKeyReceived += (sender, e) => e.CanTrust = e.FingerPrintSHA256 == MyApp.StatisticsSFTPHostKey;
          client.Connect();
          // After changing to the configured remote folder, the upload can use the bare file name.
          client.ChangeDirectory(MyApp.StatisticsPath);
          using (var fileStream = new FileStream(statisticsPath + exportedName, FileMode.Open))
          {
            // Transfer chunk size of 4 × 1024 = 4096 bytes.
            client.BufferSize = 4 * 1024;
            client.UploadFile(fileStream, exportedName);
          }
          client.Disconnect();
        }
        catch (Exception ex)
        {
          MyApp.WriteEventToLog("ERRO: Não foi possível enviar o ficheiro para o servidor SFTP: " + ex.Message + ".");
          // On upload failure the local CSV remains in place. A later export of the same day
          // overwrites it and retries the upload.
          return false;
        }
      }

      // Reached only when every step, including the upload, completed.
      return true;
    }
  }
}
