/*
 * Several helpers for a networking and cryptography library share this file. KeyContainer holds
 * one RSA, DSA, ECDSA or EdDSA key, selected by KeyType, and exports public or private views of
 * it. Missing derived RSA or DSA values are filled in on export. SslConnection forwards socket and
 * TLS events to an SslEventSink, tagging each with its connection id. PacketBuffer and
 * NetworkPacketBuffer are byte buffers with a write cursor and a read cursor, delegating integer
 * layout to an IntegerCodec. The Dav classes are mutable records with memberwise cloning.
 */
using App.Cryptography;
using Filtering;
using System;
using System.Collections;
using System.Security.Cryptography;


namespace App.Cryptography
{
    /// <summary>
    /// Only one of the four key fields is meaningful at a time, chosen by KeyType. Every export
    /// method checks KeyType first and throws AtomException 288 on a mismatch.
    /// </summary>
    internal  class KeyContainer
    {
        /// <summary>
        /// 0 means no key (the value after Reset); 1 is RSA, 2 DSA, 3 ECDSA and 4 EdDSA, as tested
        /// by the Is* methods and the switch in HasPrivateKey.
        /// </summary>
        public int KeyType;
        public RSAParameters RsaKey;
        public DSAParameters DsaKey;
        public EccParameters EcdsaKey = new EccParameters();
        public EccParameters EddsaKey = new EccParameters();
        /// <summary>
        /// Metadata travels here under the reserved keys "__KEY_NAME__" and
        /// "__PUBLIC_KEY_PEM_BODY__", read and written through HeaderLookup. Reset empties it.
        /// </summary>
        public Hashtable Properties = new Hashtable();
        public KeyContainer()
        {
            // Going through Reset means a new container and a reset one start from the same state.
            Reset();
        }
        public bool HasPrivateKey()
        {
            // The export methods call this to decide whether private material may be exported.
            // KeyType 0 or any unknown value reaches the final return false.
            switch (KeyType)
            {
                case 1:
                    // && binds tighter than ||, so an RSA key counts as private when it has a
                    // modulus plus either D, or all four of P, Q, DP and DQ. InverseQ and Exponent
                    // are not required here.
                    return IsPresent(RsaKey.Modulus) && (IsPresent(RsaKey.D) || IsPresent(RsaKey.P) && IsPresent(RsaKey.Q) && IsPresent(RsaKey.DP) && IsPresent(RsaKey.DQ));
                case 2:
                    return IsPresent(DsaKey.P) && IsPresent(DsaKey.Q) && IsPresent(DsaKey.G) && IsPresent(DsaKey.X);
                case 3:
                    // For ECDSA, a private key is judged by _Unc alone; the curve and public
                    // fields are not checked.
                    return IsPresent(EcdsaKey._Unc);
                case 4:
                    // For EdDSA, only _ebH decides; ExportEddsaPrivate applies its own separate
                    // check _Oqb.
                    return IsPresent(EddsaKey._ebH);
                default:
                    break;
            }
            return false;
        }
        private static bool IsPresent(byte[] value)
        {
            // A null array and a zero-length array both count as absent.
            return value != null && value.Length != 0;
        }
        public bool IsRsa()
        {
            return KeyType == 1;
        }
        public bool IsDsa()
        {
            return KeyType == 2;
        }
        public bool IsEcdsa()
        {
            return KeyType == 3;
        }
        public bool IsEddsa()
        {
            return KeyType == 4;
        }
        /// <summary>
        /// Does not check HasPrivateKey, so it works on public-only and full keys alike. Only
        /// Exponent and Modulus are copied.
        /// </summary>
        public RSAParameters ExportRsaPublic()
        {
            if (KeyType != 1)
            {
                throw new AtomException(288, "Cannot export RSA parameters from a non-RSA key store.");
            }
            RSAParameters result = default(RSAParameters);
            result.Exponent = RsaKey.Exponent;
            result.Modulus = RsaKey.Modulus;
            return result;
        }
        public RSAParameters ExportRsaPrivate()
        {
            if (KeyType != 1)
            {
                throw new AtomException(288, "Cannot export RSA parameters from a non-RSA key store.");
            }
            if (!HasPrivateKey())
            {
                throw new AtomException(288, "Cannot export RSA private parameters.");
            }
            RSAParameters result = default(RSAParameters);
            result.Exponent = RsaKey.Exponent;
            result.Modulus = RsaKey.Modulus;
            result.P = RsaKey.P;
            result.Q = RsaKey.Q;
            result.DP = RsaKey.DP;
            result.DQ = RsaKey.DQ;
            result.InverseQ = RsaKey.InverseQ;
            result.D = RsaKey.D;
            // Missing DP, DQ and InverseQ are derived here before returning. Validation failures
            // surface as AtomException 280.
            result = CompleteRsaParameters(result);
            return result;
        }
        public DSAParameters ExportDsaPublic()
        {
            if (KeyType != 2)
            {
                throw new AtomException(288, "Cannot export DSA parameters from a non-DSA key store.");
            }
            DSAParameters result = default(DSAParameters);
            result.P = DsaKey.P;
            result.Q = DsaKey.Q;
            result.G = DsaKey.G;
            // When Y is absent but X is present, Y is computed from G, X and P. With neither
            // present, the export fails with code 280.
            if (DsaKey.Y == null)
            {
                if (DsaKey.X == null)
                {
                    throw new AtomException(280, "DSA key data contained no public or private values.");
                }
                // The completed parameters are stored back into DsaKey, so later exports and
                // KeyEquals see the computed Y.
                DsaKey = CompleteDsaParameters(DsaKey);
            }
            result.Y = DsaKey.Y;
            return result;
        }
        public DSAParameters ExportDsaPrivate()
        {
            if (KeyType != 2)
            {
                throw new AtomException(288, "Cannot export DSA parameters from a non-DSA key store.");
            }
            if (!HasPrivateKey())
            {
                throw new AtomException(288, "Cannot export DSA private parameters.");
            }
            DSAParameters result = default(DSAParameters);
            // Completion runs before copying, so the returned private view always carries Y, even
            // if only X was stored.
            DsaKey = CompleteDsaParameters(DsaKey);
            result.P = DsaKey.P;
            result.Q = DsaKey.Q;
            result.G = DsaKey.G;
            result.Y = DsaKey.Y;
            result.X = DsaKey.X;
            return result;
        }
        public EccParameters ExportEcdsaPublic()
        {
            if (KeyType != 3)
            {
                throw new AtomException(288, "Cannot export ECDSA parameters from a non-ECDSA key store.");
            }
            // The public view omits _Unc, the field HasPrivateKey treats as the ECDSA private
            // part.
            return new EccParameters
            {
                _cnG = EcdsaKey._cnG,
                _1WC = EcdsaKey._1WC,
                _w8h = EcdsaKey._w8h,
                _XOE = EcdsaKey._XOE
            };
        }
        public EccParameters ExportEcdsaPrivate()
        {
            if (KeyType != 3)
            {
                throw new AtomException(288, "Cannot export ECDSA parameters from a non-ECDSA key store.");
            }
            if (!HasPrivateKey())
            {
                throw new AtomException(288, "Cannot export ECDSA private parameters.");
            }
            return new EccParameters
            {
                _cnG = EcdsaKey._cnG,
                _1WC = EcdsaKey._1WC,
                _w8h = EcdsaKey._w8h,
                _XOE = EcdsaKey._XOE,
                _Unc = EcdsaKey._Unc
            };
        }
        public EccParameters ExportEddsaPublic()
        {
            if (KeyType != 4)
            {
                throw new AtomException(288, "Cannot export EdDSA parameters from a non-EdDSA key store.");
            }
            // Unlike ECDSA public export, EdDSA public export requires EddsaKey._F9h() to be true,
            // or it throws code 288.
            if (!EddsaKey._F9h())
            {
                throw new AtomException(288, "Cannot export EdDSA public parameters.");
            }
            return new EccParameters
            {
                _cnG = EddsaKey._cnG,
                _1WC = EddsaKey._1WC,
                _tkh = EddsaKey._tkh
            };
        }
        public EccParameters ExportEddsaPrivate()
        {
            if (KeyType != 4)
            {
                throw new AtomException(288, "Cannot export EdDSA parameters from a non-EdDSA key store.");
            }
            // EdDSA private export is gated by EddsaKey._Oqb() rather than HasPrivateKey.
            if (!EddsaKey._Oqb())
            {
                throw new AtomException(288, "Cannot export EdDSA private parameters.");
            }
            return new EccParameters
            {
                _cnG = EddsaKey._cnG,
                _1WC = EddsaKey._1WC,
                _tkh = EddsaKey._tkh,
                _ebH = EddsaKey._ebH
            };
        }

