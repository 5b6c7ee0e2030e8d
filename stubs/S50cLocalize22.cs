// Stands in for the host's localizer type; the add-on only hands it on.
namespace S50cLocalize22;

public interface _ILocalizer
{
}
