/*
 * Exposes the Android resource constants under the app namespace by inheriting ResourceConstant.
 */
using _Microsoft.Android.Resource.Designer;

namespace Secure.Auth.Suite.Mobile;

    public class Resource : ResourceConstant
    {
        public Resource()
        {
        }
    }