        /// <summary>
        /// For RSA and DSA the result comes from the byte length, rounded to the nearest multiple
        /// of 8. A 129-byte modulus gives (129+4)/8*8 = 16*8 = 128; a 256-byte one gives 260/8*8 =
        /// 256.
        /// </summary>
        public int GetKeySize()
        {
            if (IsRsa())
            {
                return (RsaKey.Modulus.Length + 4) / 8 * 8;
            }
            if (IsDsa())
            {
                return (DsaKey.P.Length + 4) / 8 * 8;
            }
            if (IsEcdsa())
            {
                // ECC sizes come from _M8C on the parameter object instead of an array length.
                return EcdsaKey._M8C();
            }
            if (IsEddsa())
            {
                return EddsaKey._M8C();
            }
            // A container with no key type reports 0.
            return 0;
        }

        /// <summary>
        /// The copy keeps only the public part of the key, and its Properties table starts empty. A
        /// KeyType 0 container yields an empty copy. For DSA, calling ExportDsaPublic can also fill
        /// in Y on this instance.
        /// </summary>
        public KeyContainer Duplicate()
        {
            KeyContainer obj = new KeyContainer
            {
                KeyType = KeyType
            };
            if (IsRsa())
            {
                obj.RsaKey = ExportRsaPublic();
            }
            else if (IsDsa())
            {
                obj.DsaKey = ExportDsaPublic();
            }
            else if (IsEcdsa())
            {
                obj.EcdsaKey = ExportEcdsaPublic();
            }
            else if (IsEddsa())
            {
                obj.EddsaKey = ExportEddsaPublic();
            }
            return obj;
        }

