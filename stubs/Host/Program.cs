// Stands in for the host application: opens (or creates) a company database file, sets the company's
// fiscal number and the add-on's public settings, starts the add-on as the host does, then closes it.
// Usage: mono Host.exe <company database file> <fiscal number> [MyApp setting=value ...]
using System;
using System.Reflection;
using S50cBL22;
using SylaRex;

namespace Host;

public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.Error.WriteLine("Usage: mono Host.exe <company database file> <fiscal number> [MyApp setting=value ...]");
            return 2;
        }
        new S50cData22.GlobalSettings().DataManager = new S50cData22.DataManager(args[0]);
        Sage50c.API.APIEngine.SystemSettings.License.Company.FiscalNumber = args[1];
        for (int i = 2; i < args.Length; i++)
        {
            int equals = args[i].IndexOf('=');
            FieldInfo setting = typeof(MyApp).GetField(args[i].Substring(0, equals));
            setting.SetValue(null, Convert.ChangeType(args[i].Substring(equals + 1), setting.FieldType));
        }

        var extender = new Extender();
        extender.Initialize("");
        var events = new ExtenderSystemEvents();
        extender.SetExtenderSystemEventHandler(events);
        events.RaiseOnDispose();
        return 0;
    }
}
