using System.Collections;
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
using __PDF = Pdf.__Global;
using __PDFNet = SBPDFNet.__Global;
namespace SBPDFCore {
          /// <summary>
          /// Orders cross-reference entries by their Ofs value, lowest first, so a sorted list
          /// walks the entries in the order their offsets rise. Both arguments are cast with "as"
          /// to TElPDFXrefEntry, so the comparer is meant only for lists that hold these entries.
          /// </summary>
          internal class TXrefSortByOfs : IComparer {
            public int Compare (object X, object Y) {
              // The sign of the difference gives the order: a negative result puts X before Y,
              // zero treats the two as equal, and a positive result puts X after Y. For example,
              // offsets 100 and 250 give -150, so the entry at 100 comes first. Entries with the
              // same offset compare equal, and their relative order is then up to the sort that
              // uses this comparer.
              int compare = (int) ((X as TElPDFXrefEntry).Ofs - (Y as TElPDFXrefEntry).Ofs);
              return compare;
            }
          }
}  // namespace SBPDFCore