        /// <summary>
        /// Types must match, so two containers with KeyType 0 compare unequal. Private fields are
        /// compared too, so a public-only copy from Duplicate does not equal a full key with the
        /// same public values.
        /// </summary>
        public bool KeyEquals(KeyContainer other)
        {
            if (IsRsa() && other.IsRsa())
            {
                return BytesEqual(RsaKey.Exponent, other.RsaKey.Exponent) && BytesEqual(RsaKey.Modulus, other.RsaKey.Modulus) && BytesEqual(RsaKey.P, other.RsaKey.P) && BytesEqual(RsaKey.Q, other.RsaKey.Q) && BytesEqual(RsaKey.DP, other.RsaKey.DP) && BytesEqual(RsaKey.DQ, other.RsaKey.DQ) && BytesEqual(RsaKey.InverseQ, other.RsaKey.InverseQ) && BytesEqual(RsaKey.D, other.RsaKey.D);
            }
            if (IsDsa() && other.IsDsa())
            {
                // Besides the key numbers, DSA equality also requires matching J, Seed and
                // Counter.
                return BytesEqual(DsaKey.P, other.DsaKey.P) && BytesEqual(DsaKey.Q, other.DsaKey.Q) && BytesEqual(DsaKey.G, other.DsaKey.G) && BytesEqual(DsaKey.Y, other.DsaKey.Y) && BytesEqual(DsaKey.J, other.DsaKey.J) && BytesEqual(DsaKey.X, other.DsaKey.X) && BytesEqual(DsaKey.Seed, other.DsaKey.Seed) && DsaKey.Counter == other.DsaKey.Counter;
            }
            if (IsEcdsa() && other.IsEcdsa())
            {
                // ECDSA equality uses == on _cnG and BytesEqual on _w8h, _XOE and _Unc; _1WC is
                // not compared.
                return EcdsaKey._cnG == other.EcdsaKey._cnG && BytesEqual(EcdsaKey._w8h, other.EcdsaKey._w8h) && BytesEqual(EcdsaKey._XOE, other.EcdsaKey._XOE) && BytesEqual(EcdsaKey._Unc, other.EcdsaKey._Unc);
            }
            if (IsEddsa() && other.IsEddsa())
            {
                // EdDSA equality uses == on _cnG and BytesEqual on _tkh and _ebH.
                return EddsaKey._cnG == other.EddsaKey._cnG && BytesEqual(EddsaKey._tkh, other.EddsaKey._tkh) && BytesEqual(EddsaKey._ebH, other.EddsaKey._ebH);
            }
            return false;
        }

        public void Reset()
        {
            KeyType = 0;
            RsaKey = default(RSAParameters);
            DsaKey = default(DSAParameters);
            EcdsaKey = new EccParameters();
            EddsaKey = new EccParameters();
            Properties.Clear();
        }

        /// <summary>
        /// Modulus is mandatory, and at least one of Exponent or D must be present, else code 280.
        /// Derivation runs only when D, Exponent, P and Q are all present; otherwise the parameters
        /// return unchanged.
        /// </summary>
        private RSAParameters CompleteRsaParameters(RSAParameters parameters)
        {
            if (parameters.Modulus == null)
            {
                string message = "RSA key data contained no modulus.";
                throw new AtomException(280, message);
            }
            if (parameters.Exponent == null && parameters.D == null)
            {
                string message = "RSA key data contained no public or private values.";
                throw new AtomException(280, message);
            }
            try
            {
                // Each of DP, DQ and InverseQ is derived only if it is null, so values that are
                // already present are never overwritten.
                if (parameters.D != null && parameters.Exponent != null && parameters.P != null && parameters.Q != null)
                {
                    BigNumber d = new BigNumber(1, parameters.D);
                    BigNumber p = new BigNumber(1, parameters.P);
                    BigNumber q = new BigNumber(1, parameters.Q);
                    if (parameters.DP == null)
                    {
                        parameters.DP = d._kMd(p._Tcd(BigNumber._zFF))._ruB();
                    }
                    if (parameters.DQ == null)
                    {
                        parameters.DQ = d._kMd(q._Tcd(BigNumber._zFF))._ruB();
                    }
                    if (parameters.InverseQ == null)
                    {
                        parameters.InverseQ = q._Kbc(p)._ruB();
                    }
                }
            }
            catch (System.Exception)
            {
                // Any exception from the big-number arithmetic is replaced by AtomException 280,
                // so callers see one error type.
                string message = "Could not validate RSA key data.";
                throw new AtomException(280, message);
            }
            return parameters;
        }

        /// <summary>
        /// Callers pass DsaKey itself, so the P and Q check on the field and the G check on the
        /// argument read the same object.
        /// </summary>
        private DSAParameters CompleteDsaParameters(DSAParameters parameters)
        {
            if (DsaKey.P == null || DsaKey.Q == null || parameters.G == null)
            {
                string message = "DSA key data is missing one or more parameters.";
                throw new AtomException(280, message);
            }
            if (parameters.Y == null && parameters.X == null)
            {
                string message = "DSA key data contained no public or private values.";
                throw new AtomException(280, message);
            }
            // An existing Y is kept as is; it is computed from G, X and P only when absent.
            if (parameters.Y == null)
            {
                BigNumber g = new BigNumber(1, parameters.G);
                BigNumber p = new BigNumber(1, parameters.P);
                BigNumber x = new BigNumber(1, parameters.X);
                parameters.Y = g._dSh(x, p)._ruB();
            }
            return parameters;
        }

        public string GetKeyName()
        {
            // A missing name yields an empty string, not null.
            if (!Properties.ContainsKey("__KEY_NAME__"))
            {
                return "";
            }
            return (string)HeaderLookup._0EB(Properties, "__KEY_NAME__");
        }

        public void SetKeyName(string name)
        {
            HeaderLookup._rDF(Properties, "__KEY_NAME__", name);
        }
        public void SetPublicKeyPem(byte[] pemBody)
        {
            HeaderLookup._rDF(Properties, "__PUBLIC_KEY_PEM_BODY__", pemBody);
        }

        public byte[] GetPublicKeyPem()
        {
            // With no stored PEM body, the shared Constants._ztH array is returned.
            if (!HeaderLookup._PHA(Properties, "__PUBLIC_KEY_PEM_BODY__"))
            {
                return Constants._ztH;
            }
            return (byte[])HeaderLookup._0EB(Properties, "__PUBLIC_KEY_PEM_BODY__");
        }

        /// <summary>
        /// Two nulls are equal and a single null is unequal. Otherwise the answer comes from
        /// XmlBuilder._R2g.
        /// </summary>
        private bool BytesEqual(byte[] first, byte[] second)
        {
            if (first == null && second == null)
            {
                return true;
            }
            if (first != null && second != null && XmlBuilder._R2g(first, second))
            {
                return true;
            }
            return false;
        }
    }
}
namespace App.Cryptography
{
    /// <summary>
    /// Each callback below forwards to eventSink with connectionId as the first argument, so one
    /// sink can serve many connections.
    /// </summary>
    internal  class SslConnection : SocketConnectionBase, System.ICloneable, ISslEvents
    {
        /// <summary>
        /// Receives every forwarded event; it is set once in the constructor.
        /// </summary>
        private SslEventSink eventSink;
        /// <summary>
        /// Only nonzero versus zero matters: OnHandshakeStart sets it, and the first OnDataReceived
        /// call clears it.
        /// </summary>
        private int handshakeSkip;
        protected internal bool isEncrypted;
        protected internal string connectionId;
        /// <summary>
        /// Holds the last block passed to SetReceivedData or AppendReceived.
        /// </summary>
        private byte[] receivedData = Constants._ztH;

