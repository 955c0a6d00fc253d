/*
 * Thin static wrappers over Array.Copy and Monitor.Wait.
 */
namespace Core {
    public class SystemHelper {
        public static void BlockCopy(byte[] source, int sourceIndex, byte[] destination, int destinationIndex, int length) {
            System.Array.Copy(source, sourceIndex, destination, destinationIndex, length);
        }

        public static void WaitOnMonitor(object lockObject, int timeout) {
            // The caller must hold lockObject's monitor. The timeout is in milliseconds, and -1
            // waits indefinitely.
            System.Threading.Monitor.Wait(lockObject, timeout);
        }

        public SystemHelper() {
        }
    }
}
