/*
 * Holds the details of one signed part or entry of an office document: canonicalization and digest
 * method codes, the part's URI or path, content type, a relationship-part flag, a byte array and a
 * validity code. One of three loaders (s, N, P) fills it from an OpenXML part, a binary-format
 * entry or an OpenOffice entry. Each loader first calls Xr, so any field its source lacks keeps
 * its default. Reads go through the getters and the attribute-tagged properties m and l, and Ad
 * copies another instance field by field.
 */
namespace sbx240k
{
    [fw("OfficeSignedPart",4354,"")]
    public class Atf : fh
    {
        #region Fields
        public short n;
        public short u;
        public byte[] p;
        public string i;
        public string U;
        public bool t;
        public int Y;
        #endregion

        #region Methods
        public void s(SBOfficeSecurity.TElOfficeOpenXMLSignedPart part)
        {
            Atf self = this;
            self.Xr();
            n = part.CanonicalizationMethod;
            u = part.DigestMethod;
            i = part.URI;
            this.U = part.ContentType;
            this.t = part.IsRelationshipPart;
        }

        public void N(SBOfficeSecurity.TElOfficeBinarySignedEntry entry)
        {
            Atf self = this;
            self.Xr();
            u = entry.DigestMethod;
            i = entry.Path;
            this.U = entry.ContentType;
        }

        public void P(SBOfficeSecurity.TElOpenOfficeSignedEntry entry)
        {
            Atf self = this;
            self.Xr();
            u = entry.DigestMethod;
            i = entry.Path;
        }

        /// <summary>
        /// Sets the defaults: canonicalization 0, digest code 3, empty URI and content type, not a
        /// relationship part, validity 1. The byte array p is not touched here.
        /// </summary>
        public void Xr()
        {
            n = 0;
            u = 3;
            i = "";
            this.U = "";
            this.t = false;
            Y = 1;
        }

        public override fh BU()
        {
            return new Atf();
        }

        public override void Ad(fh source)
        {
            // A source that is not an Atf is first handed to fo.x(). Because p is an array, only
            // its reference is copied, so both objects share the same array.
            if (!((object)source is Atf)) fo.x();
            n = ((object)source as Atf).n;
            u = ((object)source as Atf).u;
            this.p = ((object)source as Atf).p;
            i = ((object)source as Atf).i;
            this.U = ((object)source as Atf).U;
            this.t = ((object)source as Atf).t;
            Y = ((object)source as Atf).Y;
        }

        /// <summary>
        /// Codes 0 to 7 pass through unchanged and any other value of n maps to 0. For example, 5
        /// gives 5, while 9 or -1 gives 0.
        /// </summary>
        public int XE()
        {
            switch (n)
            {
                case (short)0:
                    return 0;
                case (short)1:
                    return 1;
                case (short)2:
                    return 2;
                case (short)3:
                    return 3;
                case (short)4:
                    return 4;
                case (short)5:
                    return 5;
                case (short)6:
                    return 6;
                case (short)7:
                    return 7;
                default:
                    return 0;
            }
        }

        public string XU()
        {
            // The digest method code is turned into a hash algorithm id through SBXMLSec, and then
            // into a string by AAQ.lJ.
            return AAQ.lJ(SBXMLSec.__Global.DigestMethodToHashAlgorithm(u));
        }

        public string XV()
        {
            return i;
        }

        public string Xd()
        {
            return this.U;
        }

        public bool XC()
        {
            return this.t;
        }

        public int Xj()
        {
            return Y;
        }

        public Atf()
        {
            Atf self = this;
            self.Xr();
        }

        public override void BV()
        {
            base.BV();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Reads go through XE, so an out-of-range canonicalization code shows as 0.
        /// </summary>
        [fU("XMLCanonicalizationMethod")]
        public int m
        {
            get
            {
                Atf self = this;
                return self.XE();
            }
        }

        /// <summary>
        /// Reports Y, which Xr sets to 1 and which only Ad changes.
        /// </summary>
        [fU("SignatureValidity")]
        public int l
        {
            get
            {
                Atf self = this;
                return self.Xj();
            }
        }
        #endregion
    }
}
