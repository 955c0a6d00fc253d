// Absent from the first commit: the namespace that Models/ProductModel.cs, SASDevice.cs and the view models import;
// none of its members is called.
namespace Secure.Auth.Suite.Common.Constant
{
}
