// Stands in for the host's system library: its global settings, the company's licence data, and the
// types its declarations name. The host's search window is not stood in.
using System;
using Sage50c.API;

namespace S50cSys22;

public class GlobalSettings : _GlobalSettings
{
    private static readonly S50cLocalize22._ILocalizer localizer = new Localizer();

    public SystemSettings SystemSettings => APIEngine.SystemSettings;

    public S50cLocalize22._ILocalizer gLng => localizer;

    public QuickSearch CreateQuickSearch(QuickSearchViews QuickSearchID, bool CacheIt)
    {
        throw new NotSupportedException("The host's search window is not stood in.");
    }

    private sealed class Localizer : S50cLocalize22._ILocalizer
    {
    }
}

public class SystemSettings
{
    public License License { get; } = new License();
}

public class License
{
    public Company Company { get; } = new Company();
}

public class Company
{
    public string FiscalNumber { get; set; } = "";
}

public interface QuickSearch : _QuickSearch
{
}

public interface CurrencyDefinition
{
}
