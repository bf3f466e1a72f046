// The studio's UI namespace, imported by the popups.
namespace Rooster.UI
{
}
