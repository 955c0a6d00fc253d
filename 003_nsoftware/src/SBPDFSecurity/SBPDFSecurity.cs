using System;
using System.Resources;
using SBConstants;
using SBBaseClasses;
using SBUtils;
using SBPDFComponentsOpts;
using SBPDFCore;
using SBPDFObjects;
using SBPDFStructure;
using SBPDFEncryptor;
using SBPDFGraphics;
using SBTypes;
using SBX509;
using SBCustomCrypto;
using SBSSLCommon;
using SBCMSCommon;
using SBX509Extensions;
using SBX509Utils;
using SBX509Logo;
using SBX509Ext_SBTypes;
using SBX509Ext;
using SBX509Ext_SBUtils;
using SBASN1;
using SBASN1Tree;
using SBSimpleTimeStampingCommon;
using SBTimestampingcommon;
using SBPKCS12;
using SBLDAP;
using SBLDAPEntries;
using SBSharedResource;
using SBHashTable;
using SBBlackbox;
using SBSMTP;
using SBMessages;
using SBMIME;
using SBMIMEKeywords;
using SBMHT;
using SBMessageSource;
using SBCDO;
using SBMessageExtInterface;
using SBMDNSignature;
using SBUUCommon;
using SBMimeUtils;
using SBMimeMessages;
using SBMimeStorageEx;
using SBTNEFStream;
using SBMHTStrings;
using SBMimeReader;
using SBMimeNavigator;
using SBMessageStorage;
using SBMimeValidation;
using SBPGPKeys;
using SBPGPMail;
using SBMimeUtils;
using SBMimeBL;
using SBMimeEncoding;
using SBPGPCommon;
using SBSOCKS;
using SBHTTPConnectionCommon;
using SBWinsock;
using SBIniUtil;
using SBHTTPClient;
using SBNetUtil;
using SBTLSClient;
using SBHTTPCommon;
using SBServerTransport;
using SBHTTPServer;
using SBGSSAPI;
using SBNTLM;
using SBAmqp;
using SBAmqpMessage;
using SBAmqpMessageStream;
using SBAmqpPerformatives;
using SBAmqpTypes;
using SBAmqpResGroup;
using SBAmqpClient;
using SBAmqpCustomClient;
using SBAmqpCustomServer;
using SBAmqpHeaders;
using SBAmqpLogging;
using SBAmqpMessages;
using SBAmqpSASL;
using SBAmqpStrings;
using SBAmqpTransport;
using SBAmqpUtils;
using SBAmqpValue;
using SBCalendaringCommon;
using SBCMSCore;
using SBCMSFactory;
using SBCMSTimestampGenerator;
using SBCMSTimestampVerifier;
using SBCMSUtils;
using SBCRLCommon;
using SBCRLStorage;
using SBCustomCertStorage;
using SBDNSCommon;
using SBDNSClient;
using SBDNSAtom;
using SBDNSMessages;
using SBDNSResolver;
using SBDNSServer;
using SBDHCommon;
using SBESPPS;
using SBFTPCommon;
using SBFTPPS;
using SBHTTPAsyncClient;
using SBHTTPChunkReader;
using SBHTTPChunkWriter;
using SBHTTPHeaderCollection;
using SBHTTPHeaderReader;
using SBHTTPHeaderWriter;
using SBHTTPMessageBodyReader;
using SBHTTPMessageBodyWriter;
using SBHTTPRangeCollection;
using SBHTTPSASLConnection;
using SBLDIF;
using SBLDIFCommon;
using SBOCSPCommon;
using SBPolicyBase;
using SBRandom;
using SBROTS;
using SBRADIUSClientCommon;
using SBSharedResourceBase;
using SBSSLConstants;
using SBTSPCommon;
using SBMIMEMA;
using SBX509Store;
using __Types = SBTypes.__Global;
using __Strs = SBStrUtils.__Global;
using __Utils = SBUtils.__Global;
using __Config = SBConfiguration.__Global;
using __Base = SBBaseClasses.__Global;
using __PDFSecurity = SBPDFSecurity.__Global;
namespace SBPDFSecurity {
        /// <summary>
        /// Gives the members inherited from SBPDFSecurity.__Global a class name to be reached
        /// through. It declares nothing of its own.
        /// </summary>
        public class Unit : SBPDFSecurity.__Global {
        }
        /// <summary>
        /// Exception raised for failures in password-based document protection. It derives from
        /// Pdf.EElPDFSecurityHandlerError, so a handler that catches the base type also catches
        /// this one. Every constructor only forwards its arguments unchanged to the matching base
        /// constructor. The overloads differ only in how the message is built: a plain message, a
        /// message with an error code and an optional supplementary code, an inner exception, or a
        /// format string with up to four string or int parameters.
        /// </summary>
        public class EElPDFPasswordSecurityHandlerError
          : Pdf.EElPDFSecurityHandlerError {
            public EElPDFPasswordSecurityHandlerError (string AMessage) : base (AMessage) { }
            public EElPDFPasswordSecurityHandlerError (int AErrorCode, string AMessage) : base (AErrorCode, AMessage) { }
            public EElPDFPasswordSecurityHandlerError (int AErrorCode, int ASupplErrorCode, string AMessage) : base (AErrorCode, ASupplErrorCode, AMessage) { }
            public EElPDFPasswordSecurityHandlerError (int AErrorCode, string AMessage, Exception InnerException) : base (AErrorCode, AMessage, InnerException) { }
            /// <summary>
            /// The flag is passed straight to the base class, which decides whether the error code
            /// is also placed in the message text.
            /// </summary>
            public EElPDFPasswordSecurityHandlerError (int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base (AErrorCode, AMessage, AInsertErrorCodeToMessage) { }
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
            /// These overloads carry a supplementary error code next to the main one, for callers
            /// that need a finer-grained reason than the main code gives.
            /// </summary>
            public EElPDFPasswordSecurityHandlerError (int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
            public EElPDFPasswordSecurityHandlerError (int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
            public EElPDFPasswordSecurityHandlerError (int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
            public EElPDFPasswordSecurityHandlerError (int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
            public EElPDFPasswordSecurityHandlerError (int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
          }
          /// <summary>
          /// Exception for certificate-based document protection whose failure has extra PKCS#7
          /// detail. It adds only the ErrorInfo text. It declares no constructor, so only the
          /// parameterless base constructor can be used. FErrorInfo is protected internal, so only
          /// code in this assembly or in a derived class can fill it in.
          /// </summary>
          public class EElPDFPublicKeySecurityHandlerPKCS7Error
            : EElPDFPublicKeySecurityHandlerError {
              protected internal string FErrorInfo;
              /// <summary>
              /// Read-only to callers. It returns null unless FErrorInfo was assigned before the
              /// exception was thrown.
              /// </summary>
              public string ErrorInfo {
                get { return FErrorInfo; }
              }
            }
}  // namespace SBPDFSecurity
