// Stands in for the host's business library: its global settings, the fiscal number validator and
// the event sources the host hands to an add-on.
namespace S50cBL22;

public class GlobalSettings
{
    private static readonly FederalTaxValidator validator = new FederalTaxValidator();

    public FederalTaxValidator FederalTaxValidator => validator;
}

public class FederalTaxValidator
{
}

public class ExtenderSystemEvents
{
    public event __ExtenderSystemEvents_OnDisposeEventHandler OnDispose;

    /// <summary>
    /// What the host does when it closes.
    /// </summary>
    public void RaiseOnDispose()
    {
        OnDispose?.Invoke();
    }
}

public interface ExtenderEvents
{
}
