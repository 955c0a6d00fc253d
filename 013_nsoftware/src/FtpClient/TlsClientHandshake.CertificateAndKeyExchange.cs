/*
 * Parses the Certificate, CertificateVerify, ServerKeyExchange and CertificateRequest handshake
 * messages, each in its own state machine class that reads from a ByteReader and writes into the
 * owning TlsClientHandshake. Each MoveNext starts RunAsync, which ends by setting State to -2 and
 * completing the AsyncTaskMethodBuilder with SetResult or SetException. The machines share
 * Owner.bkg, which decides whether a message is accepted and is advanced as messages are handled:
 * the extension-based CertificateRequest expects 31 and sets 3, Certificate accepts 3 or 31 under
 * blc and sets 4, and CertificateVerify expects 4 and sets 8. Results land in Owner.bkf: the first
 * certificate in f, key-share objects in frk, request bytes in fru, and the chosen signature
 * scheme in frv or frt. The ECDH and DH machines hand their parameter bytes and hash choice to
 * Owner.h before storing the share in frk.
 */
namespace FtpClient
{
    using System;
    using System.Threading.Tasks;
    internal sealed partial class TlsClientHandshake : IEncryptionStream
    {
        /// <summary>
        /// Handles a Certificate message: it checks bkg, walks the certificate list, stores the
        /// first entry as bkf.f, passes the whole list to Owner.DC and, for key types 13 and 14,
        /// builds the key share from the certificate. Consumed counts header bytes, while
        /// ReadLength counts bytes inside the list against TotalLength.
        /// </summary>
        private sealed class CertificateStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine
        {
            private int Consumed;
            private ObjectList Certificates;
            private int TotalLength;
            private int ReadLength;
            private int Length;
            private byte[] Buffer;
            private int CertLength;
            private byte[] CertBuffer;
            private int ContentLength;
            private ObjectList ExtensionsA;
            private ObjectList ExtensionsB;
            private int ParsedLength;
            private KeyShareFactory Params;
            private EcdheKeyShare ConvertedParams;
            private EcdsaKeyInfo PublicKey;
            /// <summary>
            /// Set to -2 once RunAsync finishes, on success or on failure; none of these machines
            /// reads it back.
            /// </summary>
            public int State;
            public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;
            public ByteReader Reader;
            public int Cursor;
            public TlsClientHandshake Owner;
            public CertificateStateMachine() { }
            /// <summary>
            /// RunAsync is not awaited here. The builder's task completes only when RunAsync
            /// reaches SetResult or SetException, so anyone awaiting Builder.Task sees the outcome
            /// of the whole parse.
            /// </summary>
            void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
            {
                // The task is created before the work can complete on another thread.
                Task started = this.Builder.Task;
                this.RunAsync();
            }

