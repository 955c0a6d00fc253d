/*
 * DSN callbacks that return EnvID or Options through ref, plus a two-value state enum.
 */
using System;

namespace SBSMTPClient {
public delegate void TSBSMTPDSNEnvIDGenerateEvent(System.Object Sender, SBStringList.TElStringList RcptTo, ref string EnvID);

public delegate void TSBSMTPDSNOptionsEvent(System.Object Sender, string RcptTo, ref short Options);

public enum TSBSMTPState {
	ssPlain,
	ssEncrypted
}
}
