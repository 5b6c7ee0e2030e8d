// Stands in for the host's system library: its global settings, the company's licence data, and the
// types its declarations name. The host's search window is stood in by one that opens no window and
// selects nothing.
using Sage50c.API;

namespace S50cSys22;

public class GlobalSettings : _GlobalSettings
{
    private static readonly S50cLocalize22._ILocalizer localizer = new Localizer();

    public SystemSettings SystemSettings => APIEngine.SystemSettings;

    public S50cLocalize22._ILocalizer gLng => localizer;

    public QuickSearch CreateQuickSearch(QuickSearchViews QuickSearchID, bool CacheIt)
    {
        return new SearchWindow();
    }

    private sealed class Localizer : S50cLocalize22._ILocalizer
    {
    }

    /// <summary>
    /// Stands in for the host's search window: it opens no window, so nothing is ever selected.
    /// </summary>
    private sealed class SearchWindow : QuickSearch
    {
        private S50cUtil22.clsCollection parameters;

        public bool SelectValue(object OwnerForm) => false;

        public double ValueSelectedDouble() => 0;

        public string ValueSelectedString() => "";

        public S50cUtil22.clsCollection Parameters
        {
            set { parameters = value; }
        }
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
