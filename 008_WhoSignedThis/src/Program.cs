/*
 * Reads the first .mdn receipt in the working directory, verifies it while accepting any signer
 * certificate, and saves whichever certificate signed it.
 */
using System;
using System.IO;
using nsoftware.InEDI;

namespace WhoSignedThis
{
    class Program
    {
        static void Main(string[] args)
        {
            var as2Sender = new As2sender("YOUR_RUNTIME_LICENSE");

            // The receipt comes from whichever .mdn file GetFiles lists first; with none, indexing
            // [0] throws before verification.
            as2Sender.MDNReceipt = new MDNReceipt("", File.ReadAllBytes(Directory.GetFiles(".", "*.mdn")[0]));
            as2Sender.OriginalContentMIC = "whatever, sha1";

            as2Sender.Config("AcceptAnySignerCert=true");
            try
            {
                as2Sender.VerifyReceipt();
            }
            catch (InEDIAs2senderException ex)
            {
                // Verification may throw yet still leave the signer certificate set, so a
                // non-empty encoding is saved instead of reporting the error.
                if (as2Sender.ReceiptSignerCert.Encoded != "")
                {
                    // An AS2To of PARTNER yields PARTNER.cer.
                    File.WriteAllText(as2Sender.AS2To + ".cer", as2Sender.ReceiptSignerCert.Encoded);
                    Console.WriteLine(as2Sender.AS2To + ".cer was used to sign this MDN.");
                }
                else Console.WriteLine("Could not verify signature: " + ex.Message);
            }
            Console.Write("Click any key to continue.");
            Console.ReadLine();
        }
    }
}
