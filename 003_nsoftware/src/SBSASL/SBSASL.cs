/*
 * SASL callbacks and security levels; unlike most delegates here, these take no Sender argument.
 */
namespace SBSASL {
public delegate void TSBSASLChallengeEvent(SBStringList.TElStringList Options);

public delegate void TSBSASLGetValueEvent(string Name, out string Value);

public enum TSBSASLSecurityLevel {
	saslAuthOnly,
	saslAuthIntegrity,
	saslAuthConfidentiality
}
}
