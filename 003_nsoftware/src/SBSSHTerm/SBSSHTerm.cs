/*
 * Parameterless change notification; handlers learn only which object raised it.
 */
using System;

namespace SBSSHTerm {
public delegate void TSBTerminalChangeNotificationEvent(System.Object Sender);
}
