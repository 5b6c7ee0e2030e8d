/*
 * Holds process-wide state for the add-on: global-settings objects from the host libraries, each
 * created on first read by a static property and reused after, plus public static fields for
 * server addresses, credentials, send status and update timing. WriteEventToLog inserts an event
 * row through the host's main data provider. CheckForUpdates calls it to record each step while it
 * compares a remote version with the loaded assembly's version, then either downloads and starts
 * an installer or postpones the next check in the database. IsInsideFolder checks the installer's
 * local path before the download, and DeleteOldFiles prunes old CSV files from a folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Security.Principal;
using Microsoft.VisualBasic;

namespace SylaRex
{
	public static class MyApp
	{
		/// <summary>
		/// Backing fields stay null until the matching property below first reads them.
		/// </summary>
		private static S50cSys22.GlobalSettings _rtlSysGlobalSettings = null;

		private static S50cData22.GlobalSettings _rtlDataGlobalSettings = null;

		private static S50cDL22.GlobalSettings _rtlDLGlobalSettings = null;

		private static S50cBL22.GlobalSettings _rtlBLGlobals = null;

		private static S50cSys22.GlobalSettings rtlGlobalSettings
		{
			get
			{
				if (_rtlSysGlobalSettings == null)
				{
					_rtlSysGlobalSettings = new S50cSys22.GlobalSettings();
				}
				return _rtlSysGlobalSettings;
			}
		}

		private static S50cBL22.GlobalSettings rtlBLGlobals
		{
			get
			{
				if (_rtlBLGlobals == null)
				{
					_rtlBLGlobals = new S50cBL22.GlobalSettings();
				}
				return _rtlBLGlobals;
			}
		}

		/// <summary>
		/// SystemSettings and gLng both read from the one system GlobalSettings instance that
		/// rtlGlobalSettings creates on first use.
		/// </summary>
		public static S50cSys22.SystemSettings SystemSettings => rtlGlobalSettings.SystemSettings;

		/// <summary>
		/// Creates the data GlobalSettings on first read and returns its DataManager on every read;
		/// no shown member exposes the settings object itself.
		/// </summary>
		public static S50cData22.DataManager DataManager
		{
			get
			{
				if (_rtlDataGlobalSettings == null)
				{
					_rtlDataGlobalSettings = new S50cData22.GlobalSettings();
				}
				return _rtlDataGlobalSettings.DataManager;
			}
		}

		public static S50cDL22.DSOFactory DSOCache
		{
			get
			{
				if (_rtlDLGlobalSettings == null)
				{
					_rtlDLGlobalSettings = new S50cDL22.GlobalSettings();
				}
				return _rtlDLGlobalSettings.DSOCache;
			}
		}

		public static S50cBL22.FederalTaxValidator FederalTaxValidator => rtlBLGlobals.FederalTaxValidator;

		public static S50cLocalize22._ILocalizer gLng => rtlGlobalSettings.gLng;

		/// <summary>
		/// Passes both arguments unchanged to the shared system settings object.
		/// </summary>
		public static S50cSys22.QuickSearch CreateQuickSearch(S50cSys22.QuickSearchViews QuickSearchId, bool CacheIt)
		{
			return rtlGlobalSettings.CreateQuickSearch(QuickSearchId, CacheIt);
		}

		private static S50cUtil22.StringFunctions _stringFunctions = null;

		public static S50cUtil22.StringFunctions StringFunctions
		{
			get
			{
				if (_stringFunctions == null)
				{
					_stringFunctions = new S50cUtil22.StringFunctions();
				}
				return _stringFunctions;
			}
		}

		/// <summary>
		/// "Nunca" is the display text used until a send has been recorded.
		/// </summary>
		public static string LastSendSuccess = "Nunca";


		public static string LastSendTry = "Nunca";


		/// <summary>
		/// CheckForUpdates compares this as text against the current time in "yyyy-MM-dd HH:mm:ss"
		/// form, so it must use that same fixed-width format. An empty value sorts before any
		/// timestamp, so a check runs.
		/// </summary>
		public static string NextUpdateCheck = "";


		public static string LastSendLog = "";


		public static string DocumentServer = "https://api.vendor.example/api/sagefiles/";


		public static string OrderServer = "https://api.vendor.example/api/sage_order/";


		public static string SFTPUser = "";


		public static string SFTPPass = "";


		public static string StatisticsWebsite = "https://reporting.partner.example/app/account/login";


		public static string assemblyName = "SylaRex";


		public static string UpdateServer = "https://updates.vendor.example/";


		/// <summary>
		/// Number of days passed to DATEADD when the user chooses No at the update prompt.
		/// </summary>
		public static int DaysToPostponeUpdate = 2;


		public static string CustomerID = "";


		/// <summary>
		/// Inserts one row with the server's current timestamp, an app name that gains "
		/// (front-office)" when using_frontoffice is true, the Windows account name and the event
		/// text. If the insert throws, the message is shown in a box instead of being rethrown.
		/// </summary>
		public static void WriteEventToLog(string current_event)
		{
			S50cData22.DataProvider mainProvider = Sage50c.API.APIEngine.DataManager.MainProvider;
			int recordsAffected = 0;
			int options = -1;
			ADODB.Recordset recordset = mainProvider.Execute("SELECT DBVersion from ConfDBVersion", ref recordsAffected, ref options);
			// Quotes are handled differently for the two values. Single quotes in the event text
			// become double quotes, while quotes in the user name are doubled, which SQL Server
			// reads as one quote. For example, the name a'b is sent as a''b and stored as a'b.
			string eventText = current_event.Replace("'", "\"");
			string userName = WindowsIdentity.GetCurrent().Name.Replace("'", "''");
			string sql = "INSERT INTO dbo.UX_BrareTorLog (timestamp, appName, userName, event) VALUES(CURRENT_TIMESTAMP, 'Sage 50C" + ((using_frontoffice == true) ? " (front-office)" : "") + "', '" + userName + "', '" + eventText + "');";
			try
			{
				recordsAffected = 0;
				options = -1;
				recordset = mainProvider.Execute(sql, ref recordsAffected, ref options);
			}
			catch (Exception ex)
			{
				Interaction.MsgBox(ex.Message, MsgBoxStyle.OkOnly, "SylaRex");
			}
		}

		public static string LastSentYear = "";


		public static string LastSentMonth = "";


		public static string LastSentDay = "";


		public static void CheckForUpdates()
		{
			// The early return runs while NextUpdateCheck sorts after the current time. Because
			// both strings have fixed-width, zero-padded fields, comparing them as text orders
			// them like the timestamps they hold.
			if (string.Compare(NextUpdateCheck, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")) > 0)
			{
				return;
			}
			Assembly assembly = Assembly.Load(assemblyName);
			// Reads the "version" key from the section named after the assembly in update.info on
			// UpdateServer. If the read yields "0000.00.00", it sorts below any formatted version
			// and no update is offered.
			string availableVersion = IniFileReader.ReadValue(assemblyName, "version", UpdateServer + "update.info", "0000.00.00");
			// Formats Major.Minor.Build as D4.D2.D2, so version 1.3.7 becomes "0001.03.07". The
			// fixed widths let the string comparison below order versions correctly as long as
			// each part fits its width.
			string currentVersion = assembly.GetName().Version.Major.ToString("D4") + "." + assembly.GetName().Version.Minor.ToString("D2") + "." + assembly.GetName().Version.Build.ToString("D2");
			if (string.Compare(availableVersion, currentVersion) > 0)
			{
				MsgBoxResult answer = Interaction.MsgBox("Está disponível uma nova versão do add-on " + assemblyName + ".\n\nVersão actual: " + currentVersion + "\nNova versão: " + availableVersion + "\n\nEsta actualização é necessária para que continue a usá-lo. Pretende instalar agora?\n\nDurante a instalação o Sage terá de ser encerrado durante alguns minutos.\nCaso decida não actualizar agora, esta mensagem voltará a surgir dentro de alguns dias.\n\nEm caso de dúvida, contacte-nos através do 800 000 000 (2f a 6f das 9h às 19h) ou em www.vendor.example.", MsgBoxStyle.YesNoCancel | MsgBoxStyle.Information, assemblyName);
				// Cancel logs the choice and returns without touching the database, so the prompt
				// appears again on the next check. Only No postpones it.
				if (answer == MsgBoxResult.Cancel)
				{
					WriteEventToLog("Nova versão (" + availableVersion + ") disponível. Instalação cancelada.");
					return;
				}
				if (answer == MsgBoxResult.Yes)
				{
					WriteEventToLog("Nova versão (" + availableVersion + ") disponível. Instalação aceite.");
					string setupFile = IniFileReader.ReadValue(assemblyName, "setup", UpdateServer + "update.info", "");
					// An empty setup name ends the update before anything is downloaded.
					if (setupFile == "")
					{
						Interaction.MsgBox("Ocorreu um erro ao obter o nome do ficheiro a descarregar. Por favor tente novamente mais tarde.\n\nSe o problema persistir ou em caso de dúvida, contacte-nos através do 800 000 000 (2f a 6f das 9h às 19h) ou em www.vendor.example.", MsgBoxStyle.Critical, assemblyName);
						WriteEventToLog("Ocorreu um erro ao obter o nome do ficheiro da actualização. Processo abortado.");
						return;
					}
					Interaction.MsgBox("Vai ser feito download da nova versão " + availableVersion + " do add-on " + assemblyName + ".\n\nQuando o instalador abrir deverá seguir as instruções no ecrã. Será necessário encerrar o Sage 50C para continuar o processo. Após concluir a instalação poderá voltar a trabalhar normalmente.\n\nEm caso de dúvida, contacte-nos através do 800 000 000 (2f a 6f das 9h às 19h) ou em www.vendor.example.", MsgBoxStyle.Information, assemblyName);
					// The installer is saved in the Downloads folder under the user's profile,
					// which is created here if it does not exist.
					string downloadFolder = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + "\\Downloads\\";
					if (!Directory.Exists(downloadFolder))
					{
						try
						{
							Directory.CreateDirectory(downloadFolder);
							WriteEventToLog("Foi criada a pasta " + downloadFolder + ".");
						}
						catch (Exception ex)
						{
							Interaction.MsgBox("Não foi possível criar a pasta " + downloadFolder + ": " + ex.Message + "\n\nPor favor confirme se tem permissões de administrador para realizar esta tarefa.", MsgBoxStyle.Critical, assemblyName);
							WriteEventToLog("Não foi possível criar a pasta " + downloadFolder + ": " + ex.Message);
							return;
						}
					}
					// Refuses setup names that resolve outside the download folder, such as
					// "..\x.exe" or a rooted path, before the name is used to build a local file
					// path.
					if (!IsInsideFolder(downloadFolder, setupFile))
					{
						Interaction.MsgBox("Ocorreu um erro ao obter o nome do ficheiro a descarregar. Por favor tente novamente mais tarde.\n\nSe o problema persistir ou em caso de dúvida, contacte-nos através do 800 000 000 (2f a 6f das 9h às 19h) ou em www.vendor.example.", MsgBoxStyle.Critical, assemblyName);
						WriteEventToLog("Ocorreu um erro ao obter o nome do ficheiro da actualização. Processo abortado.");
						return;
					}
					try
					{
						using (WebClient webClient = new WebClient())
						{
							// The same setupFile value is appended to UpdateServer to form the
							// download URL and to the folder to form the local path. The saved
							// file is then started with no arguments.
							webClient.DownloadFile(UpdateServer + setupFile, downloadFolder + setupFile);
						}
						ProcessStartInfo processStartInfo = new ProcessStartInfo();
						processStartInfo.FileName = downloadFolder + setupFile;
						WriteEventToLog("A instalar actualização a partir de  " + downloadFolder + setupFile + ".");
						Process.Start(processStartInfo);
					}
					catch (Exception ex)
					{
						Interaction.MsgBox("Ocorreu um erro ao descarregar e correr a nova actualização (" + UpdateServer + setupFile + "):\n\n" + ex.Message + "\n" + ex.StackTrace + "\n\nPor favor tente novamente mais tarde.\n\nSe o problema persistir ou em caso de dúvida, contacte-nos através do 800 000 000 (2f a 6f das 9h às 19h) ou em www.vendor.example.", MsgBoxStyle.Critical, assemblyName);
						WriteEventToLog("Ocorreu um erro ao descarregar e correr a actualização (" + ex.Message + "). Processo abortado.");
					}
					// Yes returns here whether the download and start succeeded or failed.
					return;
				}
				if (answer == MsgBoxResult.No)
				{
					WriteEventToLog("Nova versão (" + availableVersion + ") disponível. Instalação adiada " + DaysToPostponeUpdate.ToString() + " dias.");
					S50cData22.DataProvider mainProvider = Sage50c.API.APIEngine.DataManager.MainProvider;
					int recordsAffected = 0;
					int options = -1;
					mainProvider.Execute("SELECT DBVersion from ConfDBVersion", ref recordsAffected, ref options);
					// Sets NextUpdateCheck on the configuration row with confID 1 to the server
					// time plus DaysToPostponeUpdate days; with 2, the next check falls two days
					// ahead. The in-memory NextUpdateCheck field is not changed here.
					string sql = "UPDATE dbo.UX_BrareTorConf SET NextUpdateCheck = DATEADD(DAY, " + DaysToPostponeUpdate.ToString() + ", CURRENT_TIMESTAMP) WHERE confID = 1;";
					try
					{
						recordsAffected = 0;
						options = -1;
						mainProvider.Execute(sql, ref recordsAffected, ref options);
					}
					catch (Exception ex)
					{
						Interaction.MsgBox(ex.Message, MsgBoxStyle.OkOnly, assemblyName);
					}
				}
			}
			else
			{
				// Logged on every check that finds no newer version.
				WriteEventToLog("Actualização do programa: não existem actualizações.");
			}
		}

		/// <summary>
		/// Normalizes the folder to a full path ending in a separator, so "C:\d" cannot match
		/// "C:\dx\f". The file name is then combined with it and normalized, and the method returns
		/// true only if the result starts with that base and is longer than it. For example, with
		/// base "C:\d\", "..\x" becomes "C:\x" and returns false, while "s.exe" becomes
		/// "C:\d\s.exe" and returns true. Any exception, such as one caused by invalid path
		/// characters, returns false.
		/// </summary>
		private static bool IsInsideFolder(string folder, string fileName)
		{
			try
			{
				string baseFull = Path.GetFullPath(folder);
				if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()))
				{
					baseFull += Path.DirectorySeparatorChar;
				}
				string full = Path.GetFullPath(Path.Combine(baseFull, fileName));
				return full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase) && full.Length > baseFull.Length;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public static string StatisticsSFTPUser = "YOUR_SFTP_USER";


		public static string StatisticsSFTPPass = "YOUR_SFTP_PASSWORD";


		public static string StatisticsServer = "sftp.partner.example";


		public static int StatisticsSFTPPort = 22;


		// The SHA-256 fingerprint of the statistics server's host key, as ssh-keygen -l prints it
		// without "SHA256:"; the uploads connect only to the server that shows this key.
		public static string StatisticsSFTPHostKey = "YOUR_SFTP_HOST_KEY";


		public static string StatisticsPath = "/tlog";


		public static string contractReferenceNumber = "";


		/// <summary>
		/// Read by WriteEventToLog to choose the app name stored with each event.
		/// </summary>
		public static bool using_frontoffice = false;


		/// <summary>
		/// Deletes *.csv files directly inside folderPath whose age since last write, truncated to
		/// whole days, is greater than days. With days set to 30, a file 30.9 days old is kept and
		/// one 31.0 days old is deleted. If the folder cannot be listed, the method returns
		/// silently, but exceptions from File.Delete propagate to the caller.
		/// </summary>
		public static void DeleteOldFiles(string folderPath, int days)
		{
			string[] files;
			try
			{
				files = Directory.GetFiles(folderPath, "*.csv");
			}
			catch (Exception)
			{
				return;
			}
			DateTime now = DateTime.Now;
			foreach (string path in files)
			{
				if ((int)(now - File.GetLastWriteTime(path)).TotalDays > days)
				{
					File.Delete(path);
				}
			}
		}
	}
}
