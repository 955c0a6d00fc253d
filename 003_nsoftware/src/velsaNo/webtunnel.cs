/*
 * Holds SSH settings and applies them to SSH client or server objects. It also wraps a TLS client
 * and a WebSocket client, both of which forward their callbacks to an owning component. Jfb keeps
 * plain fields with getter/setter pairs, and kO pushes them into an SSH object: first the
 * predefined configuration, then the algorithm lists, which are parsed by U, f, e, s and M. JfG
 * owns one TLS client (fcj), rebuilt by CreateClient, and reports every callback to C when the
 * owner implements ITLSClientEvents. Jfa opens a WebSocket through its HTTPS client and hands the
 * resulting client and socket to a JfX thread, which polls for data until the socket leaves state
 * 4 and then fires the disconnect event.
 */
using System;
using SBStrUtils = velsaNo.vr;
using SBX509 = velsaNo.uT;
using SBSimpleSSL = velsaNo.f6D;
using SBSSLCommon = velsaNo.f6C;
using SBSocket = velsaNo.LR;
using SBThreading = velsaNo.LGX;
using SBUtils = velsaNo.Mo;
using SBWebSocketClient = velsaNo.I3;
using SBWebSocketCommon = velsaNo.JXe;
using SBHTTPSClient = velsaNo.fmh;
using SBBufferUtils = velsaNo.Mc;
using SBSSHCommon = velsaNo.H5r;
using SBSSHClient = velsaNo.BKc;
using SBSSHServer = velsaNo.OWp;
using System.Collections;
using SBStringList = velsaNo.JV;

namespace velsaNo
{
    //------------------------------------------------------------------------------

    [aJ("SSHSettings", 2368, "")]
    public class Jfb : aw
    {
        /// <summary>
        /// Predefined configuration that kO passes to Configure before any other setting; kZ and f
        /// map it to and from the integers 0 to 3.
        /// </summary>
        public SBSSHCommon.TSBSSHPredefinedConfiguration b;
        /// <summary>
        /// Flag set that s rebuilds from bits 1 and 2 only; rJ sets it to 2.
        /// </summary>
        public short fcb;
        /// <summary>
        /// C, J, W, fcc and o hold the algorithm lists that kO passes to U, f, e, s and M in that
        /// order, for public key, key exchange, cipher, MAC and compression algorithms.
        /// </summary>
        public string C;
        public string J;
        public string W;
        public string fcc;
        public string o;
        /// <summary>
        /// Copied to AutoAdjustCiphers, and only when the target is a TElSSHClient.
        /// </summary>
        public bool fcd;
        /// <summary>
        /// Copied to CompressionLevel by kO; the default is 6.
        /// </summary>
        public int r;
        public bool E;
        /// <summary>
        /// Copied to DefaultWindowSize on clients and servers alike; the default is 2048000.
        /// </summary>
        public int n;
        /// <summary>
        /// Copied to MinWindowSize on clients and servers; the default is 2048.
        /// </summary>
        public int q;
        /// <summary>
        /// Copied to MaxSSHPacketSize on clients only; the default is 262144.
        /// </summary>
        public int fce;
        public bool x;
        public string i;
        /// <summary>
        /// Software name applied by kO; when it is empty, an existing SoftwareName on the SSH
        /// object is kept.
        /// </summary>
        public string fcf;
        public bool k;
        /// <summary>
        /// Exposed through ud and kN; rJ sets it to 45.
        /// </summary>
        public int fcg;
        public bool u;
        /// <summary>
        /// Strict key-exchange mode, copied only to TElSSHServer targets; the default is skmTry.
        /// </summary>
        public SBSSHCommon.TSBSSHStrictKexMode fch;
        /// <summary>
        /// Copied to AuthAgentForwarding, and only on TElSSHClient targets.
        /// </summary>
        public bool fci;
        public bool O;

        /// <summary>
        /// Maps the configuration enum to 0 to 3 in declaration order; any value outside the four
        /// cases reads as 0, the same as shpcDefault.
        /// </summary>
        public int kZ()
        {
            switch (b)
            {
                case SBSSHCommon.TSBSSHPredefinedConfiguration.shpcDefault:
                    return 0;

                case SBSSHCommon.TSBSSHPredefinedConfiguration.shpcCompatible:
                    return 1;

                case SBSSHCommon.TSBSSHPredefinedConfiguration.shpcComprehensiveInsecure:
                    return 2;

                case SBSSHCommon.TSBSSHPredefinedConfiguration.shpcHighlySecure:
                    return 3;

                default:
                    return 0;
            }
        }

        /// <summary>
        /// Inverse of kZ; a value other than 0 to 3 goes to aT.Ed with a message and b is not
        /// assigned.
        /// </summary>
        public void f([ar("SecureTransportPredefinedConfiguration")]int configuration)
        {
            switch (configuration)
            {
                case 0:
                    b = SBSSHCommon.TSBSSHPredefinedConfiguration.shpcDefault;
                    break;

                case 1:
                    b = SBSSHCommon.TSBSSHPredefinedConfiguration.shpcCompatible;
                    break;

                case 2:
                    b = SBSSHCommon.TSBSSHPredefinedConfiguration.shpcComprehensiveInsecure;
                    break;

                case 3:
                    b = SBSSHCommon.TSBSSHPredefinedConfiguration.shpcHighlySecure;
                    break;

                default:
                    aT.Ed(1048580, "Unsupported SSH base configuration");
                    break;
            }
        }

        public int uJ() => fcb;

        /// <summary>
        /// Rebuilds fcb from scratch, keeping only bits 1 and 2; for example flags 7 gives 3 and
        /// flags 4 gives 0, so stray bits are dropped rather than stored.
        /// </summary>
        public void s(int flags)
        {
            fcb = 0;
            if ((flags & 1) != 0)
                fcb |= 1;
            if ((flags & 2) != 0)
                fcb |= 2;
        }