        /// <summary>
        /// The base constructor is given null as its first argument, and the socket and state are
        /// passed through.
        /// </summary>
        internal SslConnection(SslEventSink sink, System.Net.Sockets.Socket socket, object state, string id)
            : base(null, socket, state)
        {
            eventSink = sink;
            connectionId = id;
        }

        public void SetHostName(string hostName)
        {
            // Does nothing when _qob._VPb() returns null.
            if (_qob._VPb() != null)
            {
                _qob._VPb()._kdC(hostName);
            }
        }

        public string GetHostName()
        {
            if (_qob._VPb() != null)
            {
                return ((ISslInfo)_qob._VPb())._etC();
            }
            // "*" is what callers see when there is no _qob._VPb() object to ask.
            return "*";
        }

        public override void SetEncrypted(bool e)
        {
            isEncrypted = e;
        }

        public override bool IsEncrypted()
        {
            return isEncrypted;
        }

        public virtual void OnMessage(Filtering.OutputWriter writer)
        {
            _pQh(writer);
        }

        public string GetConnectionId()
        {
            return connectionId;
        }

        public byte[] GetReceivedData()
        {
            return receivedData;
        }

        public void SetReceivedData(byte[] data)
        {
            receivedData = data;
        }

        public void AppendReceived(byte[] buffer, int offset, int length)
        {
            // Despite the name, this replaces receivedData with the segment built by
            // DeviceInfoCodec._E0C. Earlier contents are not kept.
            SetReceivedData(DeviceInfoCodec._E0C(buffer, offset, length));
        }

        public string GetSessionLabel()
        {
            return _SUD();
        }

        public override void OnHandshakeStart()
        {
            // 16 serves only as a nonzero flag; OnDataReceived tests handshakeSkip > 0.
            handshakeSkip = (_AkE() ? 16 : 0);
        }

        public override void OnError(int code, string description)
        {
            eventSink._dSc(connectionId, code, description);
        }

        public override void OnClosed()
        {
            eventSink._exB(connectionId);
        }

        /// <summary>
        /// While handshakeSkip is nonzero, exactly one incoming chunk that starts with the bytes
        /// 20, 0, 0, 12 is swallowed and not relayed. Any other first chunk, a shorter one too, clears the flag
        /// and is delivered as usual.
        /// </summary>
        public override void OnDataReceived(byte[] data, bool endOfMessage)
        {
            if (handshakeSkip > 0 && data.Length >= 4 && data[0] == 20 && data[1] == 0 && data[2] == 0 && data[3] == 12)
            {
                handshakeSkip = 0;
                return;
            }
            handshakeSkip = 0;
            // Every chunk that is not swallowed is relayed with the endOfMessage flag unchanged.
            eventSink._qtg(connectionId, data, endOfMessage);
        }

        public override void OnConnectionFailed(int code, string description)
        {
            eventSink._X7E(connectionId, code, description);
        }

        public override void OnDisconnected(int code, string description)
        {
            eventSink._IGd(connectionId, code, description);
        }

        public override void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
        {
            eventSink._QTB(connectionId, certEncoded, certSubject, certIssuer, status, accept);
        }

        public override void FireSSLStatus(string message)
        {
            eventSink._tCE(connectionId, message);
        }

        /// <summary>
        /// In this and the two methods below, the event carries this connection's connectionId
        /// field, not the connectionId parameter.
        /// </summary>
        public void FireSSLClientAuthentication(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
        {
            eventSink._QTB(this.connectionId, certEncoded, certSubject, certIssuer, status, accept);
        }

        public void FireSSLStatus(string connectionId, string message)
        {
            eventSink._tCE(this.connectionId, message);
        }

        public void FireSSLConnectionRequest(string connectionId, string supportedCipherSuites, string supportedSignatureAlgs, int[] certStoreType, string[] certStore, string[] certPassword, string[] certSubject)
        {
            eventSink._mbg(this.connectionId, supportedCipherSuites, supportedSignatureAlgs, certStoreType, certStore, certPassword, certSubject);
        }

        public virtual object Clone()
        {
            // Always throws, so copying a connection through ICloneable is not possible.
            throw new AtomException(_9ud, "Clone is not supported by Connection.");
        }
    }
}
namespace App.Cryptography
{
    /// <summary>
    /// Writes go to data at position and advance both position and validLength. Reads advance only
    /// position and are limited by validLength. The *At methods touch neither cursor.
    /// </summary>
    internal  class PacketBuffer
    {
        /// <summary>
        /// Count of meaningful bytes in data; data itself may be larger when capacity was reserved.
        /// </summary>
        protected internal int validLength;
        protected internal IntegerCodec codec;
        /// <summary>
        /// Shared cursor: writes append here and reads consume from here. ResetPosition or
        /// SetPosition must move it back before reading what was written.
        /// </summary>
        protected internal int position;
        /// <summary>
        /// When true, EnsureCapacity grows by half again more than needed instead of by the exact
        /// shortfall.
        /// </summary>
        protected internal bool isGrowable;
        protected internal byte[] data = Constants._ztH;

        internal PacketBuffer()
        {
            // CreateCodec is virtual and called from this constructor, so a subclass override
            // decides the codec before any other constructor body runs.
            codec = CreateCodec();
        }