            private async Task RunAsync()
            {
                try
                {
                    this.Owner.TP("Certificate message received");
                    // Under blc the message is accepted in bkg 3 or 31. Otherwise the accepted
                    // value depends on bka: 1 when bka is true, 3 when it is false. Any other
                    // value awaits Ih with the message name, and parsing continues if Ih returns.
                    if (this.Owner.blc)
                    {
                        if (this.Owner.bkg != 3 && this.Owner.bkg != 31)
                        {
                            await this.Owner.Ih("Certificate");
                        }
                    }
                    else if ((this.Owner.bka && this.Owner.bkg != 1) || (!this.Owner.bka && this.Owner.bkg != 3))
                    {
                        await this.Owner.Ih("Certificate");
                    }

                    this.Consumed = 0;
                    // Under blc a prefix comes before the list. Consumed counts one byte for bx
                    // plus Length for the sq call, and the bytes are then dropped by clearing
                    // Buffer. Example: a prefix length of 0 leaves Consumed at 1 before the list.
                    if (this.Owner.blc)
                    {
                        this.Length = this.Reader.bx();
                        this.Consumed++;
                        this.Buffer = this.Reader.sq(this.Length);
                        this.Consumed = this.Consumed + this.Length;
                        this.Buffer = null;
                    }

                    this.Certificates = new ObjectList();
                    // Each entry adds 3 to ReadLength for its bJ length field plus the certificate
                    // length, and under blc another 2 plus the parsed extension length. Example: a
                    // 900-byte certificate followed by an empty extension block adds 3 + 900 + 2 =
                    // 905.
                    this.TotalLength = this.Reader.bJ();
                    this.Consumed = this.Consumed + 3;
                    this.ReadLength = 0;
                    while (this.ReadLength < this.TotalLength)
                    {
                        this.CertLength = this.Reader.bJ();
                        this.ReadLength = this.ReadLength + 3;
                        // A zero-length entry is not added to Certificates. It also skips the
                        // extension read and the T check below, so only its three counted bytes
                        // advance ReadLength.
                        if (!(this.CertLength > 0))
                        {
                            continue;
                        }

                        this.CertBuffer = this.Reader.sq(this.CertLength);
                        this.Certificates.Add(this.CertBuffer);
                        this.ReadLength = this.ReadLength + this.CertLength;
                        if (this.Owner.blc)
                        {
                            this.ContentLength = this.Reader.ba();
                            this.ReadLength = this.ReadLength + 2;
                            if (this.ContentLength > 0)
                            {
                                this.ExtensionsA = new ObjectList();
                                this.ExtensionsB = new ObjectList();
                                // P fills both lists and returns the number of bytes it parsed.
                                // That count is added to ReadLength and must equal ContentLength;
                                // otherwise u is awaited with 50 and the message text. The lists
                                // are used only for this call and are dropped afterwards.
                                this.ParsedLength = TlsClientHandshake.P(this.Reader, 2, 2, 2, this.ExtensionsA, this.ExtensionsB);
                                this.ReadLength = this.ReadLength + this.ParsedLength;
                                if (this.ContentLength != this.ParsedLength)
                                {
                                    await this.Owner.u(50, "Invalid contentLen");
                                }

                                this.ExtensionsA = null;
                                this.ExtensionsB = null;
                            }
                        }

                        // When Owner.T returns false, the loop stops before ReadLength reaches
                        // TotalLength. Certificates already collected are still used below.
                        if (!this.Owner.T())
                        {
                            break;
                        }

                        this.CertBuffer = null;
                    }

                    // Only the first entry becomes bkf.f. With an empty list, bkf.f keeps whatever
                    // it held before this message.
                    if (this.Certificates.Count > 0)
                    {
                        this.Owner.bkf.f = new CertificateHandle2((byte[])this.Certificates[0]);
                    }

                    // A missing certificate is an error only when bka is false and bkh is true. In
                    // every other case DC is still awaited, with a null certificate and an empty
                    // list.
                    if (this.Owner.bkf.f == null)
                    {
                        if (!this.Owner.bka && this.Owner.bkh)
                        {
                            throw new EngineException(276, "Client did not send any certificates and SSLAuthenticateClients is true");
                        }
                    }

                    // DC receives both the leaf certificate and the full list, including the
                    // entries after the first.
                    await this.Owner.DC(this.Owner.bkf.f, this.Certificates);
                    // For key types 13 and 14 the key share comes from the certificate's key
                    // rather than from a ServerKeyExchange, which is why that machine awaits Ih
                    // for these types. The cast through object throws InvalidCastException if q
                    // returns something other than an EcdheKeyShare, as does the EcdsaKeyInfo
                    // cast; either exception goes to SetException below.
                    if (this.Owner.bkf.frl.y.j() == 13 || this.Owner.bkf.frl.y.j() == 14)
                    {
                        this.Params = KeyShareFactory.q();
                        this.ConvertedParams = (EcdheKeyShare)(object)this.Params;
                        this.PublicKey = (EcdsaKeyInfo)RevocationChecker.g(this.Owner.bkf.f);
                        this.ConvertedParams.o(this.PublicKey);
                        this.Owner.bkf.frk = this.Params;
                        this.Params = null;
                        this.ConvertedParams = null;
                        this.PublicKey = null;
                    }

                    // bkg moves to 4 only when bka is false or blc is true. CertificateVerify
                    // checks for 4 before parsing.
                    if (!this.Owner.bka || this.Owner.blc)
                        this.Owner.bkg = 4;

                }
                catch (System.Exception ex)
                {
                    // Every exception from the parse, including EngineException and failures
                    // inside awaited owner calls, is handed to the builder rather than rethrown.
                    this.State = -2;
                    this.Certificates = null;
                    this.Builder.SetException(ex);
                    return;
                }

                this.State = -2;
                this.Certificates = null;
                this.Builder.SetResult();
            }