        /// <summary>
        /// The accessor pairs below read and write the fields directly with no checks; kO is the
        /// point where the values take effect.
        /// </summary>
        public string uE() => C;

        public void e(string value) => C = value;

        public string ux() => J;

        public void P(string value) => J = value;

        public string uk() => W;

        public void a(string value) => W = value;

        public string uu() => fcc;

        public void U(string value) => fcc = value;

        public string ur() => this.o;

        public void j(string value) => this.o = value;

        public bool uO() => fcd;

        public void M(bool value) => fcd = value;

        public int uA() => this.r;

        public void c(int value) => this.r = value;

        public bool uV() => E;

        public void L(bool value) => E = value;

        public int uC() => n;

        public void X(int value) => n = value;

        public int uy() => q;

        public void h(int value) => q = value;

        public int ug() => fce;

        public void v(int value) => fce = value;

        public bool um() => x;

        public void kf(bool value) => x = value;

        public string uN() => i;

        public void kk(string value) => i = value;

        public string uT() => fcf;

        public void ks(string value) => fcf = value;

        public bool uH() => k;

        public void kr(bool value) => k = value;

        public int ud() => fcg;

        public void kN(int value) => fcg = value;

        public string uS() => "";

        public void kd(string value) { }

        public bool up() => false;

        public void ke(bool value) { }

        public string uW() => "";

        public void ky(string value) { }

        public string uQ() => "";

        public void kW(string value) { }

        public string ul() => "";

        public void ki(string value) { }

        public string uF() => "";

        public void kP(string value) { }

        public bool ui() => O;

        public void ka(bool value) => O = value;

        public bool uB() => u;

        public void kg(bool value) => u = value;

        public bool uZ() => fci;

        public void kU(bool value) => fci = value;

