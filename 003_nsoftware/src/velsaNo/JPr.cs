/*
 * Holds the values of one object registered under the name KMIPObject: identifier, type, name,
 * group, label, key algorithm and size, linked id, data, key usage, curve, two flags and raw data.
 * Values enter through the constructors, the short accessor methods, and the forwarding methods
 * marked SpecialName. ES copies one instance into another, while xV makes a blank one. Byte arrays
 * are stored through aT.qd on every write path, but the data getter M() hands back the stored
 * array itself.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using velsaNo;
using aN;
using velsaNo.SBX509Ext;
using velsaNo.SBSocket;
using velsaNo.SBAsn1;
using velsaNo.SBAttrCert;
using velsaNo.SBCustomCrypto;
using velsaNo.SBOCSP;
using velsaNo.SBOfficeSecurity;
using velsaNo.SBCRLCommon;
using velsaNo.SBTSP;
using velsaNo.SBSignedBlobCommon;
using velsaNo.SBZip;
using velsaNo.SBOffice;
using velsaNo.SBLDAPUtils;
using velsaNo.SBTNEFStream;
using velsaNo.SBTNEF;
using velsaNo.SBSharedResource;
using velsaNo.SBSymmetricCrypto;
using velsaNo.SBX509;
using velsaNo.SBHTTP;
using velsaNo.SBMSTSP;
using velsaNo.SBOfficeCrypto;
using velsaNo.SBPDFDSSUtils;
using velsaNo.SBPort;
using velsaNo.SBTLS;
using velsaNo.SBDNSClient;
using velsaNo.SBHTTPCli;
using velsaNo.SBLDAPClient;
using velsaNo.SBPDFDSSCommon;
using velsaNo.SBPDFWSign;
using velsaNo.SBSASLCommon;
using velsaNo.SBXAdES;
using velsaNo.SBXKBAdES;
using velsaNo.SBXMLEncUtils;
using velsaNo.SBXMLSignUtils;
using velsaNo.SBCustomCertStorage;
using velsaNo.SBXMLEvents;
using velsaNo.SBXMLKeyInfoUtils;
using velsaNo.SBRandom;
using velsaNo.SBAdES;
using velsaNo.SBCMS;
using velsaNo.SBHTTPProxyClient;
using velsaNo.SBPGP;
using velsaNo.SBPadESCommon;
using velsaNo.SBPublicKeyCrypto;
using velsaNo.SBASN1Tree;
using velsaNo.SBBlackbox;
using velsaNo.SBDefaultCryptoProvider;
using velsaNo.SBCertValidation;
using velsaNo.SBWebSocket;
using velsaNo.SBEncryption;
using velsaNo.SBUtils;
using velsaNo.SBPDFDSSReader;
using velsaNo.SBPDFSecurity;
using velsaNo.SBPDFWriter;
using velsaNo.SBPDFSignatureAwareApp;
using velsaNo.SBUtilityStreams;
using velsaNo.SBWebSocketUtils;
using System.Windows.Forms;
using System.Security.AccessControl;
using velsaNo.SBMime;
using System.Security.Permissions;

#pragma warning disable 219, 649, 1574

namespace velsaNo
{
    [SecureBlackboxType("KMIPObject", 4865, "")]
    public class JPr : aw
    {

        /// <summary>
        /// Set only by the JPr(String) constructor and by ES; no setter method exists.
        /// </summary>
        protected String id;
        /// <summary>
        /// Stored with no range check through M(int) or the ag_ property.
        /// </summary>
        protected int objectType;
        protected String name;
        protected String group;
        protected String label;
        /// <summary>
        /// Written together with keyBits and curve, and only by p. Each of the three has a getter
        /// but no setter of its own.
        /// </summary>
        protected int keyAlgorithm;
        protected int keyBits;
        protected String linkedId;
        /// <summary>
        /// Starts as aT.P() and is always written through aT.qd, by X and by ES.
        /// </summary>
        protected byte[] data;
        protected int keyUsage;
        protected String curve;
        protected bool sensitive;
        protected bool extractable;
        /// <summary>
        /// The parameterless constructor does not set this field, so it is null until h or Ji
        /// writes it. ES does not copy it, so a copied object keeps its own rawData.
        /// </summary>
        protected byte[] rawData;

        //Methods and properties to support value cloning, initialization and lists

        public
        override
        void ES(aw source)
        {
            // A source that is not a JPr is passed to aT.c() before the casts. Every field except
            // rawData is then copied from it, with data going through aT.qd.
            if (!(source is JPr))
                aT.c();
            id = ((JPr)(source)).id;
            objectType = ((JPr)(source)).objectType;
            name = ((JPr)(source)).name;
            group = ((JPr)(source)).group;
            label = ((JPr)(source)).label;
            keyAlgorithm = ((JPr)(source)).keyAlgorithm;
            keyBits = ((JPr)(source)).keyBits;
            linkedId = ((JPr)(source)).linkedId;
            data = aT.qd(((JPr)(source)).data);
            keyUsage = ((JPr)(source)).keyUsage;
            curve = ((JPr)(source)).curve;
            sensitive = ((JPr)(source)).sensitive;
            extractable = ((JPr)(source)).extractable;
        }

        /// <summary>
        /// Returns a new blank JPr with constructor defaults, not a copy of this one.
        /// </summary>
        public
        override
        aw xV()
        {
            return new JPr();
        }

        //Public Worker Methods

        public void p(int algorithm, int bits, String curveName)
        {
            // The only way to set the algorithm, bit count and curve, and it always sets all three
            // at once.
            keyAlgorithm = algorithm;
            keyBits = bits;
            curve = curveName;
        }

        //Implementations of configuration properties

        public
        String f()
        {
            return id;
        }

        public
        int s()
        {
            return objectType;
        }
        public
        void M(int value)
        {
            objectType = value;
        }
        public
        String e()
        {
            return name;
        }
        public
        void o(String value)
        {
            name = value;
        }
        public
        void b(String value)
        {
            group = value;
        }
        public
        String P()
        {
            return label;
        }
        /// <summary>
        /// Only P pairs the getter and setter of one field. M(), M(int), X(), X(byte[]), h(),
        /// h(byte[]), v() and v(bool) share names across different fields; for example, M() reads
        /// data while M(int) writes objectType.
        /// </summary>
        public
        void P(String value)
        {
            label = value;
        }
        public
        int a()
        {
            return keyAlgorithm;
        }
        public
        int U()
        {
            return keyBits;
        }
        public
        String j()
        {
            return linkedId;
        }
        public
        void n(String value)
        {
            linkedId = value;
        }
        /// <summary>
        /// Returns the stored array itself, while X stores aT.qd(value).
        /// </summary>
        public
        byte[] M()
        {
            return data;
        }
        public
        void X(byte[] value)
        {
            data = aT.qd(value);
        }
        public
        int c()
        {
            return keyUsage;
        }
        public
        void R(int value)
        {
            keyUsage = value;
        }
        public
        String L()
        {
            return curve;
        }
        public
        bool X()
        {
            return sensitive;
        }
        public
        void Y(bool value)
        {
            sensitive = value;
        }
        public
        bool h()
        {
            return extractable;
        }
        public
        void v(bool value)
        {
            extractable = value;
        }
        public
        byte[] v()
        {
            return rawData;
        }
        public
        void h(byte[] value)
        {
            rawData = aT.qd(value);
        }

        //Constructors & destructors

        public
        JPr() : base()
        {
            // Every field except rawData gets a starting value: empty text, zero or false, and
            // aT.P() for data.
            id = "";
            objectType = 0;
            name = "";
            group = "";
            label = "";
            keyAlgorithm = 0;
            keyBits = 0;
            linkedId = "";
            data = aT.P();
            keyUsage = 0;
            curve = "";
            sensitive = false;
            extractable = false;
        }

        [SecureBlackboxMethod("", true)]
        public JPr(String value)
            : this()
        {
            // Runs the parameterless constructor first, then sets id.
            id = value;
        }

        public
         override
        void xC()
        {
            base.xC();
        }

        /// <summary>
        /// Returns id through f(); there is no matching way to change it after construction.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName()]
        public String kf()
        {
            JPr self = this;
            return self.f();
        }

        /// <summary>
        /// Reads through s and writes through M(int), so it holds objectType with no range check.
        /// </summary>
        [SecureBlackboxProperty("KMIPObjectType")]
        public int ag_
        {
            get
            {
            JPr self = this;
                return self.s();
            }
            set
            {
                JPr self = this;
                self.M(value);
            }
        }
        /// <summary>
        /// z, JC, JJ, JW, JM, Jo and Ji each forward one value to a setter: name, group, label,
        /// linkedId, data, keyUsage and rawData, in that order.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName()]
        public void z(String value)
        {
            JPr self = this;
            self.o(value);
        }

        [System.Runtime.CompilerServices.SpecialName()]
        public void JC(String value)
        {
            JPr self = this;
            self.b(value);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public void JJ(String value)
        {
            JPr self = this;
            self.P(value);
        }
        /// <summary>
        /// Returns keyAlgorithm through a(); it changes only when p is called.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName()]
        public
        int ke()
        {
            JPr self = this;
            return self.a();
        }

        [System.Runtime.CompilerServices.SpecialName()]
        public
        void JW(String value)
        {
            JPr self = this;
            self.n(value);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public
        void JM(byte[] value)
        {
            JPr self = this;
            self.X(value);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public void Jo(int value)
        {
            JPr self = this;
            self.R(value);
        }
        [System.Runtime.CompilerServices.SpecialName()]
        public void Ji(byte[] value)
        {
            JPr self = this;
            self.h(value);
        }
    }
}
