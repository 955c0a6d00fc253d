namespace nsoftware.DraviNix {
// Written from their callers (absent from the repo): MibBrowser casts the parser's access, syntax and macro codes to these.
public enum MibBrowserNodeAccess { accUnknown = 0, accNoAccess = 1, accReadOnly = 2, accReadCreate = 3, accReadWrite = 4, accWriteOnly = 5, accForNotify = 6 }
public enum MibBrowserNodeSyntaxes { stxBoolean = 1, stxInteger = 2, stxBitString = 3, stxOctetString = 4, stxNull = 5, stxObjectId = 6, stxEnumerated = 10, stxSequenceOf = 15, stxSequence = 16, stxSet = 17, stxChoice = 18, stxNetworkAddress = 21, stxUnknown = 59, stxIpAddress = 64, stxCounter = 65, stxGauge = 66, stxTimeTicks = 67, stxOpaque = 68, stxNSAP = 69, stxCounter64 = 70, stxUInteger = 71 }
public enum MibBrowserNodeTypes { mcrObjectType = 0, mcrObjectIdentity = 1, mcrModuleIdentity = 2, mcrNotificationType = 3, mcrTrapType = 4, mcrObjectGroup = 5, mcrNotificationGroup = 6, mcrCompliance = 7, mcrCapabilities = 8 }
}
