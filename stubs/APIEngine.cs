// Stands in for the host's API engine: the one shared DataManager and SystemSettings that the host
// sets up and that every GlobalSettings class hands out too.
using S50cData22;
using S50cSys22;

namespace Sage50c.API;

public static class APIEngine
{
    public static DataManager DataManager { get; internal set; }

    public static SystemSettings SystemSettings { get; } = new SystemSettings();
}