        // Create a packet from the given buffer.
        internal PacketBuffer(byte[] buffer, int start, int length)
            : this()
        {
            SetSegment(buffer, start, length);
        }

        // Create a packet from an array of bytes
        internal PacketBuffer(byte[] buffer)
            : this(buffer, 0, buffer.Length)
        {
        }

        // Create an empty packet with a fixed capacity.
        internal PacketBuffer(int capacity)
            : this(new byte[capacity])
        {
            // The array is allocated, but validLength is reset to 0, so the buffer starts with
            // capacity and no content.
            validLength = 0;
        }

        // Create an empty packet with a fixed capacity. Indicate if the packet capacity can automatically grow.
        internal PacketBuffer(int capacity, bool allowDynamicCapacity)
            : this(capacity)
        {
            isGrowable = allowDynamicCapacity;
        }

        // Override this method to use a different helper for converting bytes to numerals and vice versa.
        protected internal virtual IntegerCodec CreateCodec()
        {
            return new NativeIntegerCodec();
        }

        /// <summary>
        /// The bound is checked against data.Length, not validLength. For data of length 10,
        /// RemoveRange(3, 2) builds an 8-byte array from bytes 0–2 and 5–9.
        /// </summary>
        public void RemoveRange(int start, int length)
        {
            if (start + length > data.Length)
            {
                throw new AtomException("");
            }
            byte[] array = new byte[data.Length - length];
            if (start > 0)
            {
                _2Vb._FIA(data, 0, array, 0, start);
            }
            _2Vb._FIA(data, start + length, array, start, array.Length - start);
            data = array;
            // Both cursors move to the new end, so the buffer is left ready for appending and not
            // for reading.
            position = data.Length;
            validLength = data.Length;
        }

        public void SetData(byte[] buffer)
        {
            data = buffer;
            validLength = buffer.Length;
        }

        /// <summary>
        /// When the whole array is given, it is adopted directly with no new array. A segment goes
        /// through DeviceInfoCodec._E0C first.
        /// </summary>
        public void SetSegment(byte[] buffer, int start, int length)
        {
            if (start == 0 && length == buffer.Length)
            {
                SetData(buffer);
                return;
            }
            byte[] array = DeviceInfoCodec._E0C(buffer, start, length);
            SetData(array);
        }

        public void SetByte(int index, byte val)
        {
            data[index] = val;
        }

        public byte GetByte(int index)
        {
            return data[index];
        }

        /// <summary>
        /// The *At accessors work at absolute offsets and do no capacity or validLength checks, so
        /// the index must already lie inside data.
        /// </summary>
        public void WriteUInt16At(int start, long val16)
        {
            codec.WriteInteger(val16, data, start, 2);
        }

        public int ReadInt16At(int start)
        {
            // Casting to short keeps the sign: bytes decoding to 0xFFFF give -1 here but 65535
            // from ReadUInt16At.
            return (short)codec.ReadInteger(data, start, 2);
        }

        public int ReadUInt16At(int start)
        {
            return (int)(codec.ReadInteger(data, start, 2) & 65535);
        }

        public void WriteUInt32At(int start, long val32)
        {
            codec.WriteInteger(val32, data, start, 4);
        }

        public int ReadInt32At(int start)
        {
            // The int cast keeps only the low 32 bits of what the codec returns.
            return (int)codec.ReadInteger(data, start, 4);
        }

        public long ReadUInt32At(int start)
        {
            return codec.ReadInteger(data, start, 4);
        }

        public void WriteUInt24At(int start, int val24)
        {
            codec.WriteInteger(val24, data, start, 3);
        }

        public int ReadUInt24At(int start)
        {
            return (int)codec.ReadInteger(data, start, 3);
        }

        public void WriteUInt64At(int start, long val64)
        {
            codec.WriteInteger(val64, data, start, 8);
        }

        public long ReadUInt64At(int start)
        {
            return codec.ReadInteger(data, start, 8);
        }

        public void WriteBytesAt(int start, byte[] buffer)
        {
            CopyBytesAt(start, buffer, 0, buffer.Length);
        }

        public void CopyBytesAt(int start, byte[] buffer, int offset, int length)
        {
            _2Vb._FIA(buffer, offset, data, start, length);
        }

        public byte[] GetRange(int start, int length)
        {
            return DeviceInfoCodec._E0C(data, start, length);
        }

        public virtual int GetValidLength()
        {
            return validLength;
        }

        public virtual void CopyTo(int start, int length, byte[] dest, int destStart)
        {
            // Length is clamped to both the valid source bytes and the destination room. With
            // validLength 10, start 6, length 8, dest length 5 and destStart 2: min(4, 8) = 4,
            // then min(3, 4) = 3 bytes.
            length = System.Math.Min(validLength - start, length);
            length = System.Math.Min(dest.Length - destStart, length);
            _2Vb._FIA(data, start, dest, destStart, length);
        }

        public int GetPosition()
        {
            return position;
        }

        public void SetPosition(int index)
        {
            position = index;
        }

        public void Advance(int index)
        {
            position += index;
        }

        public virtual void Clear()
        {
            data = Constants._ztH;
            // Both cursors return to 0, and data is replaced by Constants._ztH.
            position = (validLength = 0);
        }

        public void ResetPosition()
        {
            position = 0;
        }

        public int GetRemaining()
        {
            return GetValidLength() - GetPosition();
        }

        /// <summary>
        /// When validLength fills data, the backing array itself is returned, so later writes
        /// through *At methods are visible to the caller.
        /// </summary>
        public virtual byte[] ToArray()
        {
            if (validLength == data.Length)
            {
                return data;
            }
            return DeviceInfoCodec._E0C(data, 0, validLength);
        }

        public byte[] GetBuffer()
        {
            return data;
        }

