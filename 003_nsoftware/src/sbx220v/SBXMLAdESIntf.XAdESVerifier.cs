/*
 * Sets up a verifier component that adds an XAdES processor to each XML verifier it prepares. sv
 * lets the base prepare the verifier, attaches a new TElXAdESVerifier, hands it to V and announces
 * it through W under a name built from ear. sl accepts a value only when it is a dpQ. ClassInfo
 * gives the shared metadata instance and a factory for new components.
 */
using System;
using System.ComponentModel;
using SBClient;
using SBConstants;
using SBStrUtils;
using SBUtils;
using SBX509;
using SBMessages;
using SBBinTools;
using SBXMLDefs;
using SBESTypes;
using SBASN1;
using SBASN1Tree;
using SBXMLEnc;
using SBSPMessages;
using SBUnicodeASN1;
using SBXAdESTypes;
using SBIPPDL;
using SBXMLDSigCore;
using SBDSigCrypto;
using SBXAdES;
using SBXMLSec;
using SBSHA;
using SBXMLSig;
using SBCRLCommon;
using SBHTTPCommon;
using SBHTTPSConnection;
using SBHTTPSClient;
using SBCustomCertStorage;
using SBWinCertStorage;
using SBCryptoProv;
using SBAlgorithmIdentifier;
using SBAsymmetricKeyMaterial;
using SBEncryptedPrivateKeyInfo;
using SBPKCS12;
using SBPEM;
using SBPointer;
using SBEncodedDataHelpers;
using SBMIME;
using SBASN1Template;
using SBPDF;
using SBOutlookCerts;
using SBJSONReader;
using SBJSONReaderHelpers;
using SBJSONBase;
using SBJSONBinding;
using SBJSONBindingHelpers;
using SBMessageProcessor;
using SBSessionPool;
using SBJOSE;
using SBJOSEClasses;
using SBJOSEProc;
using ECA33A73E09D20A6BFD9B3F00CE34E5E2BE45EE144C927EE06DFBE5D68019882E;
#pragma warning disable 0219
#pragma warning disable 0414
namespace sbx220v
{
    [RR("XAdESVerifier", 1797, "")]
    public class XAdESVerifierComponent : dGF
    {
        /// <summary>
        /// base.p is cleared on every call. base.eaq changes only for a dpQ value and otherwise
        /// keeps its previous value.
        /// </summary>
        protected override void sl(object value)
        {
            base.p = null;
            if (value is dpQ) base.eaq = (dpQ)value;
        }

        /// <summary>
        /// The processor is assigned to the verifier before V and W see it. Because the constructor
        /// set ear to XAdESVerifier, W receives the name
        /// XAdESVerifier.AfterPrepareVerifier.XAdESVerifier.
        /// </summary>
        protected override void sv(SBXMLSig.TElXMLVerifier verifier)
        {
            XAdESVerifierComponent self = this;
            base.sv(verifier);
            verifier.XAdESProcessor = new SBXMLAdESIntf.TElXAdESVerifier((System.ComponentModel.Component)null);
            self.V(verifier.XAdESProcessor);
            self.W(0, self.ear + ".AfterPrepareVerifier.XAdESVerifier", (object)verifier.XAdESProcessor);
        }

        /// <summary>
        /// ear is set after the base constructor runs, so every later sv call builds its name from
        /// XAdESVerifier.
        /// </summary>
        public XAdESVerifierComponent(object owner, object context) : base(owner, context)
        {
            base.ear = "XAdESVerifier";
        }
        public override void sG()
        {
            base.sG();
        }

        public override ZE.LR si()
        {
            return XAdESVerifierComponent.ClassInfo.Instance;
        }

        /// <summary>
        /// Instance is built once in the static constructor and returned by si. Cq returns a new
        /// XAdESVerifierComponent for owner and context.
        /// </summary>
        public class ClassInfo : dGF.FQ
        {
            internal static readonly XAdESVerifierComponent.ClassInfo Instance;
            public ClassInfo() : base()
            {
            }

            public override System.Type sn()
            {
                return typeof(XAdESVerifierComponent);
            }
            static ClassInfo()
            {
                Instance = new XAdESVerifierComponent.ClassInfo();
            }
            public override object Cq(object owner, object context)
            {
                return (object)new XAdESVerifierComponent(owner, context);
            }
        }
    }
}
