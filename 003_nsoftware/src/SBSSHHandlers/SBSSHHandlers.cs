/*
 * shtSynchronous is 0 and so the default handler type; Terminate is returned through ref.
 */
using System;

namespace SBSSHHandlers {
public delegate void TSBSSHSubsystemHandlerTerminateRequest(System.Object Sender, ref bool Terminate);

public enum TSBSSHSubsystemHandlerType {
	shtSynchronous,
	shtAsynchronous
}
}
