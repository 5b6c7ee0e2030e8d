// Stands in for the host's data library: its global settings and the DataManager whose main provider
// runs statements on the company database (see CompanyDatabase.cs).
using System.Runtime.InteropServices;
using Sage50c.API;

namespace S50cData22;

public class GlobalSettings : _GlobalSettings
{
    /// <summary>
    /// The setter replaces the one DataManager that the host and the add-on share.
    /// </summary>
    public DataManager DataManager
    {
        get => APIEngine.DataManager;
        set => APIEngine.DataManager = value;
    }
}

public class DataManager
{
    public DataManager(string companyDatabaseFile)
    {
        MainProvider = new CompanyDatabase(companyDatabaseFile);
    }

    public DataProvider MainProvider { get; }
}

/// <summary>
/// A COM interface, as in the host's library: its callers leave out Execute's ref arguments.
/// </summary>
[ComImport]
[Guid("0D487368-2F76-4ECD-B25E-FF6F2C73FC50")]
public interface DataProvider : _DataProvider
{
}
