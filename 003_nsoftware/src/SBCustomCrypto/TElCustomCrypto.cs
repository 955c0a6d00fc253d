/*
 * An empty disposable class with only a parameterless constructor.
 */
using SBTypes;
using SBBaseClasses;

namespace SBCustomCrypto
{
    [PopulateAsyncMethods(true)]
    public class TElCustomCrypto : TSBDisposableBase
    {
        public TElCustomCrypto()
        {
        }
    }
}
