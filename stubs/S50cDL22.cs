// Stands in for the host's data-object library: its global settings and the data-object cache.
namespace S50cDL22;

public class GlobalSettings : _GlobalSettings
{
    private static readonly DSOFactory cache = new DSOFactory();

    public DSOFactory DSOCache => cache;
}

public class DSOFactory
{
}
