// Absent from the first commit: the namespace that the converters and view models import; none of its members is
// called.
namespace Secure.Auth.Suite.Mobile.UI
{
}
