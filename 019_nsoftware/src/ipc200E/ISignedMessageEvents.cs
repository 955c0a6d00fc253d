/*
 * Extends the message events with one extra signer callback that takes a name, a value and three
 * flags.
 */
using System;

namespace ipc200E
{
    internal interface ISignedMessageEvents : IMessageEvents
    {
        void OnSignerInfo(String name, String value, bool first, bool second, bool third);
    }
}
