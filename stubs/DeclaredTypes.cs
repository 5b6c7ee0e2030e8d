// Stands in for the host's types that the add-on's declarations name and nothing calls: the item
// business object, the printing manager, and the utility collection and string functions.
namespace S50cBO22
{
    public interface Item
    {
    }
}

namespace S50cPrint22
{
    public interface PrintingManager
    {
    }
}

namespace S50cUtil22
{
    public interface clsCollection : _clsCollection
    {
    }

    public class StringFunctions
    {
    }
}