        /// <summary>
        /// Applies a public-key algorithm list to sshClass. Tokens are separated by ',' or ';'. A
        /// leading '-' disables the named algorithm, and '+' or no sign enables it. Enabled names
        /// get falling priorities in list order: for "a,-b,c", a gets 10000, b is disabled without
        /// using a number, and c gets 9999. The token "all" switches every index 0 to 45 on or off
        /// and sets no priority. Priorities restart at 10000 on each call.
        /// </summary>
        public void U(SBSSHCommon.TElSSHClass sshClass, string algorithms)
        {
            const int ALGORITHM_PRIORITY_START = 10000;
            var priorityIndex = ALGORITHM_PRIORITY_START;

            // Commas become semicolons so the single split below handles both separators.
            string s1 = SBStrUtils.__Global.StringReplace(algorithms, ",", ";");

            string[] list = SBStrUtils.__Global.StringSplit(s1, ';', true);
            for (int index = 0; index <= (list is null ? 0 : list.Length) - 1; index++)
            {
                // The enable flag is read from the token's leading character before that character
                // is stripped, so "-name" and "name" look up the same table entry.
                s1 = aT.b(list[index]);
                bool enable = true;
                if (s1[aT.f()] == '-')
                    enable = false;
                if ((s1[aT.f()] == '-') || (s1[aT.f()] == '+'))
                    s1 = SBStrUtils.__Global.StringRemove(s1, 0, 1);
                // "all" touches every algorithm index, but the token still runs through the name
                // lookup below.
                if (s1 == "all")
                {
                    for (short algorithm = 0, stop = 45; algorithm <= stop; algorithm++)
                    {
                        sshClass.set_PublicKeyAlgorithms(algorithm, enable);
                    }
                }
                // Linear search of the name table over indices 0 to 45; the break stops at the
                // first matching index.
                for (short algorithm = 0, stop = 45; algorithm <= stop; algorithm++)
                {
                    if (SBStrUtils.__Global.StringEquals(s1, SBSSHConstants.__Global.SSH2PublicStrings[algorithm], true))
                    {
                        sshClass.set_PublicKeyAlgorithms(algorithm, enable);
                        // Only enabled entries consume a priority, so disabled tokens do not leave
                        // gaps in the ordering.
                        if (enable)
                        {
                            sshClass.set_PublicKeyAlgorithmPriorities(algorithm, priorityIndex);
                            priorityIndex--;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Same parsing and priority rules as U, applied to key-exchange algorithms with indices 0
        /// to 28.
        /// </summary>
        public void f(SBSSHCommon.TElSSHClass sshClass, string algorithms)
        {
            const int ALGORITHM_PRIORITY_START = 10000;
            var priorityIndex = ALGORITHM_PRIORITY_START;


            string s1 = SBStrUtils.__Global.StringReplace(algorithms, ",", ";");

            string[] list = SBStrUtils.__Global.StringSplit(s1, ';', true);
            for (int index = 0; index <= (list is null ? 0 : list.Length) - 1; index++)
            {
                s1 = aT.b(list[index]);
                bool enable = true;
                if (s1[aT.f()] == '-')
                    enable = false;
                if ((s1[aT.f()] == '-') || (s1[aT.f()] == '+'))
                    s1 = SBStrUtils.__Global.StringRemove(s1, 0, 1);
                if (s1 == "all")
                {
                    for (short algorithm = 0, stop = 28; algorithm <= stop; algorithm++)
                    {
                        sshClass.set_KexAlgorithms(algorithm, enable);
                    }
                }
                for (short algorithm = 0, stop = 28; algorithm <= stop; algorithm++)
                {
                    if (SBStrUtils.__Global.StringEquals(s1, SBSSHConstants.__Global.SSH2KexStrings[algorithm], true))
                    {
                        sshClass.set_KexAlgorithms(algorithm, enable);
                        if (enable)
                        {
                            sshClass.set_KexAlgorithmPriorities(algorithm, priorityIndex);
                            priorityIndex--;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Same parsing and priority rules as U, applied to ciphers with indices 0 to 36. The
        /// enabled state is set through the sshClass indexer instead of a named setter.
        /// </summary>
        public void e(SBSSHCommon.TElSSHClass sshClass, string algorithms)
        {
            const int ALGORITHM_PRIORITY_START = 10000;
            var priorityIndex = ALGORITHM_PRIORITY_START;

            string s1 = SBStrUtils.__Global.StringReplace(algorithms, ",", ";");

            string[] list = SBStrUtils.__Global.StringSplit(s1, ';', true);
            for (int index = 0; index <= (list is null ? 0 : list.Length) - 1; index++)
            {
                s1 = aT.b(list[index]);
                bool enable = true;
                if (s1[aT.f()] == '-')
                    enable = false;
                if ((s1[aT.f()] == '-') || (s1[aT.f()] == '+'))
                    s1 = SBStrUtils.__Global.StringRemove(s1, 0, 1);
                if (s1 == "all")
                {
                    for (short algorithm = 0, stop = 36; algorithm <= stop; algorithm++)
                    {
                        sshClass[algorithm] = enable;
                    }
                }
                for (short algorithm = 0, stop = 36; algorithm <= stop; algorithm++)
                {
                    if (SBStrUtils.__Global.StringEquals(s1, SBSSHConstants.__Global.SSH2CipherStrings[algorithm], true))
                    {
                        sshClass[algorithm] = enable;
                        if (enable)
                        {
                            sshClass.set_EncryptionAlgorithmPriorities(algorithm, priorityIndex);
                            priorityIndex--;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Same parsing and priority rules as U, applied to MAC algorithms with indices 0 to 20.
        /// </summary>
        public void s(SBSSHCommon.TElSSHClass sshClass, string algorithms)
        {
            const int ALGORITHM_PRIORITY_START = 10000;
            var priorityIndex = ALGORITHM_PRIORITY_START;

            string s1 = SBStrUtils.__Global.StringReplace(algorithms, ",", ";");

            string[] list = SBStrUtils.__Global.StringSplit(s1, ';', true);
            for (int index = 0; index <= (list is null ? 0 : list.Length) - 1; index++)
            {
                s1 = aT.b(list[index]);
                bool enable = true;
                if (s1[aT.f()] == '-')
                    enable = false;
                if ((s1[aT.f()] == '-') || (s1[aT.f()] == '+'))
                    s1 = SBStrUtils.__Global.StringRemove(s1, 0, 1);
                if (s1 == "all")
                {
                    for (short algorithm = 0, stop = 20; algorithm <= stop; algorithm++)
                    {
                        sshClass.set_MacAlgorithms(algorithm, enable);
                    }
                }
                for (short algorithm = 0, stop = 20; algorithm <= stop; algorithm++)
                {
                    if (SBStrUtils.__Global.StringEquals(s1, SBSSHConstants.__Global.SSH2MacStrings[algorithm], true))
                    {
                        sshClass.set_MacAlgorithms(algorithm, enable);
                        if (enable)
                        {
                            sshClass.set_MacAlgorithmPriorities(algorithm, priorityIndex);
                            priorityIndex--;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Same parsing and priority rules as U, applied to compression algorithms with indices 0
        /// to 2.
        /// </summary>
        public void M(SBSSHCommon.TElSSHClass sshClass, string algorithms)
        {
            const int ALGORITHM_PRIORITY_START = 10000;
            var priorityIndex = ALGORITHM_PRIORITY_START;

            string s1 = SBStrUtils.__Global.StringReplace(algorithms, ",", ";");

            string[] list = SBStrUtils.__Global.StringSplit(s1, ';', true);
            for (int index = 0; index <= (list is null ? 0 : list.Length) - 1; index++)
            {
                s1 = aT.b(list[index]);
                bool enable = true;
                if (s1[aT.f()] == '-')
                    enable = false;
                if ((s1[aT.f()] == '-') || (s1[aT.f()] == '+'))
                    s1 = SBStrUtils.__Global.StringRemove(s1, 0, 1);
                if (s1 == "all")
                {
                    for (short algorithm = 0, stop = 2; algorithm <= stop; algorithm++)
                    {
                        sshClass.set_CompressionAlgorithms(algorithm, enable);
                    }
                }
                for (short algorithm = 0, stop = 2; algorithm <= stop; algorithm++)
                {
                    if (SBStrUtils.__Global.StringEquals(s1, SBSSHConstants.__Global.SSH2CompStrings[algorithm], true))
                    {
                        sshClass.set_CompressionAlgorithms(algorithm, enable);
                        if (enable)
                        {
                            sshClass.set_CompressionAlgorithmPriorities(algorithm, priorityIndex);
                            priorityIndex--;
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Fields are filled by rJ, so a new instance starts from the same defaults a reset gives.
        /// </summary>
        public Jfb()
        {
            Jfb self = this;

            self.rJ();
        }

        public override void xC() => base.xC();

        /// <summary>
        /// Restores every field to its default; the algorithm strings become empty, so kO leaves
        /// the algorithm choices made by Configure unchanged.
        /// </summary>
        public void rJ()
        {
            b = SBSSHCommon.TSBSSHPredefinedConfiguration.shpcDefault;
            fcb = 2;
            C = "";
            J = "";
            W = "";
            fcc = "";
            this.o = "";
            fcd = true;
            this.r = 6;
            E = false;
            n = 2048000;
            q = 2048;
            fce = 262144;
            x = false;
            i = "";
            fcf = "SecureBlackbox";
            k = false;
            fcg = 45;
            u = false;
            fch = SBSSHCommon.TSBSSHStrictKexMode.skmTry;
            fci = false;
            O = false;
        }

        public SBSSHCommon.TSBSSHPredefinedConfiguration rE() => b;

        /// <summary>
        /// Order matters here: Configure applies the predefined baseline first, and the algorithm
        /// lists then override it. Calling Configure afterwards would overwrite those list choices.
        /// Settings shared by both roles go to every SSH object. Client-only and server-only
        /// settings are applied through type checks, so an object of neither type receives only the
        /// shared ones.
        /// </summary>
        public void kO(SBSSHCommon.TElSSHClass sshClass)
        {
            Jfb self = this;

            sshClass.Configure(self.rE());
            self.U(sshClass, C);
            self.f(sshClass, J);
            self.e(sshClass, W);
            self.s(sshClass, fcc);
            self.M(sshClass, this.o);
            // A non-empty fcf always wins; otherwise a fixed default name is set only when the
            // object has no software name of its own.
            if (!aT.a(fcf))
                sshClass.SoftwareName = fcf;
            else if (aT.a(sshClass.SoftwareName))
                sshClass.SoftwareName = "SecureBlackbox";
            sshClass.ForceCompression = E;
            sshClass.CompressionLevel = this.r;
            sshClass.ObfuscateHandshake = x;
            sshClass.ObfuscationPassword = i;
            if (sshClass is SBSSHClient.TElSSHClient)
            {
                (sshClass as SBSSHClient.TElSSHClient).AutoAdjustCiphers = fcd;
                (sshClass as SBSSHClient.TElSSHClient).DefaultWindowSize = n;
                (sshClass as SBSSHClient.TElSSHClient).MinWindowSize = q;
                (sshClass as SBSSHClient.TElSSHClient).MaxSSHPacketSize = fce;
                (sshClass as SBSSHClient.TElSSHClient).RequestPasswordChange = k;
                (sshClass as SBSSHClient.TElSSHClient).AuthAgentForwarding = fci;
            }
            if (sshClass is SBSSHServer.TElSSHServer)
            {
                (sshClass as SBSSHServer.TElSSHServer).DefaultWindowSize = n;
                (sshClass as SBSSHServer.TElSSHServer).MinWindowSize = q;
                (sshClass as SBSSHServer.TElSSHServer).StrictKexMode = fch;
            }
        }

        /// <summary>
        /// Produces the provisional KEXINIT lines that the current settings would yield. It builds
        /// a throwaway client or server, configures it through kO and asks it for the lines. A null
        /// list returns at once, and a given list is cleared first. The finally block releases the
        /// temporary object even when kO or GetProvisionalKexInit throws.
        /// </summary>
        public void P(bool client, SBStringList.TElStringList lines)
        {
            Jfb self = this;

            if (lines == null)
                return;
            lines.Clear();
            SBSSHCommon.TElSSHClass sshClass;
            if (client)
                sshClass = new SBSSHClient.TElSSHClient(null);
            else
                sshClass = new SBSSHServer.TElSSHServer(null);
            try
            {
                self.kO(sshClass);
                sshClass.GetProvisionalKexInit(lines);
            }
            finally
            {
                object instance = sshClass;
                aT.j(ref instance);
                sshClass = (SBSSHCommon.TElSSHClass)instance;
            }
        }

        /// <summary>
        /// Returns one line of the client-side provisional KEXINIT list. An index outside 0 to 7
        /// returns "" without building anything, and an index past the list's end also returns "".
        /// The temporary list is released in the finally block.
        /// </summary>
        public string w(bool client, int index)
        {
            Jfb self = this;

            string result = "";
            if ((index < 0) || (index >= 8))
                return result;
            SBStringList.TElStringList list = new SBStringList.TElStringList();
            try
            {
                self.P(true, list);
                if (index < list.Count)
                    result = list[index];
            }
            finally
            {
                object instance = list;
                aT.j(ref instance);
                list = (SBStringList.TElStringList)instance;
            }
            return result;
        }

        /// <summary>
        /// Integer view of the predefined configuration; reads go through kZ and writes through f,
        /// so values outside 0 to 3 are rejected there.
        /// </summary>
        [ar("SecureTransportPredefinedConfiguration")]
        public int u_
        {
            get
            {
                Jfb self = this;

                return self.kZ();
            }

            set
            {
                Jfb self = this;

                self.f(value);
            }
        }

        /// <summary>
        /// Accessors for the strict key-exchange mode, which kO applies only to servers.
        /// </summary>
        public SBSSHCommon.TSBSSHStrictKexMode rk() => fch;

        public void kM(SBSSHCommon.TSBSSHStrictKexMode mode) => fch = mode;
    }

    //------------------------------------------------------------------------------

    [ad("SSHSettingsList", "SSHSettings")]
    public class JfY : ac, IList
    {
        /// <summary>
        /// The list's factory overrides: xy creates an empty list of the same type, and xg creates
        /// a Jfb item with default settings.
        /// </summary>
        public override ac xy() => new JfY();

        public override aw xg() => new Jfb();

        public JfY()
        {
        }

        public override void xC() => base.xC();

        /// <summary>
        /// Copying from a list of another type calls aT.c before the base copy runs.
        /// </summary>
        public override void Ep(ac source)
        {
            if (!(source is JfY))
                aT.c();
            base.Ep(source);
        }
    }

    //------------------------------------------------------------------------------

    public class JfG : Jfw
    {
        /// <summary>
        /// The wrapped TLS client; CreateClient replaces it, and xC releases it.
        /// </summary>
        protected SBSimpleSSL.TElSimpleSSLClient fcj;
        /// <summary>
        /// Event sink taken from the owner when it implements ITLSClientEvents. Otherwise it stays
        /// null and every forwarding method below does nothing.
        /// </summary>
        protected ITLSClientEvents C;
        /// <summary>
        /// Bytes from the latest receive call; EQ resets it first, so a poll that finds no data
        /// leaves the value from aT.P.
        /// </summary>
        protected byte[] fck;

        /// <summary>
        /// Releases any existing client and creates a new one, which P configures. The constructor
        /// sets fcj to null beforehand, so the first call has nothing to release. OnError is
        /// attached to W on each new instance.
        /// </summary>
        private void CreateClient()
        {
            JfG self = this;

            if (fcj != null)
            {
                object instance = fcj;
                aT.j(ref instance);
                fcj = (SBSimpleSSL.TElSimpleSSLClient)instance;
            }
            fcj = new SBSimpleSSL.TElSimpleSSLClient(null);
            self.P(fcj);
            fcj.OnError += W;
        }

        /// <summary>
        /// Prepares the client before a connection. A faz.Q of 0 is replaced by 3, and the client
        /// is disabled only when faz.Q equals 1. A hook named for this step then runs with the
        /// client.
        /// </summary>
        protected void q()
        {
            JfG self = this;

            self.e();
            self.e(fcj);
            if (faz.Q == 0)
                faz.Q = 3;
            fcj.Enabled = faz.Q != 1;
            self.U(0, "TLSClient.BeforeOpenSession.TLSClient", fcj);
        }

        /// <summary>
        /// Runs after Open succeeds. When fax.k equals 3, the tunnel response headers and body are
        /// copied into fax; the connection info is always passed to fbf.
        /// </summary>
        protected void I()
        {
            if (fax.k == 3)
            {
                fax.D(fcj.WebTunnelResponseHeaders.Text);
                fax.z(fcj.WebTunnelResponseBody);
            }
            fbf.kN(fcj.ConnectionInfo);
        }

        /// <summary>
        /// Reacts only to incoming extensions. A non-empty PSK identity hint from the server is
        /// stored in fbf, sent to the sink as a notification and then passed to FireTLSPSK. That
        /// call uses the host the metaclass derives from the sender.
        /// </summary>
        protected override void Er(object sender, SBSSLCommon.TSBSSLExtensionDisposition disposition)
        {
            if (disposition == SBSSLCommon.TSBSSLExtensionDisposition.sslExtensionIncoming)
            {
                string hint = (fcj.PeerExtensions as SBSSLCommon.TElServerSSLExtensions).PSKIdentityHint;
                if (!aT.a(hint))
                {
                    fbf.aa(hint);
                    if (C != null)
                    {
                        C.FireNotification("TLSExtensions.PreSharedIdentityHint", hint);
                        C.FireTLSPSK(((Jfw.sV)xT()).a(sender), hint);
                    }
                }
            }
        }

        /// <summary>
        /// Byte counters that the constructor registers with fbf, so fbf reads the live totals from
        /// the current client.
        /// </summary>
        protected long U(object sender) => fcj.TotalBytesSent;

        protected long X(object sender) => fcj.TotalBytesReceived;

        /// <summary>
        /// Reads up to size bytes into fck. When wait is false, the read happens only if
        /// CanReceive(0) reports pending data. received starts at size and comes back as the actual
        /// count, and only that many bytes are copied: asking for 4096 when 10 arrive gives a
        /// 10-byte fck.
        /// </summary>
        protected void EQ(int size, bool wait)
        {
            byte[] buffer = null;
            fck = aT.P();
            buffer = aT.El(buffer, size);
            int received = size;
            try
            {
                if (wait || fcj.CanReceive(0))
                {
                    fcj.ReceiveData(ref buffer, ref received, wait);
                    fck = SBStrUtils.__Global.SBCopy(buffer, 0, received);
                }
            }
            catch (SBSocket.EElSocketError socketError)
            {
                if (socketError.ErrorCode == 96258)
                    zq.Ep(socketError, "Connection lost");
            }
            catch (Exception ex)
            {
                zq.Ep(ex, "Failed to receive data");
            }
        }

        /// <summary>
        /// The overrides below forward library callbacks unchanged to the sink. With no sink, the
        /// accept and abort arrays keep whatever the caller put in them.
        /// </summary>
        protected override void r(string operationId, string hashAlgorithm, string parameters, string data, string[] signedData)
        {
            if (C != null)
                C.FireExternalSign(operationId, hashAlgorithm, parameters, data, signedData);
        }

        protected override void m(string serverHost, string serverAddress, bool[] accept)
        {
            if (C != null)
                C.FireTLSCertValidate(serverHost, serverAddress, accept);
        }

        protected override void Q(string host, string names)
        {
            if (C != null)
                C.FireTLSCertNeeded(host, names);
        }

        protected override void l(string host, string hint)
        {
            if (C != null)
                C.FireTLSPSK(host, hint);
        }

        protected override void F(string host, bool[] abort)
        {
            if (C != null)
                C.FireTLSHandshake(host, abort);
        }

        protected override void O(string host, string version, string cipherSuite, byte[] connectionId, bool[] abort)
        {
            if (C != null)
                C.FireTLSEstablished(host, version, cipherSuite, connectionId, abort);
        }

        protected override void El(string host)
        {
            if (C != null)
                C.FireTLSShutdown(host);
        }

        /// <summary>
        /// The host and status are joined with ';' into one notification parameter.
        /// </summary>
        protected override void i(string host, string status)
        {
            if (C != null)
                C.FireNotification("TLSExtensions.CertificateStatus", host + ";" + status);
        }

        protected override void Eu(string eventId, string eventParam)
        {
            if (C != null)
                C.FireNotification(eventId, eventParam);
        }

        /// <summary>
        /// OnError handler for the TLS client; the error is forwarded with an empty message string.
        /// </summary>
        protected void W(object sender, int errorCode, bool fatal, bool remote)
        {
            if (C != null)
                C.FireError(errorCode, fatal, remote, "");
        }

        protected override string ki() => Jfc.a(fcj.Client);

        /// <summary>
        /// Falls back to the value stored in the TLS client when the base class returns null or an
        /// empty string.
        /// </summary>
        protected override string kB()
        {
            string result = base.kB();

            if (((result == null) ? 0 : result.Length) == 0)
                result = Jfc.I(fcj.Client);
            return result;
        }

        /// <summary>
        /// Stores the value in the base class and also pushes it into the TLS client, so kB and ki
        /// read the same setting.
        /// </summary>
        protected override void xl(string value)
        {
            base.xl(value);
            Jfc.c(fcj.Client, value);
        }

        public bool Y() => fcj.Active;

        /// <summary>
        /// b returns the last received bytes as a string, and K returns a clone, so callers cannot
        /// change fck.
        /// </summary>
        public string b() => SBUtils.__Global.StringOfBytes(fck);

        public byte[] K() => SBBufferUtils.__Global.CloneArray(fck);

        protected override string EQ(string name) => base.EQ(name);

        protected override void S(string name, string value) => base.S(name, value);

        /// <summary>
        /// A reset discards the old TLS client along with any state it held and starts over with a
        /// new one.
        /// </summary>
        protected override void xN()
        {
            JfG self = this;

            base.xN();
            self.CreateClient();
        }

        /// <summary>
        /// The owner becomes the event sink only if it implements ITLSClientEvents. The
        /// byte-counter callbacks are registered before the first client is created.
        /// </summary>
        public JfG(object owner, object parameters) : base(owner, parameters)
        {
            JfG self = this;

            if (owner is ITLSClientEvents)
                C = (ITLSClientEvents)owner;
            fcj = null;
            fbf.aX(U);
            fbf.aN(X);
            self.CreateClient();
        }

        /// <summary>
        /// The TLS client is released before the base teardown runs.
        /// </summary>
        public override void xC()
        {
            object instance = fcj;

            aT.j(ref instance);
            fcj = (SBSimpleSSL.TElSimpleSSLClient)instance;
            base.xC();
        }

        public void El(string address, int port)
        {
            JfG self = this;

            if (aT.a(address))
                aT.Ed(1048577, "No address specified");
            self.q();
            try
            {
                fcj.Address = address;
                fcj.Port = port;
                fcj.Open();
                self.I();
            }
            catch (Exception ex)
            {
                zq.Ep(ex, "Connection failed");
            }
        }

        /// <summary>
        /// Closes the TLS session; s runs in the finally block even when Close throws.
        /// </summary>
        public void a()
        {
            JfG self = this;

            try
            {
                try
                {
                    fcj.Close(false);
                }
                catch (Exception ex)
                {
                    zq.Ep(ex, "Disconnect failed");
                }
            }
            finally
            {
                self.s();
            }
        }

        public void e(string text)
        {
            try
            {
                fcj.SendText(text);
            }
            catch (Exception ex)
            {
                zq.Ep(ex, "Failed to send data");
            }
        }

        /// <summary>
        /// A null array is sent with length 0.
        /// </summary>
        public void h(byte[] data)
        {
            try
            {
                fcj.SendData(data, (data is null) ? 0 : data.Length);
            }
            catch (Exception ex)
            {
                zq.Ep(ex, "Failed to send data");
            }
        }

        /// <summary>
        /// Copies the stream to the connection in 102400-byte chunks until Read returns 0. For
        /// example, 250000 bytes go out as 102400, 102400 and 45200. The stream is not closed here.
        /// </summary>
        public void f(System.IO.Stream stream)
        {
            byte[] buffer = null;
            try
            {
                buffer = aT.El(buffer, 102400);
                int read;
                do
                {
                    read = stream.Read(buffer, 0, (buffer is null) ? 0 : buffer.Length);
                    if (read > 0)
                        fcj.SendData(buffer, read);
                }
                while (read > 0);
            }
            catch (Exception ex)
            {
                zq.Ep(ex, "Failed to send data");
            }
        }

        /// <summary>
        /// Returns what SendKeepAlive reports, or false after passing any exception to zq.Ep.
        /// </summary>
        public bool w()
        {
            bool result;
            try
            {
                result = fcj.SendKeepAlive();
            }
            catch (Exception ex)
            {
                result = false;
                zq.Ep(ex, "Operation failed");
            }
            return result;
        }

        /// <summary>
        /// v reads without blocking and returns only data already pending; c waits for data.
        /// </summary>
        public void v(int size)
        {
            JfG self = this;

            self.EQ(size, false);
        }

        public void c(int size)
        {
            JfG self = this;

            self.EQ(size, true);
        }

        /// <summary>
        /// The label is encoded as UTF-8 before being passed with the context to the TLS exporter.
        /// </summary>
        public byte[] K(string label, byte[] context, int length) => fcj.Client.GenerateExporter(SBStrUtils.__Global.StrToUTF8(label), context, length);

        /// <summary>
        /// Upgrades the connection with StartTLS, then refreshes the connection info held by fbf.
        /// </summary>
        public void G()
        {
            try
            {
                fcj.StartTLS();
                fbf.kN(fcj.ConnectionInfo);
            }
            catch (Exception ex)
            {
                zq.Ep(ex, "TLS connection error");
            }
        }

        public void P(bool value)
        {
            try
            {
                fcj.StopTLS(value);
            }
            catch (Exception ex)
            {
                zq.Ep(ex, "TLS connection error");
            }
        }

        /// <summary>
        /// Returns the shared metaclass instance, which creates JfG objects and reports their type.
        /// </summary>
        public override aN.sd xT() => sr.J;

        public new class sr : Jfw.sV
        {
            internal static readonly sr J;

            public sr()
            {
            }

            static sr()
            {
                J = new sr();
            }

            public override Type xH() => typeof(JfG);

            public override object p(object owner, object parameters) => new JfG(owner, parameters);
        }
    }

    //------------------------------------------------------------------------------

    public class JfX : SBThreading.TElThread
    {
        /// <summary>
        /// Client and socket come from Jfa.f; component may be null, in which case no events fire.
        /// </summary>
        private SBWebSocketClient.TElWebSocketClient client;
        private SBSocket.TElSocket socket;
        private IWebSocketClientEvents component;

        /// <summary>
        /// Thread body that pumps a WebSocket connection. It fires Connect with the
        /// Sec-WebSocket-Key taken from the parent HTTPS client's custom headers, or "" when the
        /// parent is another type. It then polls until the thread is terminated, the socket leaves
        /// state 4 or a receive throws. Afterwards it starts the close and keeps feeding data until
        /// the client becomes inactive or the socket leaves state 4. The finally block releases the
        /// client and fires Disconnect even if an earlier step threw.
        /// </summary>
        protected override void Execute()
        {
            JfX self = this;

            try
            {
                if (component != null)
                {
                    string key = "";
                    if (client.ParentObject is SBHTTPSClient.TElHTTPSClient)
                        key = (client.ParentObject as SBHTTPSClient.TElHTTPSClient).GetHeaderByName((client.ParentObject as SBHTTPSClient.TElHTTPSClient).RequestParameters.CustomHeaders, "Sec-WebSocket-Key");
                    component.FireConnect(key, client.ProtocolStr, client.ExtensionsStr);
                }
                while (true)
                {
                    if (self.Terminated || (socket.State != 4))
                    {
                        break;
                    }
                    try
                    {
                        // Sleeping 50 ms when nothing is pending keeps the loop from spinning at
                        // full CPU.
                        if (socket.CanReceive(0))
                            client.DataAvailable();
                        else
                            System.Threading.Thread.Sleep(50);
                    }
                    catch (Exception)
                    {
                        break;
                    }
                }
                // The close handshake and socket close are best effort; any exception here is
                // swallowed, so the finally block still runs.
                try
                {
                    client.Close(false);
                    while (true)
                    {
                        if (client.Active == false || (socket.State != 4))
                        {
                            break;
                        }
                        client.DataAvailable();
                    }
                    socket.Close(false);
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                object instance = client;
                aT.j(ref instance);
                client = (SBWebSocketClient.TElWebSocketClient)instance;
                if (component != null)
                    component.FireDisconnect();
            }
        }

        /// <summary>
        /// The thread is constructed with the base flag set to true and is started later by Resume
        /// in Jfa.f. FreeOnTerminate lets it dispose of itself, which is why Jfa.a only calls
        /// Terminate and drops its reference.
        /// </summary>
        public JfX(SBWebSocketClient.TElWebSocketClient client, SBSocket.TElSocket socket, IWebSocketClientEvents component) : base(true)
        {
            JfX self = this;

            this.client = client;
            this.socket = socket;
            this.component = component;
            self.FreeOnTerminate = true;
        }

        public override SBThreading.TElThread.MetaClass GetMetaClass() => sM.S;

        public new class sM : SBThreading.TElThread.MetaClass
        {
            internal static readonly sM S;

            public sM()
            {
            }

            static sM()
            {
                S = new sM();
            }

            public override Type get_ActualType() => typeof(JfX);
        }
    }

    //------------------------------------------------------------------------------

    public class Jfa : bs
    {
        /// <summary>
        /// The sink comes from the owner in EO. L and fcl are the WebSocket client and socket
        /// returned by StartWS. A non-null fcm marks the connection as open. fcn and J hold the
        /// subprotocol and extension strings.
        /// </summary>
        private IWebSocketClientEvents component;
        protected SBWebSocketClient.TElWebSocketClient L;
        protected SBSocket.TElSocket fcl;
        protected JfX fcm;
        protected string fcn;
        protected string J;

        private void ResetSettings()
        {
            fcn = "";
            J = "";
        }

        protected override void m(string serverHost, string serverAddress, bool[] accept)
        {
            if (component != null)
                component.FireTLSCertValidate(serverHost, serverAddress, accept);
        }

        protected override void r(string operationId, string hashAlgorithm, string parameters, string data, string[] signedData)
        {
            if (component != null)
                component.FireExternalSign(operationId, hashAlgorithm, parameters, data, signedData);
        }

        /// <summary>
        /// OnPong handler; a pong from the server is reported as a keep-alive response.
        /// </summary>
        protected void a(object sender)
        {
            if (component != null)
                component.FireKeepAliveResponse();
        }

        protected void I(object sender, string text, bool last)
        {
            if (component != null)
                component.FireTextData(text, last);
        }

        protected void a(object sender, byte[] data, bool last)
        {
            if (component != null)
                component.FireBinaryData(data, last);
        }

        /// <summary>
        /// Runs when the HTTPS client is about to use its WebSocket client. It applies the
        /// subprotocol and extension lists first, then hooks the pong, text and binary events, so
        /// this must happen before data flows.
        /// </summary>
        protected void X(object sender, SBWebSocketClient.TElWebSocketClient client, SBHTTPSClient.TElHTTPSClient httpClient)
        {
            Jfa self = this;

            self.q(client);
            client.OnPong += a;
            client.OnTextData += I;
            client.OnBinaryData += a;
        }

        /// <summary>
        /// Every redirection is allowed without checking the old or new URL.
        /// </summary>
        protected override void g(object sender, string oldUrl, ref string newUrl, ref bool allow) => allow = true;

        /// <summary>
        /// Asks the pump thread to stop and forgets it without waiting; the thread closes the
        /// client and socket on its own.
        /// </summary>
        protected void a()
        {
            if (fcm != null)
            {
                fcm.Terminate();
                fcm = null;
            }
        }

        /// <summary>
        /// Turns the comma-separated fcn and J strings into subprotocol and extension entries, each
        /// one marked active. Each entry may carry parameters after the first ';'. The part before
        /// it becomes the name, and the rest after it, passed through aT.b, becomes ParamStr. An
        /// entry with no ';' past the start position is used whole as the name, with empty
        /// parameters. Empty strings add nothing.
        /// </summary>
        protected void q(SBWebSocketClient.TElWebSocketClient client)
        {
            string[] parts;
            string item;
            int separatorPos;
            string name, parameters;

            if (!SBStrUtils.__Global.StringIsEmpty(fcn))
            {
                parts = SBStrUtils.__Global.StringSplit(fcn, ',', true);
                for (int index = 0, count = ((parts == null) ? 0 : parts.Length); index < count; index++)
                {
                    item = aT.b(parts[index]);
                    separatorPos = aT.EZ(item, ";");
                    if (separatorPos > aT.f())
                    {
                        name = aT.p(item, aT.f(), separatorPos + aT.s() - 1);
                        parameters = aT.b(aT.xJ(item, separatorPos + 1));
                    }
                    else
                    {
                        name = item;
                        parameters = "";
                    }
                    client.SubProtocols.Add(new SBWebSocketCommon.TElWebSocketSubProtocol()
                    {
                        Name = name,
                        Active = true,
                        ParamStr = parameters
                    });
                }
            }
            if (!SBStrUtils.__Global.StringIsEmpty(J))
            {
                parts = SBStrUtils.__Global.StringSplit(J, ',', true);
                for (int index = 0, count = ((parts == null) ? 0 : parts.Length); index < count; index++)
                {
                    item = aT.b(parts[index]);
                    separatorPos = aT.EZ(item, ";");
                    if (separatorPos > aT.f())
                    {
                        name = aT.p(item, aT.f(), separatorPos + aT.s() - 1);
                        parameters = aT.b(aT.xJ(item, separatorPos + 1));
                    }
                    else
                    {
                        name = item;
                        parameters = "";
                    }
                    client.Extensions.Add(new SBWebSocketCommon.TElWebSocketExtension()
                    {
                        Name = name,
                        Active = true,
                        ParamStr = parameters
                    });
                }
            }
        }

        /// <summary>
        /// The owner becomes the event sink only if it implements IWebSocketClientEvents.
        /// </summary>
        protected override void EO(object owner, object parameters)
        {
            if (owner is IWebSocketClientEvents)
                component = (IWebSocketClientEvents)owner;
        }

        /// <summary>
        /// Configures the HTTPS client p and hooks redirection and the WebSocket setup callback
        /// that applies protocols and extensions.
        /// </summary>
        protected override void ku()
        {
            Jfa self = this;

            self.M(p);
            p.OnRedirection += g;
            p.OnBeforeWebSocketClientUsed += X;
        }

        /// <summary>
        /// Connected means the pump thread exists and the WebSocket client reports itself active.
        /// </summary>
        public bool X() => fcm != null && L != null && L.Active;

        /// <summary>
        /// The "Extensions" property is stored locally in J, converted through the metaclass; other
        /// names go to the base class.
        /// </summary>
        protected override string EQ(string name)
        {
            if (aT.EW(name, "Extensions"))
                return xT().xA(J);
            else
                return base.EQ(name);
        }

        protected override void S(string name, string value)
        {
            if (aT.EW(name, "Extensions"))
                J = xT().L(value);
            else
                base.S(name, value);
        }

        /// <summary>
        /// A reset also clears the subprotocol and extension strings.
        /// </summary>
        protected override void xN()
        {
            Jfa self = this;

            base.xN();
            self.ResetSettings();
        }

        public Jfa(object owner, object parameters) : base(owner, parameters)
        {
            Jfa self = this;

            self.ResetSettings();
        }

        /// <summary>
        /// The pump thread is told to stop before the base teardown runs.
        /// </summary>
        public override void xC()
        {
            Jfa self = this;

            self.a();
            base.xC();
        }

        /// <summary>
        /// Opens a WebSocket connection. fcn is set before StartWS so that X, fired during StartWS,
        /// sees the requested subprotocols. Any status other than 101 (Switching Protocols) is
        /// treated as a failure. On success a new JfX thread takes the client, socket and sink and
        /// is resumed. On failure the thread is stopped: aY exceptions are rethrown, and others go
        /// to zq.Ep.
        /// </summary>
        public void f(string url, string protocols)
        {
            Jfa self = this;

            if (aT.a(url))
                aT.Ed(1048577, "No address specified");
            self.kO();
            try
            {
                fcn = protocols;
                self.U(0, "CWebSocketClient.BeforeConnect.HTTPSClient", p);
                int status = p.StartWS(url, out L, out fcl);
                if (status != 101)
                    aT.Ed(status, "Connection failed");
                fcm = new JfX(L, fcl, component);
                fcm.Resume();
            }
            catch (aY)
            {
                self.a();
                throw;
            }
            catch (Exception ex)
            {
                self.a();
                zq.Ep(ex, "Connection failed");
            }
        }

        /// <summary>
        /// Fires the before-disconnect hook with the HTTPS client, then stops the pump thread,
        /// which performs the close itself.
        /// </summary>
        public void w()
        {
            Jfa self = this;

            self.U(0, "CWebSocketClient.BeforeDisconnect.HTTPSClient", p);
            self.a();
        }

        /// <summary>
        /// R, U and M all require fcm to be set, so they can only be used between a successful f
        /// and a w.
        /// </summary>
        public void R(string text)
        {
            if (fcm == null)
                aT.Ed(1048579, "The client is not connected");
            try
            {
                L.SendText(text);
            }
            catch (Exception ex)
            {
                zq.Ep(ex, "Failed to send data");
            }
        }

        public void U(byte[] data)
        {
            if (fcm == null)
                aT.Ed(1048579, "The client is not connected");
            try
            {
                L.SendData(data);
            }
            catch (Exception ex)
            {
                zq.Ep(ex, "Failed to send data");
            }
        }

        /// <summary>
        /// Returns true once a ping is sent, not when it is answered; the pong arrives later
        /// through a(sender) as FireKeepAliveResponse.
        /// </summary>
        public bool M()
        {
            if (fcm == null)
                aT.Ed(1048579, "The client is not connected");
            bool result;
            try
            {
                L.Ping();
                result = true;
            }
            catch (Exception ex)
            {
                result = false;
                zq.Ep(ex, "Failed to send data");
            }
            return result;
        }
        
        /// <summary>
        /// Returns the shared metaclass instance, which creates Jfa objects and reports their type.
        /// </summary>
        public override aN.sd xT() => sk.K;

        public new class sk : bs.eJ
		{
			internal static readonly sk K;

        	public sk() : base() {}

        	static sk() 
        	{
        		K = new sk();
        	}

        	public override Type xH() => typeof(Jfa);
            public override object p(object owner, object parameters) => new Jfa(owner, parameters);
		}
    }
}
