/*
 * duY keeps a string field and a dtX object. Its nested factory NX reads a string of
 * ';'-separated, '='-joined segments into a drH object, matching keys such as Format,
 * NameQualifier, IDType, SPNameQualifier, SPProvidedID and Value. s() reads two strings this way
 * into separate drH objects and returns gH for the pair.
 */
using System;

namespace sbx240K
{
    public class duY : zw
    {
        protected string fwi;
        protected dtX fwj;

        public duY(object owner, object pattern) : base(owner, pattern)
        {
            fwj = new dtX();
        }

        /// <summary>
        /// fwj is handed to Qe.G before the base step runs.
        /// </summary>
        public override void vo()
        {
            object tmp = fwj;
            Qe.G(ref tmp);
            fwj = (dtX)tmp;
            base.vo();
        }

        public string E() => fwi;
        public void X(string value) => fwi = value;

        public dtX G() => fwj;
        public string d(string i, string j) => drH.F(i, j);
        /// <summary>
        /// Both drH objects go to Qe.G in the finally block, so this happens even when reading
        /// either string throws.
        /// </summary>
        public bool s(string i, string j)
        {
            drH x = new drH();
            drH h = new drH();
            try
            {
                ((NX)vl()).W(i, x);
                ((NX)vl()).W(j, h);
                return x.gH(h);
            }
            finally
            {
                { object tmpObject = x; Qe.G(ref tmpObject); x = (drH)tmpObject; };
                { object tmpObject = h; Qe.G(ref tmpObject); h = (drH)tmpObject; };
            }
        }

        public override QH.Xe vl() => NX.Y;

        public new class NX : zw.Xd
        {
            internal static readonly NX Y;
            public NX()
            {
            }
            [System.Runtime.CompilerServices.SpecialName]
            public static NX X() => Y;
            [System.Runtime.CompilerServices.SpecialName]
            public override Type vf() => typeof(duY);
            static NX()
            {
                Y = new NX();
            }
            public override object w(object i, object j) => new duY(i, j);
            public override void vr()
            {
                base.vr();
            }
            public override void vq()
            {
                base.vq();
            }

            public virtual void W(string aValue, drH aPattern)
            {
                // T runs on the target before any field is set from the string.
                aPattern.T();

                string[] values = Qe.f(aValue, ';', true);
                // When Qe.f yields no entries, the whole string becomes the Value and the format
                // is set to the SAML 1.1 unspecified name-identifier format.
                if ((values == null ? 0 : values.Length) == 0)
                {
                    aPattern.gq(aValue);
                    aPattern.gl("urn:oasis:names:tc:SAML:1.1:nameid-format:unspecified");
                    return;
                }

                string[] pair = new string[]{"", ""};
                int i = 0;
                // loopLimit equals the entry count, then is raised by one, and the loop stops when
                // i reaches loopLimit-1. With 3 entries it handles indices 0, 1 and 2.
                int loopLimit = (values == null ? 0 : values.Length) - 1 + 1;
                if (i < loopLimit)
                {
                    loopLimit++;
                    do
                    {
                        int ap = Qe.u(values[i], "=");
                        if (ap >= Qe.d())
                        {
                            pair[0] = Qe.r(values[i], Qe.d(), (ap - 1) - (Qe.d() - 1));
                            pair[1] = Qe.JC(values[i], ap + 1);
                        }
                        else
                        {
                            // A segment that falls into this branch is taken whole as the Value.
                            pair[0] = "Value";
                            pair[1] = values[i];
                        }
                        // Keys are matched ignoring case. A later segment with the same key
                        // overwrites an earlier one, and any unknown key throws Qr with 1048580.
                        if (SBStrUtils.__Global.StringEqualsIgnoreCase(pair[0], "Format"))
                            aPattern.gl(pair[1]);
                        else if (SBStrUtils.__Global.StringEqualsIgnoreCase(pair[0], "NameQualifier"))
                            aPattern.gw(pair[1]);
                        else if (SBStrUtils.__Global.StringEqualsIgnoreCase(pair[0], "IDType"))
                            aPattern.gB(pair[1]);
                        else if (SBStrUtils.__Global.StringEqualsIgnoreCase(pair[0], "SPNameQualifier"))
                            aPattern.gf(pair[1]);
                        else if (SBStrUtils.__Global.StringEqualsIgnoreCase(pair[0], "SPProvidedID"))
                            aPattern.gr(pair[1]);
                        else if (SBStrUtils.__Global.StringEqualsIgnoreCase(pair[0], "Value"))
                            aPattern.gq(pair[1]);
                        else
                            throw new Qr(1048580, "Invalid SAML ID format");
                        i++;
                    }
                    while (i != loopLimit - 1);
                }
            }
        }
    }
}