        /// <summary>
        /// Takes from startIndex up to validLength, ignoring position.
        /// </summary>
        public byte[] GetTail(int startIndex)
        {
            return DeviceInfoCodec._E0C(data, startIndex, validLength - startIndex);
        }

        /// <summary>
        /// The shortfall is how far position plus sizeNeeded reaches past data.Length; nothing
        /// happens when it is zero or negative. Only bytes before position are carried over into
        /// the new array.
        /// </summary>
        protected internal void EnsureCapacity(int sizeNeeded)
        {
            int num = position + sizeNeeded - data.Length;
            if (num > 0)
            {
                if (isGrowable)
                {
                    // Example: data length 10, position 10, need 4 gives a shortfall of 4. A
                    // growable buffer goes to 14 + 14/2 = 21; a non-growable one goes to exactly
                    // 14.
                    byte[] array = new byte[data.Length + num + (data.Length + num) / 2];
                    _2Vb._FIA(data, 0, array, 0, position);
                    data = array;
                    return;
                }
                byte[] array2 = new byte[data.Length + num];
                _2Vb._FIA(data, 0, array2, 0, position);
                data = array2;
            }
        }

        public void WriteBytes(byte[] buffer)
        {
            WriteSegment(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Copies length bytes from buffer at start to the cursor, then counts them as valid.
        /// </summary>
        public void WriteSegment(byte[] buffer, int start, int length)
        {
            EnsureCapacity(length);
            _2Vb._FIA(buffer, start, data, position, length);
            position += length;
            validLength += length;
        }

        /// <summary>
        /// The string is encoded by DeviceInfoCodec._uUe, and only the bytes ahead of its first
        /// zero byte are written.
        /// </summary>
        public void WriteCString(string value)
        {
            byte[] array = DeviceInfoCodec._uUe(value);
            int num = 0;
            while (num < array.Length && array[num] != 0)
            {
                num++;
            }
            WriteSegment(array, 0, num);
            if (num == array.Length)
            {
                WriteByteValue(0);
            }
        }

        public void WriteBool(bool value)
        {
            WriteRawByte(value ? ((byte)1) : ((byte)0));
        }

        public void WriteByteValue(int val8)
        {
            WriteRawByte((byte)val8);
        }

        public void WriteRawByte(byte val)
        {
            EnsureCapacity(1);
            // Space is reserved first, so the indexed store cannot run past the array.
            data[position++] = val;
            validLength++;
        }

        public void WriteUInt16(int val16)
        {
            WriteNumber(val16, 2);
        }

        public void WriteInt16(short val16)
        {
            WriteNumber(val16, 2);
        }

        public void WriteShortLong(long val16)
        {
            WriteNumber(val16, 2);
        }

        public void WriteUInt24(int val24)
        {
            WriteNumber(val24, 3);
        }

        public void WriteUInt32(int val32)
        {
            WriteNumber(val32, 4);
        }

        public void WriteInt32Long(long val32)
        {
            WriteNumber(val32, 4);
        }

        public void WriteUInt48(long val48)
        {
            WriteNumber(val48, 6);
        }

        public void WriteUInt64(long val64)
        {
            WriteNumber(val64, 8);
        }

        /// <summary>
        /// All fixed-width writes funnel here; the codec decides the byte order of the byteCount
        /// bytes.
        /// </summary>
        private void WriteNumber(long value, int byteCount)
        {
            EnsureCapacity(byteCount);
            codec.WriteInteger(value, data, position, byteCount);
            position += byteCount;
            validLength += byteCount;
        }

        /// <summary>
        /// The substring selected by DeviceInfoCodec._Y4h is encoded and written with a 4-byte
        /// length prefix.
        /// </summary>
        public void WriteStringRange(string value, int start, int length)
        {
            WritePrefixedBytes(DeviceInfoCodec._uUe(DeviceInfoCodec._Y4h(value, start, length)));
        }

        public void WriteStringPair(string first, string second)
        {
            WritePrefixedBytes(DeviceInfoCodec._wlD(first, second));
        }

        public void WriteAsciiString(string value)
        {
            WritePrefixedBytes(DeviceInfoCodec._uUe(value));
        }

        public virtual void WritePrefixedBytes(byte[] buffer)
        {
            WriteLengthPrefixed(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Reserving length + 4 up front allows at most one reallocation for the prefix and body
        /// together. The prefix is written through the codec as a 4-byte count of the bytes that
        /// follow.
        /// </summary>
        public void WriteLengthPrefixed(byte[] data, int start, int length)
        {
            EnsureCapacity(length + 4);
            WriteUInt32(length);
            WriteSegment(data, start, length);
        }

        /// <summary>
        /// The span is reserved, filled in place by ByteArrayUtil._ORG, and counted as written.
        /// </summary>
        public void WriteRandom(int numZeroBytes)
        {
            EnsureCapacity(numZeroBytes);
            ByteArrayUtil._ORG(data, position, numZeroBytes);
            position += numZeroBytes;
            validLength += numZeroBytes;
        }

        /// <summary>
        /// A first byte of 128 or more would read as negative in two's complement, so a 0 byte is
        /// prepended and counted. For bytes 0x80 0x01 0x02, the buffer gets length 4, then 0x00
        /// 0x80 0x01 0x02; a first byte below 128 is written with a plain length prefix.
        /// </summary>
        public void WriteMpint(byte[] buffer, int start, int length)
        {
            if ((buffer[start] & 0xFF) >= 128)
            {
                EnsureCapacity(length + 1);
                WriteUInt32(length + 1);
                WriteByteValue(0);
                WriteSegment(buffer, start, length);
            }
            else
            {
                WriteLengthPrefixed(buffer, start, length);
            }
        }

        /// <summary>
        /// Every checked read passes through here, and running past validLength throws
        /// AtomException 0, "Packet too short".
        /// </summary>
        protected internal void EnsureReadable(int lenToRead)
        {
            if (position + lenToRead > validLength)
            {
                throw new AtomException(0, "Packet too short.");
            }
        }

        /// <summary>
        /// Unlike ReadBytes, this performs no check; it clamps to the bytes left and returns how
        /// many were actually copied, which may be 0.
        /// </summary>
        public int ReadInto(byte[] dest, int start, int length)
        {
            length = System.Math.Min(validLength - position, length);
            _2Vb._FIA(data, position, dest, start, length);
            position += length;
            return length;
        }

        public byte[] ReadBytes(int length)
        {
            EnsureReadable(length);
            byte[] array = new byte[length];
            ReadInto(array, 0, length);
            return array;
        }

        /// <summary>
        /// Reads everything from position to validLength; at the end, this returns a zero-length
        /// array.
        /// </summary>
        public byte[] ReadRemaining()
        {
            return ReadBytes(validLength - position);
        }

        /// <summary>
        /// Scans from position for a 0 byte within validLength and throws if none is found. Bytes
        /// 'a' 'b' 0 at position 0 decode two bytes and leave position at 3, past the terminator.
        /// </summary>
        public string ReadCString()
        {
            int i = 0;
            for (i = position; i < validLength && data[i] != 0; i++)
            {
            }
            if (i >= validLength)
            {
                string message = "Could not find null terminator for string.";
                throw new AtomException(0, message);
            }
            string result = DeviceInfoCodec._i2d(data, position, i - position);
            position = i + 1;
            return result;
        }

        public bool ReadBool()
        {
            return ReadByte() != 0;
        }

        public byte ReadByte()
        {
            EnsureReadable(1);
            return data[position++];
        }

        /// <summary>
        /// The read is checked first, then the codec decodes numberOfBytes at the cursor, and
        /// position advances.
        /// </summary>
        public long ReadFixed(int numberOfBytes)
        {
            EnsureReadable(numberOfBytes);
            long num = codec.ReadInteger(data, position, numberOfBytes);
            position += numberOfBytes;
            return num;
        }

        public short ReadInt16()
        {
            return (short)ReadFixed(2);
        }

        public int ReadInt24()
        {
            return (int)ReadFixed(3);
        }

        /// <summary>
        /// Counts read here come back as int, and the string and mpint readers use them as byte or
        /// bit counts.
        /// </summary>
        public int ReadUInt32()
        {
            return (int)ReadFixed(4);
        }

        public long ReadUInt48()
        {
            return ReadFixed(6);
        }

        public long ReadUInt64()
        {
            return ReadFixed(8);
        }

        public string ReadEncodedString(string str)
        {
            return DeviceInfoCodec._dnb(ReadStringBytes(), str);
        }

        public string ReadNameList()
        {
            return DeviceInfoCodec._OZD(ReadStringBytes());
        }

        /// <summary>
        /// Reads a 4-byte length followed by that many bytes, the shape WriteLengthPrefixed
        /// produces.
        /// </summary>
        public virtual byte[] ReadStringBytes()
        {
            return ReadBytes(ReadUInt32());
        }

        public virtual byte[] ReadMpintBytes()
        {
            // The prefix is treated as a bit count and rounded up to whole bytes: 1024 gives 128
            // bytes, and 1 gives 1.
            return ReadBytes((ReadUInt32() + 7) / 8);
        }
    }
}
namespace App.Cryptography
{
    using System;

    /// <summary>
    /// Identical to PacketBuffer except for the codec. The implicit base constructor calls the
    /// overridden CreateCodec, so every constructor here ends up with a NetworkIntegerCodec.
    /// </summary>
    internal class NetworkPacketBuffer : PacketBuffer {
        internal NetworkPacketBuffer() {
        }

        // Create a packet from the given buffer.
        internal NetworkPacketBuffer(byte[] buffer, int start, int length) : this()
        {
            SetSegment(buffer, start, length);
        }

        // Create a packet from an array of bytes
        internal NetworkPacketBuffer(byte[] buffer)
            : this(buffer, 0, buffer.Length)
        {
        }

        // Create an empty packet with a fixed capacity.
        internal NetworkPacketBuffer(int capacity)
            : this(new byte[capacity])
        {
            // Same as the base capacity constructor: the array is allocated, and the buffer is
            // marked empty.
            validLength = 0;
        }

        // Override this method to use a different helper for converting bytes to numerals and vice versa.
        protected internal override IntegerCodec CreateCodec()
        {
            return new NetworkIntegerCodec();
        }
    }
    /// <summary>
    /// Fixes how multi-byte integers are laid out. PacketBuffer holds one and routes every
    /// fixed-width read and write through it.
    /// </summary>
    internal abstract class IntegerCodec
    {
        // Write the given value to the byte array. The number
        // of bytes is assumed to have been checked by the caller.
        public abstract void WriteInteger(long p0, byte[] p1, int p2, int p3);

        // Read the given number of bytes from the array, assuming it has
        // been checked by the caller.
        public abstract long ReadInteger(byte[] p0, int p1, int p2);
    }
    /// <summary>
    /// Delegates both directions to DeviceInfoCodec._SlD and _sTc.
    /// </summary>
    internal class NativeIntegerCodec : IntegerCodec
    {
        public override void WriteInteger(long value, byte[] buffer, int start, int length) 
        {
            DeviceInfoCodec._SlD(value, buffer, start, length);
        }

        public override long ReadInteger(byte[] buffer, int start, int length) 
        {
            return DeviceInfoCodec._sTc(buffer, start, length);
        }
    }
    /// <summary>
    /// Delegates both directions to DeviceInfoCodec._lVd and _kiC.
    /// </summary>
    internal class NetworkIntegerCodec : IntegerCodec
    {
        public override void WriteInteger(long value, byte[] buffer, int start, int length) 
        {
            DeviceInfoCodec._lVd(value, buffer, start, length);
        }

        public override long ReadInteger(byte[] buffer, int start, int length) 
        {
            return DeviceInfoCodec._kiC(buffer, start, length);
        }
    }
    /// <summary>
    /// Holds one property: namespace, name, status, value, language and description. Constructors
    /// without a namespace use "DAV:", the WebDAV core namespace.
    /// </summary>
    class DavProperty : DavPropertyBase
    {
        private const string DefaultNamespace = "DAV:";
        private string name;
        private int status;
        private string propertyValue;
        private string language;
        private string namespaceUri;
        private string description;

        public DavProperty()
            : this("DAV:", "", 0, "", "", "")
        {
        }

        public DavProperty(string name)
            : this("DAV:", name, 0, "", "", "")
        {
        }

        public DavProperty(string namespaceUri, string name)
            : this(namespaceUri, name, 0, "", "", "")
        {
        }

        /// <summary>
        /// All shorter constructors end here, with status 0 and empty strings for value, language
        /// and description. Arguments are stored as given, including null.
        /// </summary>
        public DavProperty(string namespaceUri, string name, int status, string value, string language, string description)
        {
            this.namespaceUri = namespaceUri;
            this.name = name;
            this.status = status;
            this.propertyValue = value;
            this.language = language;
            this.description = description;
        }

        public string GetDescription()
        {
            return description;
        }

        public string GetName()
        {
            return name;
        }

        public string GetNamespaceUri()
        {
            return namespaceUri;
        }

        public int GetStatus()
        {
            return status;
        }

        public string GetValue()
        {
            return propertyValue;
        }

        public string GetLanguage()
        {
            return language;
        }

        public void SetDescription(string value)
        {
            description = value;
        }

        public void SetName(string newName)
        {
            name = newName;
        }

        public void SetNamespaceUri(string newNamespaceUri)
        {
            namespaceUri = newNamespaceUri;
        }

        public void SetStatus(int newStatus)
        {
            status = newStatus;
        }

        public void SetValue(string newValue)
        {
            propertyValue = newValue;
        }

        public void SetLanguage(string newLanguage)
        {
            language = newLanguage;
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy; since every field is a string or an int, the clone
        /// shares no mutable state.
        /// </summary>
        public override object Clone()
        {
            return base.MemberwiseClone();
        }
    }
    /// <summary>
    /// Read-only after construction: there are getters but no setters.
    /// </summary>
    class DavResourceInfo : DavPropertyBase
    {
        private string createdTime;
        private string modifiedTime;
        private string contentType;
        private string displayName;
        private string language;
        private string path;
        private bool isCollection;

        public DavResourceInfo(string path, string displayName, string createdTime, string modifiedTime, string contentType, string language, bool isCollection)
        {
            this.createdTime = createdTime;
            this.modifiedTime = modifiedTime;
            this.contentType = contentType;
            this.displayName = displayName;
            this.language = language;
            this.path = path;
            this.isCollection = isCollection;
        }
        public DavResourceInfo(string path, string displayName, string createdTime, string modifiedTime, string contentType, string language)
            : this(path, displayName, createdTime, modifiedTime, contentType, language, false)
        {
        }

        /// <summary>
        /// Every string starts as "", so a default instance returns no nulls from its getters.
        /// </summary>
        public DavResourceInfo()
        {
            createdTime = "";
            modifiedTime = "";
            contentType = "";
            displayName = "";
            language = "";
            path = "";
            isCollection = false;
        }
        public string GetCreatedTime()
        {
            return createdTime;
        }
        public string GetModifiedTime()
        {
            return modifiedTime;
        }

        public string GetContentType()
        {
            return contentType;
        }

        public string GetDisplayName()
        {
            return displayName;
        }

        public string GetLanguage()
        {
            return language;
        }

        public string GetPath()
        {
            return path;
        }
        public bool IsCollection()
        {
            return isCollection;
        }

        public override object Clone()
        {
            return base.MemberwiseClone();
        }
    }
    /// <summary>
    /// Describes one listed entry. Depth, etag and owner are set after construction through
    /// setters, and the fields above them are visible to subclasses.
    /// </summary>
    class DavFileEntry : DavPropertyBase
    {
        protected internal string href;
        protected internal string displayName;
        protected internal bool isDirectory;
        protected internal bool isHidden;
        protected internal long size;
        protected internal string contentType;
        private int depth;
        /// <summary>
        /// etag and owner start as "", and depth starts at 0, whichever constructor runs.
        /// </summary>
        private string etag = "";
        private string owner = "";

        public DavFileEntry(string href, string displayName, bool isDirectory, bool isHidden, long size, string contentType)
        {
            this.href = href;
            this.displayName = displayName;
            this.isDirectory = isDirectory;
            this.isHidden = isHidden;
            this.size = size;
            this.contentType = contentType;
        }

        public DavFileEntry()
        {
            href = "";
            displayName = "";
            isDirectory = false;
            isHidden = false;
            size = 0;
            contentType = "";
        }

        public string GetHref()
        {
            return href;
        }

        public string GetDisplayName()
        {
            return displayName;
        }

        public bool IsDirectoryEntry()
        {
            return isDirectory;
        }

        public bool IsHiddenEntry()
        {
            return isHidden;
        }

        public long GetSize()
        {
            return size;
        }

        public string GetContentType()
        {
            return contentType;
        }

        public void SetDepth(int newDepth)
        {
            depth = newDepth;
        }

        public void SetEtag(string newEtag)
        {
            etag = newEtag;
        }

        public void SetOwner(string newOwner)
        {
            owner = newOwner;
        }

        public int GetDepth()
        {
            return depth;
        }

        public string GetEtag()
        {
            return etag;
        }

        public string GetOwner()
        {
            return owner;
        }

        /// <summary>
        /// A shallow copy suffices because all fields are strings or value types.
        /// </summary>
        public override object Clone()
        {
            return base.MemberwiseClone();
        }
    }
}
