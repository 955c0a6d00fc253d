/*
 * Async wrappers that each await Xz with a fixed numeric code. Some first store their argument in
 * instance state: the file name through SetFileName, statusText, or hostName. The stream methods
 * instead pass an adapter to V or q and then clear dsl, and EnsureConnectedAsync logs and starts a
 * connection unless ax() reports true.
 */
namespace FtpClient {
    using System;
    using System.Threading.Tasks;
    internal sealed partial class FtpConnection : FileAttachable {
        internal async Task UploadAsync() {
            await Xz(8);
        }

        internal async Task DownloadAsync() {
            await Xz(9);
        }

        internal async Task AbortAsync() {
            await Xz(3);
        }

        internal async Task ResumeTransferAsync() {
            await Xz(2);
        }

        internal async Task RenameFileAsync(string path) {
            SetFileName(path);
            await Xz(10);
        }

        internal async Task DeleteFileAsync(string name) {
            SetFileName(name);
            await Xz(11);
        }

        internal async Task RemoveDirectoryAsync(string value) {
            // Unlike the file methods, the directory value goes into statusText rather than
            // through SetFileName.
            statusText = value;
            await Xz(7);
        }

        internal async Task NoopAsync() {
            await Xz(13);
        }

        internal async Task GetFeaturesAsync() {
            await Xz(5);
        }

        internal async Task UploadStreamAsync(StreamAdapter entry) {
            await V(entry);
            // dsl is cleared only after V completes, and only for a non-null entry.
            if (entry != null) {
                dsl = "";
            }
        }

        internal async Task WriteBytesAsync(byte[] data) {
            // Wrapping the array in ByteArraySource sends raw bytes down the same path as stream
            // uploads.
            await UploadStreamAsync(new ByteArraySource(data));
        }

        internal async Task DownloadStreamAsync(StreamAdapter entry) {
            // q is not awaited, so this method runs to completion synchronously.
            q(entry);
            if (entry != null) {
                dsl = "";
            }
        }

        internal async Task SetTransferTypeAsync(string label) {
            // A null label is stored as an empty string.
            hostName = label != null ? label : "";
            await Xz(17);
        }

        internal async Task EnsureConnectedAsync() {
            // Returns early without logging or calling xG or iF.
            if (ax()) {
                return;
            }
            O(2, string.Concat(new string[] { "Connecting to FTP server at ", mj(), ":", ms().ToString(), "." }));
            // xG(true) runs before iF is awaited.
            xG(true);
            await iF();
        }
    }
}
