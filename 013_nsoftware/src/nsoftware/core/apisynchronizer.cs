/*
 * Assigns 0, 1 and 2 to the three inherited static rctm fields, once, when ApiSynchronizer is
 * first used.
 */
namespace nsoftware.core {
    internal class ApiSynchronizer : ApiSynchronizerBase{
        static ApiSynchronizer() {
            rctmDefault = 0;
            rctmUICallback = 1;
            rctmThread = 2;
        }
    }
}
