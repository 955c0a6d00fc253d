/*
 * Delegate given a simple SSL client sender; the handler may change the ref SkipValidation.
 */
namespace talvilin
{




public delegate void INs(SBSimpleSSL.TElCustomSimpleSSLClient Sender, ref bool SkipValidation);
}
