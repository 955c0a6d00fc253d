using System;
using System.IO;
using nsoftware.InEDI;

namespace WhoSignedThis
{
    class Program
    {
        static void Main(string[] args)
        {
            var asyncSender = new As2sender("YOUR_RUNTIME_LICENSE");

            // Only the first *.mdn file in the current folder is read; if there is none, indexing
            // throws before anything else runs.
            asyncSender.MDNReceipt = new MDNReceipt("", File.ReadAllBytes(Directory.GetFiles(".", "*.mdn")[0]));
            asyncSender.OriginalContentMIC = "whatever, sha1";

            // Accepts a signer certificate that was not configured beforehand, so
            // ReceiptSignerCert can still be read after verification fails.
            asyncSender.Config("AcceptAnySignerCert=true");
            try
            {
                asyncSender.VerifyReceipt();
            }
            catch (InEDIAs2senderException ex)
            {
                // An empty Encoded value means the receipt carried no signer certificate.
                if (asyncSender.ReceiptSignerCert.Encoded != "")
                {
                    File.WriteAllText(asyncSender.AS2To + ".cer", asyncSender.ReceiptSignerCert.Encoded);
                    Console.WriteLine(asyncSender.AS2To + ".cer was used to sign this MDN.");
                }
                else Console.WriteLine("Could not verify signature: " + ex.Message);
            }
            Console.Write("Click any key to continue.");
            Console.ReadLine();
        }
    }
}
