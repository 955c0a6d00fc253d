/*
 * Callback contract for JWE processing that reports errors, each header parameter with its data
 * type, and recipient key id and algorithm.
 */
using System;

namespace ipc200E
{
    internal interface IJweEvents
    {
        void FireError(int errorCode, String description);
        void FireHeaderParam(String name, String value, int dataType);
        void FireRecipientInfo(String keyId, String algorithm);
    }
}
