/*
 * Models a JOSE signing header, the kind JWS uses. It maps the signature algorithm between its
 * standard name and an integer code, and keeps certificateFormat, a bit set that selects which
 * certificate data vn adds. vn writes alg. For RSA, RSA-PSS and EC algorithms with any format bit
 * set, it first gathers the signing certificates into the base class's chain, then writes the
 * parts chosen by bits 1, 2 and 4. Bit 8 always ends in an exception.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace ipc200V
{
    internal sealed class bxZ : uZ
    {
        /// <summary>
        /// Codes 0..12 are the ones ParseAlgorithm assigns, and -1 means an unrecognized name.
        /// </summary>
        private int algorithm;

        /// <summary>
        /// Bit flags: 1, 2, 4 and 8, each read by x(), l(), I() and p() respectively.
        /// </summary>
        private int certificateFormat;

        /// <summary>
        /// Passed to mJ.k to select which certificates are gathered in vn.
        /// </summary>
        private pC certificateFilter = new pC();

        public bxZ()
        {
            TT();
        }

        public int a() 
        {
            return algorithm;
        }
        public void G(int value)
        {
            algorithm = value;
        }
        public string q()
        {
            return AlgorithmName(algorithm);
        }
        public void I(string value)
        {
            algorithm = ParseAlgorithm(value);
        }
        public override void TT()
        {
            base.TT();
            algorithm = 0;
            this.certificateFormat = 0;
            certificateFilter.x();
        }
        public bool V()
        {
            return algorithm == 0 || algorithm == 1 || algorithm == 2;
        }
        public bool e()
        {
            // The RSA family counts both RSASSA codes 3 to 5 and the PSS codes 9 to 11. H() covers
            // the EC codes 6 to 8.
            return algorithm == 3 || algorithm == 4 || algorithm == 5 || algorithm == 9 || algorithm == 10 || algorithm == 11;
        }
        public bool H()
        {
            return algorithm == 6 || algorithm == 7 || algorithm == 8;
        }
        public bool b()
        {
            return algorithm == 12;
        }
        public bool m()
        {
            return algorithm == -1;
        }
        public void p(string value)
        {
            certificateFilter.p(value);
        }
        public string u()
        {
            return certificateFilter.t();
        }
        public void H(int value)
        {
            this.certificateFormat = value;
        }
        public int c() 
        {
            return this.certificateFormat;
        }
        public bool x()
        {
            return (this.certificateFormat & 1) != 0;
        }
        public bool l()
        {
            return (this.certificateFormat & 2) != 0;
        }
        public bool I()
        {
            return (this.certificateFormat & 4) != 0;
        }
        public bool p()
        {
            return (this.certificateFormat & 8) != 0;
        }

        protected internal override void vn(Ob header)
        {
            uZ.j(header, "alg", q(), 2);
            // Example: certificateFormat 8 with RS256 fails the check below with error 205,
            // because none of bits 1, 2 or 4 is set.
            if (c() != 0 && (this.H() || this.e())) 
            {
                // The check fails when none of bits 1, 2 and 4 is set. It also fails when bwk.qM()
                // is false and pG.hu rejects bwk.XH().
                if (!(x() || this.l() || this.I()) || !bwk.qM() && !pG.hu(bwk.XH()))
                {
                    throw new pk(205, "Certificate must be set to an X.509 certificate for the specified IncludeCertificateFormat.");
                }
                base.q();
                Ob certificates = new Ob();
                mJ.k(bwk, certificateFilter.t(), certificates);
                for(int n = 0; n < certificates.y(); n++)
                {
                    // Each gathered certificate is handed to gN, after going through XX() and
                    // pG.hq.
                    gN(pG.hq(((mv)certificates.u(n)).XX()));
                }
            }
            pO chain = base.I();
            // Bit 1 writes the encoded chain only for RSA or EC algorithms, so it adds nothing for
            // HS or none.
            if (this.x())
            {
                if (this.e() || this.H()) 
                {
                    pC encoded = new pC();
                    uZ.G(chain, encoded);
                    base.p(encoded.t());
                }
            }

            if(this.l())
            {
                // Bits 2 and 4 read the first chain entry, chain.a(0), regardless of the
                // algorithm. Both can be set together.
                mv certificate = new mv(7, chain.a(0), "", "*");
                this.F(certificate.qv());
            }
            if(this.I())
            {
                mv certificate = new mv(7, chain.a(0), "", "*");
                this.b(certificate.qF());
            }
            if(this.p())
            {
                // Bit 8 throws only after the other selected parts have already been applied to
                // this header.
                throw new pk(206, "JWK is not yet implemented for IncludeCertificateFormat.");
            }
        }
        public override object Clone() { return this.MemberwiseClone(); }
        private static int ParseAlgorithm(string value)
        {
            pC name = new pC();
            name.p(value);
            if (name.b("HS256"))return 0;
            if (name.b("HS384"))return 1;
            if (name.b("HS512"))return 2;
            if (name.b("RS256"))return 3;
            if (name.b("RS384"))return 4;
            if (name.b("RS512"))return 5;
            if (name.b("ES256"))return 6;
            if (name.b("ES384"))return 7;
            if (name.b("ES512"))return 8;
            if (name.b("PS256"))return 9;
            if (name.b("PS384"))return 10;
            if (name.b("PS512"))return 11;
            if (name.b("none"))return 12;
            return -1;
        }
        private static string AlgorithmName(int value)
        {
            switch (value)
            {
            case 0: return "HS256";
            case 1: return "HS384";
            case 2: return "HS512";
            case 3: return "RS256";
            case 4: return "RS384";
            case 5: return "RS512";
            case 6: return "ES256";
            case 7: return "ES384";
            case 8: return "ES512";
            case 9: return "PS256";
            case 10: return "PS384";
            case 11: return "PS512";
            case 12: return "none";
            default: return "";
            }
        }
    }
}
