/*
 * Callback contract for key management that reports errors, status text, and entries of signature,
 * key and subkey lists as flat argument lists.
 */
using System;

namespace ipc200E
{
    internal interface IKeyManagerEvents
    {
        void FireError(int errorCode, String description);
        void FireSignatureList(String first, String second, String third, String fourth, String fifth, String sixth, String seventh, int eighth, int ninth);
        void FireKeyList(String first, String second, String third, bool fourth, String fifth, int sixth, String seventh);
        /// <summary>
        /// The passphrase is passed as a string array, so a handler can store a value in an element
        /// that the caller reads after the call returns.
        /// </summary>
        void FireKeyPassphrase(String userId, String keyId, String[] passphrase);
        void FireSubkeyList(String first, String second, String third, int fourth, String fifth, int sixth, String seventh, String eighth, String ninth, bool tenth);
        void FireStatus(String message);
    }
}