            void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine) { }
        }

        /// <summary>
        /// Handles CertificateVerify. It reads the optional scheme and the signature, builds the
        /// value to check from Owner.DQ, settles on a scheme or hash name and awaits bkf.F. bkg
        /// goes from 4 to 8 only when that check passes.
        /// </summary>
        private sealed class CertificateVerifyStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine
        {
            private string SchemeName;
            private byte[] Signature;
            private byte[] Data;
            private bool UsesSha1;
            private byte[] ToVerify;
            private int Scheme;
            private bool IsValid;
            public int State;
            public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;
            public ByteReader Reader;
            public int Cursor;
            public TlsClientHandshake Owner;
            public CertificateVerifyStateMachine() { }
            void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
            {
                Task started = this.Builder.Task;
                this.RunAsync();
            }

            private async Task RunAsync()
            {
                try
                {
                    this.Owner.TP("CertificateVerify message received");
                    if (this.Owner.bkg != 4)
                    {
                        await this.Owner.Ih("CertificateVerify");
                    }

                    this.SchemeName = "";
                    // A scheme field is present only when bkf.o() or bkf.A() is true. Under A the
                    // raw value is kept in frt and SchemeName stays empty for now. Otherwise Iq
                    // turns the value into the name used below.
                    if (this.Owner.bkf.o() || this.Owner.bkf.A())
                    {
                        this.Scheme = this.Reader.ba();
                        if (this.Owner.bkf.A())
                        {
                            this.Owner.bkf.frt = this.Scheme;
                        }
                        else
                        {
                            this.SchemeName = TlsClientHandshake.Iq(this.Scheme);
                        }

                        // Ib runs only when bkx is set, and receives the scheme as formatted by
                        // HostnameMatcher.X.
                        if (this.Owner.bkx) this.Owner.Ib(string.Concat("CertificateVerify SignatureScheme:", HostnameMatcher.X(this.Scheme)));
                    }

                    // The value returned by Reader.ba is passed straight to sq as the size of the
                    // signature.
                    this.Signature = this.Reader.sq(this.Reader.ba());
                    this.Owner.Dn("signature", this.Signature);
                    this.Data = this.Owner.DQ();
                    this.Owner.Dn("data for h2 : hsMessages", this.Data);
                    this.UsesSha1 = this.Owner.bkf.f.XS() == 1;
                    // An empty SchemeName triggers a fallback based on f.XS() and frg. Example:
                    // with XS() returning 1 and frg at 2, the name goes from MD5SHA1 to SHA384.
                    // When XS() is not 1 the name is SHA1 and frg is ignored.
                    if (this.SchemeName.Length == 0)
                    {
                        this.SchemeName = this.UsesSha1 ? "MD5SHA1" : "SHA1";
                        if (this.UsesSha1 && this.Owner.bkf.frg == 1) this.SchemeName = "SHA256";
                        if (this.UsesSha1 && this.Owner.bkf.frg == 2) this.SchemeName = "SHA384";
                    }

                    this.ToVerify = null;
                    // ToVerify is built in one of three ways. Under bkf.i, Owner.A is called with
                    // null, bkf.D and Data. Under bkf.A, the name is replaced from frt through
                    // HostnameMatcher.L and bkf.A(Data, false) gives the value. Otherwise Data is
                    // hashed with the algorithm HashFactory.Js returns for SchemeName.
                    if (this.Owner.bkf.i())
                    {
                        this.ToVerify = this.Owner.A((byte[])null, this.Owner.bkf.D, this.Data);
                    }
                    else
                    {
                        if (this.Owner.bkf.A())
                        {
                            this.SchemeName = HostnameMatcher.L(this.Owner.bkf.frt);
                            this.ToVerify = this.Owner.bkf.A(this.Data, false);
                        }
                        else
                        {
                            this.ToVerify = HashFactory.Js(this.SchemeName).ComputeHash(this.Data);
                        }

                        this.Owner.Dn("toVerify", this.ToVerify);
                    }

                    // F receives the value, the signature and the final SchemeName. A false result
                    // is logged through TP and then throws EngineException 276, which the catch
                    // below passes to the builder.
                    this.IsValid = await this.Owner.bkf.F(this.ToVerify, this.Signature, this.SchemeName);
                    if (!this.IsValid)
                    {
                        this.Owner.TP("Could not validate client certificate verify message");
                        throw new EngineException(276, "Could not verify certificate verify signature");
                    }

                    // 8 is set only after a passing check, so a failed verification leaves bkg at
                    // its earlier value.
                    this.Owner.bkg = 8;
                }
                catch (System.Exception ex)
                {
                    this.State = -2;
                    this.SchemeName = null;
                    this.Signature = null;
                    this.Data = null;
                    this.ToVerify = null;
                    this.Builder.SetException(ex);
                    return;
                }

                this.State = -2;
                this.SchemeName = null;
                this.Signature = null;
                this.Data = null;
                this.ToVerify = null;
                this.Builder.SetResult();
            }

