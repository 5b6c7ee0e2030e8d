/*
 * Exports the current positive stock of ordinary items from the Sage 50c database into a
 * semicolon-delimited CSV, then uploads that file to a statistics server over SFTP. The steps run
 * in a fixed order: run the query, make sure the local folder exists, write the file, close it,
 * and then reopen it for upload. Every failure is logged and makes the method return false; folder
 * and file creation errors also show a message box.
 */
using ADODB;
using Newtonsoft.Json;
using RestSharp;
using Sage50c.API;
using S50cData22;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Renci.SshNet;
namespace SylaRex
{
  internal partial class SystemHandler : IDisposable
  {
    /// <summary>
    /// Returns true only when the query, the local file and the SFTP upload all succeed.
    /// </summary>
    private bool ExportStockReport()
    {
      DataProvider mainProvider = APIEngine.DataManager.MainProvider;
      int recordsAffected = 0;
      int options = -1;
      string versionQuery = "SELECT DBVersion from ConfDBVersion";
      Recordset recordset = mainProvider.Execute(versionQuery, ref recordsAffected, ref options);
      // CustomerID goes into the SQL as a literal with its single quotes doubled. Only items with
      // ItemType 0 and PhysicalQty above zero are selected, with descriptions in language 'PTG',
      // sorted by ItemID.
      string stockQuery = "SELECT Item.ItemID as ItemID, Item.BarCode as BarCode, CAST(ItemNames.Description AS NVARCHAR(256)) as Description, '" + (MyApp.CustomerID ?? string.Empty).Replace("'", "''") + "' as PointOfSaleID, Item.PhysicalQty as StockQty, Item.UnitOfSaleID as UnitOfSaleID, CURRENT_TIMESTAMP as StockDate, CAST(Family.FullPath AS NVARCHAR(256)) as FamilyPath FROM Item LEFT JOIN ItemNames on (ItemNames.ItemID = Item.ItemID) AND (ItemNames.LanguageID = 'PTG') LEFT JOIN Family on Family.FamilyID = Item.FamilyID WHERE Item.PhysicalQty > 0 AND Item.ItemType = 0 ORDER BY Item.ItemID ASC";
      try
      {
        // The ref arguments are reset because the version query has already been executed with
        // them.
        recordsAffected = 0;
        options = -1;
        recordset = mainProvider.Execute(stockQuery, ref recordsAffected, ref options);
      }
      catch (Exception ex)
      {
        MyApp.WriteEventToLog("Ocorreu um erro na obtenção do stock: " + ex.Message);
        return false;
      }
      // The trailing backslash matters because the file name is appended to this path directly.
      string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\BrareTorStatistics\\";
      if (!Directory.Exists(path))
      {
        try
        {
          Directory.CreateDirectory(path);
        }
        catch (Exception ex)
        {
          MyApp.WriteEventToLog("Não foi possível criar a pasta " + path + ": " + ex.Message);
          MessageBox.Show("Não foi possível criar a pasta " + path + ": " + ex.Message, "SylaRex");
          return false;
        }
      }
      DateTime today = DateTime.Today;
      // Month and day are not zero-padded, so month 3 and day 5 end the name with "_3_5.csv".
      string fileName = APIEngine.SystemSettings.License.Company.FiscalNumber.ToString() + "_" + MyApp.CustomerID + "_stock_" + today.Year.ToString() + "_" + today.Month.ToString() + "_" + today.Day.ToString() + ".csv";
      StreamWriter streamWriter = null;
      try
      {
        // Passing false overwrites any earlier file with the same name, so a second run on the
        // same day replaces the first export.
        streamWriter = new StreamWriter(path + fileName, false);
      }
      catch (Exception ex)
      {
        MyApp.WriteEventToLog("Não foi possível criar o ficheiro local " + path + fileName + ": " + ex.Message);
        MessageBox.Show("Não foi possível criar o ficheiro local " + path + fileName + ": " + ex.Message, "SylaRex");
        return false;
      }
      // The first column comes from MyApp.CustomerID, not from the PointOfSaleID column in the
      // query.
      streamWriter.WriteLine("CustomerID;ItemID;BarCode;Description;StockQty;UnitOfSaleID;StockDate;Family");
      string description = string.Empty;
      string barCode = string.Empty;
      string itemId = string.Empty;
      string familyPath = string.Empty;
      while (!recordset.EOF)
      {
        description = recordset.Fields["Description"].Value.ToString();
        // Line breaks are collapsed into one space so that each record stays on a single CSV line.
        description = Regex.Replace(description, "[\\r\\n]+", " ");
        barCode = recordset.Fields["BarCode"].Value.ToString();
        barCode = Regex.Replace(barCode, "[\\r\\n]+", " ");
        itemId = recordset.Fields["ItemID"].Value.ToString();
        familyPath = recordset.Fields["FamilyPath"].Value.ToString();
        // The semicolon is the delimiter, so it is swapped for a comma in ItemID, BarCode,
        // Description and the family path; the date is re-emitted as "yyyy-MM-dd HH:mm:ss"
        // whatever the regional format.
        streamWriter.WriteLine(MyApp.CustomerID + ";" + itemId.Replace(";", ",") + ";" + barCode.Replace(";", ",") + ";" + description.Replace(";", ",") + ";" + recordset.Fields["StockQty"].Value.ToString() + ";" + recordset.Fields["UnitOfSaleID"].Value.ToString() + ";" + DateTime.Parse(recordset.Fields["StockDate"].Value.ToString()).ToString("yyyy-MM-dd HH:mm:ss") + ";" + familyPath.Replace(";", ","));
        // Moves the cursor forward; without this call EOF never becomes true.
        recordset.MoveNext();
      }
      // The writer is closed here so its content is flushed before the FileStream below reopens
      // the same path.
      streamWriter.Close();
      MyApp.WriteEventToLog("Ficheiro " + path + fileName + " exportado com sucesso.");
      using (SftpClient sftpClient = new SftpClient(MyApp.StatisticsServer, MyApp.StatisticsSFTPPort, MyApp.StatisticsSFTPUser, MyApp.StatisticsSFTPPass))
      {
        try
        {
          // The server is trusted only if its SHA-256 fingerprint equals the configured key;
          // otherwise Connect fails and the catch below handles it.
          sftpClient.HostKeyReceived += (sender, e) => e.CanTrust = e.FingerPrintSHA256 == MyApp.StatisticsSFTPHostKey;
          sftpClient.Connect();
          sftpClient.ChangeDirectory(MyApp.StatisticsPath);
          using (FileStream fileStream = new FileStream(path + fileName, System.IO.FileMode.Open))
          {
            sftpClient.BufferSize = 4096U;
            // The remote file keeps the local name and no progress callback is given.
            sftpClient.UploadFile(fileStream, fileName, null);
          }
          sftpClient.Disconnect();
        }
        catch (Exception ex)
        {
          // The local CSV is left in place when the upload fails.
          MyApp.WriteEventToLog("ERRO: Não foi possível enviar o ficheiro para o servidor SFTP: " + ex.Message + ".");
          return false;
        }
      }
      return true;
    }
  }
}
