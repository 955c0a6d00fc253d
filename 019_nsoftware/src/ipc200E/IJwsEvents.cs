/*
 * Callback contract for JWS processing that reports errors, each header parameter with its data
 * type, and signer key id and algorithm.
 */
using System;

namespace ipc200E
{
    internal interface IJwsEvents
    {
        void FireError(int errorCode, String description);
        void FireHeaderParam(String name, String value, int dataType);
        void FireSignerInfo(String keyId, String algorithm);
    }
}
