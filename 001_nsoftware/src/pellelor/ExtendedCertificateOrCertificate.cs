/*
 * Encodes or step-by-step decodes an ASN.1 choice between a ryV kept in certificate and a ryl kept
 * in extendedCertificate. yN needs one of them set and hands encoding to it. U picks the
 * alternative once, from the byte at the first offset it sees, then forwards this and later calls
 * to that child, copying its n, l and j. Each call passes the bytes it consumed to rawBuffer.h,
 * and P returns rawBuffer's content once n is set, else the base C result.
 */
namespace pellelor {
    internal sealed class ExtendedCertificateOrCertificate : mi {

        internal ryV certificate = null;
        internal ryl extendedCertificate = null;

        internal rQN rawBuffer = new rQN (0);
        private bool choiceDetected = false;

        public ExtendedCertificateOrCertificate () {
        }

        public override void yN (mm encoder) {
            if (this.certificate == null && extendedCertificate == null) {
                throw new rQX (226, "None of the choices were specified in ExtendedCertificateOrCertificate.");
            }
            // When both are set, certificate wins and extendedCertificate is not written.
            if (this.certificate != null) {
                this.certificate.yN (encoder);
            } else if (extendedCertificate != null) {
                extendedCertificate.yN (encoder);
            }
        }

        public override int U (byte[] data, int offset) {
            // Once n is set, no bytes are read and offset comes back unchanged.
            if (n) {
                return offset;
            }
            else {
                int start = offset;
                if (this.certificate != null && this.certificate.n) this.certificate = null;
                if (extendedCertificate != null && extendedCertificate.n) extendedCertificate = null;
                // choiceDetected keeps the tag test to the first call that has data; later calls
                // go straight to the chosen child.
                if (!choiceDetected) {
                    // With no byte left, start equals offset, so an empty range is passed on and
                    // nothing is chosen yet.
                    if (!(offset < data.Length)) {
                        this.rawBuffer.h (data, start, offset);
                        return offset;
                    }
                    // In ASN.1, 160 is the constructed [0] tag and 48 is SEQUENCE; any other value
                    // throws.
                    if (Y (data, offset) == 160) {
                        extendedCertificate = new ryl ();
                        choiceDetected = true;
                    }
                    else if (Y (data, offset) == 48) {
                        this.certificate = new ryV ();
                        choiceDetected = true;
                    }
                    else {
                        throw new rQX (222, "Unrecognized ASN type found in ExtendedCertificateOrCertificate.");
                    }
                }
                if (extendedCertificate != null) {
                    offset = extendedCertificate.U (data, offset);
                    l = extendedCertificate.l;
                    this.j = extendedCertificate.j;
                    n = extendedCertificate.n;
                }
                else if (this.certificate != null) {
                    offset = this.certificate.U (data, offset);
                    l = this.certificate.l;
                    this.j = this.certificate.j;
                    n = this.certificate.n;
                }
                // Covers only this call's bytes: start 10 and a child return of 25 pass 15 bytes.
                this.rawBuffer.h (data, start, offset);
                return offset;
            }
        }

        public byte[] P () {
            if (n && this.rawBuffer.h () > 0)
                return this.rawBuffer.s ();
            else
                return base.C ();
        }

    }
}
