/*
 * Declares the exception types for PDF security handlers in this namespace, plus a Unit class that
 * exposes the namespace's __Global members. EElPDFPasswordSecurityHandlerError derives from
 * Pdf.EElPDFSecurityHandlerError and only mirrors its constructor overloads. Callers can therefore
 * catch password-handler failures apart from other security-handler errors while still passing
 * error codes, supplementary codes, format strings and parameters the same way.
 * EElPDFPublicKeySecurityHandlerPKCS7Error adds one read-only ErrorInfo string, which only code in
 * this assembly or in subclasses can set.
 */
using System;
using System.Resources;
using SBConstants;
using SBBaseClasses;
using SBUtils;

using SBPDFCore;




using SBTypes;
using SBX509;
using SBCustomCrypto;
using SBSSLCommon;





using SBX509Ext;

using SBASN1;
using SBASN1Tree;


using SBPKCS12;


using SBSharedResource;



using SBMessages;
using SBMIME;
















using SBPGPKeys;









































using SBCRLStorage;
using SBCustomCertStorage;






















using SBOCSPCommon;

using SBRandom;



using SBSSLConstants;
using SBTSPCommon;


using __Types = SBTypes.__Global;
using __Strs = SBStrUtils.__Global;
using __Utils = SBUtils.__Global;

using __Base = SBBaseClasses.__Global;
using __PDFSecurity = SBPDFSecurity.__Global;
namespace SBPDFSecurity {
        /// <summary>
        /// Declares no members of its own, so everything reachable through Unit is inherited from
        /// SBPDFSecurity.__Global.
        /// </summary>
        public class Unit : SBPDFSecurity.__Global {
        }
        /// <summary>
        /// Adds no fields or logic; its purpose is a distinct type for password-handler failures in
        /// catch clauses, with every constructor forwarding straight to the base.
        /// </summary>
        public class EElPDFPasswordSecurityHandlerError
          : Pdf.EElPDFSecurityHandlerError {
            /// <summary>
            /// Each overload passes its arguments to the base constructor of the same shape, in the
            /// same order and unchanged.
            /// </summary>
            public EElPDFPasswordSecurityHandlerError (string AMessage) : base (AMessage) { }
            public EElPDFPasswordSecurityHandlerError (int AErrorCode, string AMessage) : base (AErrorCode, AMessage) { }
            /// <summary>
            /// ASupplErrorCode travels alongside AErrorCode, so a handler can report a secondary
            /// code without a separate exception type.
            /// </summary>
            public EElPDFPasswordSecurityHandlerError (int AErrorCode, int ASupplErrorCode, string AMessage) : base (AErrorCode, ASupplErrorCode, AMessage) { }
            public EElPDFPasswordSecurityHandlerError (int AErrorCode, string AMessage, Exception InnerException) : base (AErrorCode, AMessage, InnerException) { }
            /// <summary>
            /// AInsertErrorCodeToMessage is handed to the base unchanged; how it affects the
            /// message text is decided there.
            /// </summary>
            public EElPDFPasswordSecurityHandlerError (int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base (AErrorCode, AMessage, AInsertErrorCodeToMessage) { }
            /// <summary>
            /// The format overloads take up to four parameters, strings or ints, and forward the
            /// format and its parameters together.
            /// </summary>
            public EElPDFPasswordSecurityHandlerError (int AErrorCode, string AMessageFormat, string Param1) : base (AErrorCode, AMessageFormat, Param1) { }
            public EElPDFPasswordSecurityHandlerError (int AErrorCode, string AMessageFormat, int Param1) : base (AErrorCode, AMessageFormat, Param1) { }
            public EElPDFPasswordSecurityHandlerError (int AErrorCode, string AMessageFormat, string Param1, int Param2) : base (AErrorCode, AMessageFormat, Param1, Param2) { }
            public EElPDFPasswordSecurityHandlerError (int AErrorCode, string AMessageFormat, int Param1, string Param2) : base (AErrorCode, AMessageFormat, Param1, Param2) { }
            public EElPDFPasswordSecurityHandlerError (int AErrorCode, string AMessageFormat, int Param1, int Param2) : base (AErrorCode, AMessageFormat, Param1, Param2) { }
            public EElPDFPasswordSecurityHandlerError (int AErrorCode, string AMessageFormat, string Param1, string Param2) : base (AErrorCode, AMessageFormat, Param1, Param2) { }
            public EElPDFPasswordSecurityHandlerError (int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base (AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
            public EElPDFPasswordSecurityHandlerError (int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base (AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
            public EElPDFPasswordSecurityHandlerError (int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base (AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }
            /// <summary>
            /// Same format overloads as above but with the supplementary code placed between the
            /// error code and the format.
            /// </summary>
            public EElPDFPasswordSecurityHandlerError (int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
            public EElPDFPasswordSecurityHandlerError (int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
            public EElPDFPasswordSecurityHandlerError (int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
            public EElPDFPasswordSecurityHandlerError (int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
            public EElPDFPasswordSecurityHandlerError (int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
          }
          /// <summary>
          /// Carries an extra ErrorInfo text next to what the base error holds; no constructors are
          /// declared here.
          /// </summary>
          public class EElPDFPublicKeySecurityHandlerPKCS7Error
            : EElPDFPublicKeySecurityHandlerError {
              /// <summary>
              /// Protected internal, so only code in this assembly or derived types can fill it; it
              /// stays null until something assigns it.
              /// </summary>
              protected internal string FErrorInfo;
              /// <summary>
              /// Read-only to outside callers; it returns whatever FErrorInfo holds, or null if
              /// nothing set it.
              /// </summary>
              public string ErrorInfo {
                get { return FErrorInfo; }
              }
            }
}  // namespace SBPDFSecurity