            void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine) { }
        }

        /// <summary>
        /// Dispatches ServerKeyExchange on the key type from bkf.frl.y.j(), passing Reader and
        /// Flags unchanged to the chosen owner method. It accepts the message only in bkg 1 and
        /// does not change bkg itself.
        /// </summary>
        private sealed class ServerKeyExchangeStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine
        {
            public int State;
            public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;
            public ByteReader Reader;
            public int Flags;
            public TlsClientHandshake Owner;
            private int KeyType;
            public ServerKeyExchangeStateMachine() { }
            void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
            {
                Task started = this.Builder.Task;
                this.RunAsync();
            }

            private async Task RunAsync()
            {
                try
                {
                    this.Owner.TP("ServerKeyExchange message received");
                    if (this.Owner.bkg != 1)
                    {
                        await this.Owner.Ih("ServerKeyExchange");
                    }

                    this.KeyType = this.Owner.bkf.frl.y.j();
                    // Types 13 and 14 get Ih instead of a parse, matching the Certificate machine,
                    // which builds their key share from the certificate. Any type not listed, 0
                    // included, goes to DW.
                    switch (this.KeyType)
                    {
                        case 1:
                        case 2:
                        {
                            await this.Owner.DK(this.Reader, this.Flags);
                            break;
                        }

                        case 11:
                        case 12:
                        case 15:
                        {
                            await this.Owner.Du(this.Reader, this.Flags);
                            break;
                        }

                        case 13:
                        case 14:
                        {
                            await this.Owner.Ih("ServerKeyExchange");
                            break;
                        }

                        default:
                        {
                            await this.Owner.DW(this.Reader, this.Flags);
                            break;
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    this.State = -2;
                    this.Builder.SetException(ex);
                    return;
                }

                this.State = -2;
                this.Builder.SetResult();
            }

            void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine) { }
        }

        /// <summary>
        /// Handles the CertificateRequest form accepted in bkg 31. It stores the leading
        /// length-prefixed bytes in bkf.fru, walks the extension block and writes a signature
        /// scheme supported by both sides into bkf.frv. On success bkg becomes 3 and bkf.fre is
        /// set.
        /// </summary>
        private sealed class CertificateRequestStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine
        {
            public int State;
            public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;
            public ByteReader Reader;
            /// <summary>
            /// Starts as the message length supplied by the caller and is reduced for every field
            /// read, so it decides when the extension loop ends.
            /// </summary>
            public int Remaining;
            public TlsClientHandshake Owner;
            private byte Length8;
            private ByteReader Extensions;
            private int ExtLength;
            private bool HasSignatureExtension;
            private int ExtensionType;
            private int ExtBytes;
            private int ExtensionCode;
            private ObjectList Offered;
            private ObjectList Supported;
            private int SelectedScheme;
            private int Index;
            private int Candidate;
            private int InnerIndex;
            public CertificateRequestStateMachine() { }
            void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
            {
                Task started = this.Builder.Task;
                this.RunAsync();
            }

            private async Task RunAsync()
            {
                try
                {
                    // The parse sits in its own method so that its early returns still reach
                    // SetResult below. Those returns leave bkg and fre untouched.
                    await this.ParseAsync();
                }
                catch (System.Exception ex)
                {
                    this.State = -2;
                    this.Extensions = null;
                    this.Builder.SetException(ex);
                    return;
                }

                this.State = -2;
                this.Extensions = null;
                this.Builder.SetResult();
            }

            private async Task ParseAsync()
            {
                this.Owner.TP("CertificateRequest message received");
                if (this.Owner.bkg != 31)
                {
                    await this.Owner.Ih("CertificateRequest");
                }

                // Remaining drops by one for this length byte, by Length8 for the bytes stored in
                // fru, and then by two for the extension length.
                this.Length8 = this.Reader.bx();
                this.Remaining--;
                this.Owner.bkf.fru = this.Reader.sq(this.Length8);
                this.Remaining = this.Remaining - this.Length8;
                this.Extensions = new ByteReader();
                this.ExtLength = this.Reader.ba();
                this.Remaining = this.Remaining - 2;
                // The extension bytes go to Extensions through j, and the loop below reads from
                // Extensions rather than from Reader.
                this.Extensions.j(this.Reader.sq(this.ExtLength));
                // If fewer bytes remain than the declared block, u is awaited with 40 and parsing
                // stops without changing bkg.
                if (this.Remaining < this.ExtLength)
                {
                    await this.Owner.u(40, "Failed to parse the extensions of CertificateRequest.");
                    return;
                }

                this.HasSignatureExtension = false;
                // Each pass subtracts four header bytes plus the payload. Example: with Remaining
                // at 17 and one extension carrying 13 payload bytes, 17 - 2 - 2 - 13 = 0 ends the
                // loop.
                while (this.Remaining > 0)
                {
                    this.ExtensionType = this.Extensions.ba();
                    this.Remaining = this.Remaining - 2;
                    this.ExtBytes = this.Extensions.ba();
                    this.Remaining = this.Remaining - 2 - this.ExtBytes;
                    // Extensions.JO() is the upper bound for ExtBytes. A larger value awaits u
                    // with 40 and stops parsing.
                    if (this.ExtBytes > this.Extensions.JO())
                    {
                        await this.Owner.u(40, "Invalid extension: bad length.");
                        return;
                    }

                    this.ExtensionCode = this.ExtensionType;
                    switch (this.ExtensionCode)
                    {
                        // Types 13 and 50 share parsing: p fills Offered from the payload, and o
                        // builds Supported from bki and blf.
                        case 13:
                        case 50:
                        {
                            this.Offered = new ObjectList();
                            TlsClientHandshake.p(this.Extensions, 2, 2, this.Offered);
                            this.Supported = TlsClientHandshake.o(this.Owner.bki, this.Owner.blf);
                            // An empty Supported awaits u with 40 and the blf value. If u returns,
                            // matching runs against an empty list and finds nothing.
                            if (this.Supported.Count == 0)
                            {
                                await this.Owner.u(40, string.Concat("Invalid signature schemes: ", this.Owner.blf));
                            }

                            // Selection follows the peer's order: the first offered value found
                            // anywhere in Supported wins. Example: Offered [5, 9, 7] against
                            // Supported [7, 9] selects 9. Zero stands for no match, so a scheme
                            // value of 0 is never selected.
                            this.SelectedScheme = 0;
                            for (this.Index = 0; this.Index < this.Offered.Count; this.Index++)
                            {
                                this.Candidate = (int)this.Offered[this.Index];
                                for (this.InnerIndex = 0; this.InnerIndex < this.Supported.Count; this.InnerIndex++)
                                {
                                    if (this.Candidate == (int)this.Supported[this.InnerIndex])
                                    {
                                        this.SelectedScheme = this.Candidate;
                                        break;
                                    }
                                }

                                if (this.SelectedScheme > 0)
                                {
                                    break;
                                }
                            }

                            // When nothing matched, u is awaited with 109.
                            if (this.SelectedScheme == 0)
                            {
                                await this.Owner.u(109, "No matching signature scheme.");
                            }

                            // Type 50 always writes frv and sets HasSignatureExtension, while type
                            // 13 writes frv only if no type 50 came before it. When both are
                            // present, either order ends with the type 50 choice.
                            if (this.ExtensionType == 50)
                            {
                                if (this.Owner.bkx) this.Owner.Ib(string.Concat("Selected Tls13_OurSignatureScheme(EXT_SIG_ALG_CERT):", HostnameMatcher.X(this.SelectedScheme)));
                                this.HasSignatureExtension = true;
                                this.Owner.bkf.frv = this.SelectedScheme;
                            }
                            else if (!this.HasSignatureExtension)
                            {
                                if (this.Owner.bkx) this.Owner.Ib(string.Concat("Selected Tls13_OurSignatureScheme(EXT_SIG_ALG):", HostnameMatcher.X(this.SelectedScheme)));
                                this.Owner.bkf.frv = this.SelectedScheme;
                            }

                            break;
                        }

                        default:
                        {
                            // Unknown types pass ExtBytes to Extensions.K and are logged through
                            // TP, and the loop then moves on to the next extension.
                            this.Extensions.K(this.ExtBytes);
                            this.Owner.TP(string.Concat("Unknown extention \"", this.ExtensionType.ToString(), "\" in the CertificateRequest, ignore it."));
                            break;
                        }
                    }
                }

                // 3 is one of the values the Certificate machine accepts under blc.
                this.Owner.bkg = 3;
                this.Owner.bkf.fre = true;
            }

            void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine) { }
        }

        /// <summary>
        /// Handles the CertificateRequest form accepted in bkg 1. It reads a count and that many bx
        /// values, then a ba-sized block whose sq result is not kept. Only bkf.fre is changed; bkg
        /// stays as it was.
        /// </summary>
        private sealed class LegacyCertificateRequestStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine
        {
            private int Count;
            private int[] Entries;
            private int ContextLength;
            private int Index;
            public int State;
            public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;
            public ByteReader Reader;
            public int Unused;
            public TlsClientHandshake Owner;
            public LegacyCertificateRequestStateMachine() { }
            void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
            {
                Task started = this.Builder.Task;
                this.RunAsync();
            }

            private async Task RunAsync()
            {
                try
                {
                    this.Owner.TP("CertificateRequest message received");
                    if (this.Owner.bkg != 1)
                    {
                        await this.Owner.Ih("CertificateRequest");
                    }

                    // bx values are assigned to byte fields elsewhere in this file, so Count
                    // ranges from 0 to 255. A count of 0 gives an empty array and skips the loop.
                    this.Count = this.Reader.bx() & 65535;
                    this.Entries = new int[this.Count];
                    for (this.Index = 0; this.Index < this.Count; this.Index++)
                    {
                        this.Entries[this.Index] = this.Reader.bx();
                    }

                    this.ContextLength = this.Reader.ba();
                    this.Reader.sq(this.ContextLength);
                    // fre is set even when Count is 0.
                    this.Owner.bkf.fre = true;

                }
                catch (System.Exception ex)
                {
                    this.State = -2;
                    this.Entries = null;
                    this.Builder.SetException(ex);
                    return;
                }

                this.State = -2;
                this.Entries = null;
                this.Builder.SetResult();
            }

            void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine) { }
        }

        /// <summary>
        /// Parses ECDH server parameters. Only curve type 3 is accepted, and its group and point
        /// are loaded into an EcdheKeyShare. Unless frl.y.cU() holds, the parameter bytes, the
        /// reader and the chosen hash go to Owner.h. The share is stored in bkf.frk only after that
        /// step succeeds.
        /// </summary>
        private sealed class EcdhKeyExchangeStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine
        {
            private KeyShareFactory Params;
            private int Start;
            private byte CurveType;
            private int End;
            private int Length;
            private byte[] PointBytes;
            private int Group;
            private byte[] Bytes;
            private EcdheKeyShare ConvertedParams;
            private bool UsePss;
            private string HashName;
            private int HashFamily;
            private int HashCode;
            public int State;
            public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;
            public ByteReader Reader;
            public int Remaining;
            public TlsClientHandshake Owner;
            public EcdhKeyExchangeStateMachine() { }
            void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
            {
                Task started = this.Builder.Task;
                this.RunAsync();
            }

            private async Task RunAsync()
            {
                try
                {
                    this.Params = KeyShareFactory.q();
                    // Start and End are Jy values taken before and after the parameters. Start and
                    // End - Start are passed to xD, and its result is what h receives.
                    this.Start = this.Reader.Jy();
                    this.CurveType = this.Reader.bx();
                    // Any curve type other than 3 throws EngineException carrying the type, which
                    // the catch hands to the builder.
                    if (this.CurveType == 3)
                    {
                        this.Group = this.Reader.ba() & 65535;
                        this.Owner.TP(string.Concat("Selected Group: ", HostnameMatcher.B(this.Group)));
                        // The point's size comes from one bx value masked to 0 to 255, so at most
                        // 255 bytes are requested.
                        this.Bytes = this.Reader.sq(this.Reader.bx() & 255);
                        this.ConvertedParams = (EcdheKeyShare)(object)this.Params;
                        this.ConvertedParams.T(this.Group, false);
                        this.ConvertedParams.Hc(this.Bytes);
                        this.Bytes = null;
                        this.ConvertedParams = null;
                    }
                    else
                    {
                        throw new EngineException(string.Concat("Unsupported curve type: ", this.CurveType.ToString()));
                    }

                    this.End = this.Reader.Jy();
                    this.Length = this.End - this.Start;
                    this.PointBytes = this.Reader.xD(this.Start, this.Length);
                    if (!this.Owner.bkf.frl.y.cU())
                    {
                        this.UsePss = false;
                        // Without a hash field, the default is MD5SHA1 when frl.y.cX() is true and
                        // SHA1 otherwise.
                        this.HashName = this.Owner.bkf.frl.y.cX() ? "MD5SHA1" : "SHA1";
                        if (this.Owner.bkf.o())
                        {
                            // Two bytes are read. The first byte alone picks MD5 through SHA512
                            // for values 1 to 6, and only other first bytes fall through to the
                            // combined HashCode. Example: bytes 8 and 5 give 8 << 8 | 5 = 2053,
                            // which means SHA384 with UsePss. Bytes 4 and 3 give SHA256 from the
                            // first byte alone.
                            this.HashFamily = this.Reader.bx();
                            this.HashCode = this.HashFamily << 8 | this.Reader.bx();
                            if (this.HashFamily == 1)
                                this.HashName = "MD5";
                            else if (this.HashFamily == 2)
                                this.HashName = "SHA1";
                            else if (this.HashFamily == 3)
                                this.HashName = "SHA224";
                            else if (this.HashFamily == 4)
                                this.HashName = "SHA256";
                            else if (this.HashFamily == 5)
                                this.HashName = "SHA384";
                            else if (this.HashFamily == 6)
                                this.HashName = "SHA512";
                            else if (this.HashCode == 2052 || this.HashCode == 2057)
                            {
                                this.HashName = "SHA256";
                                this.UsePss = true;
                            }
                            else if (this.HashCode == 2053 || this.HashCode == 2058)
                            {
                                this.HashName = "SHA384";
                                this.UsePss = true;
                            }
                            else if (this.HashCode == 2054 || this.HashCode == 2059)
                            {
                                this.HashName = "SHA512";
                                this.UsePss = true;
                            }
                            else
                            {
                                // An unknown value is only logged, and the default name chosen
                                // above is still passed to h.
                                this.Owner.TP(string.Concat("onServerECDHKeyExchange: Unknown hash algorithm value 0x", ByteSlicer.cA(this.HashCode)));
                            }
                        }

                        await this.Owner.h(this.PointBytes, this.Reader, this.HashName, this.UsePss);
                        this.HashName = null;
                    }

                    // Reached only when h succeeded or was skipped through cU, so any failure
                    // leaves frk unchanged.
                    this.Owner.bkf.frk = this.Params;

                }
                catch (System.Exception ex)
                {
                    this.State = -2;
                    this.Params = null;
                    this.PointBytes = null;
                    this.Builder.SetException(ex);
                    return;
                }

                this.State = -2;
                this.Params = null;
                this.PointBytes = null;
                this.Builder.SetResult();
            }

            void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine) { }
        }

        /// <summary>
        /// Parses DH server parameters into a share from KeyShareFactory.u and rejects a short key
        /// unless bkt is set. It then hands the parameter bytes and hash choice to Owner.h before
        /// storing the share in bkf.frk.
        /// </summary>
        private sealed class DhKeyExchangeStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine
        {
            private KeyShareFactory Params;
            private int Start;
            private int End;
            private int Length;
            private byte[] Bytes;
            private bool UsePss;
            private string HashName;
            private int HashCode;
            public int State;
            public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;
            public ByteReader Reader;
            public int Remaining;
            public TlsClientHandshake Owner;
            public DhKeyExchangeStateMachine() { }
            void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
            {
                Task started = this.Builder.Task;
                this.RunAsync();
            }

            private async Task RunAsync()
            {
                try
                {
                    this.Params = KeyShareFactory.u();
                    this.Start = this.Reader.Jy();
                    // Three length-prefixed values are read in a fixed order and passed to A, V
                    // and Hc; each ba value sets the size of the sq call that follows it.
                    this.Params.A(this.Reader.sq(this.Reader.ba()));
                    this.Params.V(this.Reader.sq(this.Reader.ba()));
                    this.Params.Hc(this.Reader.sq(this.Reader.ba()));
                    // The size test uses the byte length of Params.F(). Example: 128 bytes is 1024
                    // bits and passes, while 96 bytes is 768 bits and is rejected. Dj(2, 47) is
                    // awaited before EngineException 286 is thrown, and setting bkt skips the
                    // test.
                    if (!this.Owner.bkt && this.Params.F().Length * 8 < 1024)
                    {
                        await this.Owner.Dj(2, 47);
                        throw new EngineException(286, "Received a weak ephemeral Diffie-Hellman key (less than 1024 bits) in Server Key Exchange handshake message.");
                    }

                    this.End = this.Reader.Jy();
                    this.Length = this.End - this.Start;
                    this.Bytes = this.Reader.xD(this.Start, this.Length);
                    if (!this.Owner.bkf.frl.y.cU())
                    {
                        this.UsePss = false;
                        this.HashName = this.Owner.bkf.frl.y.cX() ? "MD5SHA1" : "SHA1";
                        if (this.Owner.bkf.o())
                        {
                            this.HashCode = this.Reader.ba();
                            // When cX() holds, the default becomes SHA256, or SHA384 when frg is
                            // 2, before the table below can override it.
                            if (this.Owner.bkf.frl.y.cX())
                            {
                                this.HashName = "SHA256";
                                if (this.Owner.bkf.frg == 2) this.HashName = "SHA384";
                            }

                            // Unlike the ECDH machine, the whole two-byte value is matched here.
                            // For example, 1025 selects SHA256, but 1027 matches nothing and keeps
                            // the default.
                            if (this.HashCode == 513)
                                this.HashName = "SHA1";
                            else if (this.HashCode == 1025)
                                this.HashName = "SHA256";
                            else if (this.HashCode == 1281)
                                this.HashName = "SHA384";
                            else if (this.HashCode == 1537)
                                this.HashName = "SHA512";
                            else if (this.HashCode == 2052 || this.HashCode == 2057)
                            {
                                this.HashName = "SHA256";
                                this.UsePss = true;
                            }
                            else if (this.HashCode == 2053 || this.HashCode == 2058)
                            {
                                this.HashName = "SHA384";
                                this.UsePss = true;
                            }
                            else if (this.HashCode == 2054 || this.HashCode == 2059)
                            {
                                this.HashName = "SHA512";
                                this.UsePss = true;
                            }
                            else
                            {
                                this.Owner.TP(string.Concat("onServerDHKeyExchange: Unknown hash algorithm value 0x", ByteSlicer.cA(this.HashCode)));
                            }
                        }

                        // h receives the same four inputs as in the ECDH machine: parameter bytes,
                        // reader, hash name and the PSS flag.
                        await this.Owner.h(this.Bytes, this.Reader, this.HashName, this.UsePss);
                        this.HashName = null;
                    }

                    // Assigned only when nothing above threw.
                    this.Owner.bkf.frk = this.Params;

                }
                catch (System.Exception ex)
                {
                    this.State = -2;
                    this.Params = null;
                    this.Bytes = null;
                    this.Builder.SetException(ex);
                    return;
                }

                this.State = -2;
                this.Params = null;
                this.Bytes = null;
                this.Builder.SetResult();
            }

            void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine) { }
        }

        private sealed partial class RsaParametersStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine
        {
            /// <summary>
            /// RSAParameters is a struct, so RsaParams is stored inline in this machine object.
            /// </summary>
            private System.Security.Cryptography.RSAParameters RsaParams;
            private int Cursor;
            private int Length;
            private byte[] Bytes;
            private bool Flag;
            private string Name;
            private int Index;
            public int State;
            public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;
            public ByteReader Message;
            public int Remaining;
            public TlsClientHandshake Owner;
            private System.Runtime.CompilerServices.TaskAwaiter Awaiter;
            public RsaParametersStateMachine() { }
        }
    }
}
