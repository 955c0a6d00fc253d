/*
 * Two delegate types with identical signatures; one handler method can be attached to either.
 */
using System;

namespace SBSMIMECAdES {
public delegate void TSBSMimeCAdESSign(System.Object Sender, SBCAdES.TElCAdESSignatureProcessor Processor);
public delegate void TSBSMimeCAdESValidate(System.Object Sender, SBCAdES.TElCAdESSignatureProcessor Processor);
}
