/*
 * Declares client callbacks that pass the sender plus a completed signature-verify or validate
 * response object.
 */
using SBKMIPOperations;

namespace SBKMIPClient
{
    public delegate void TSBKMIPSignatureVerifyCompletedEvent(object Sender, SBKMIPOperations.TElKMIPSignatureVerifyResponse Response);
    public delegate void TSBKMIPValidateCompletedEvent(object Sender, SBKMIPOperations.TElKMIPValidateResponse Response);
}
