using System;

// ServiceStatusToCode and IsTslConfigProperty, which Core.CertificateValidator2 calls, moved unchanged out of TslConfigProperties.cs
// (the rest of that file reads the trusted-list units, which are not built).
namespace Core
{
    public partial class TslConfigProperties
    {
        /// <summary>
        /// Maps a service status URI to a numeric code by exact, case-sensitive comparison. Null or
        /// empty maps to 1, and any unrecognised URI maps to 0. The codes do not follow the order
        /// of the branches: for example, "deprecatedbynationallaw" is 5 while
        /// "recognisedatnationallevel" is 6. Callers that store these codes depend on each exact
        /// value, so an existing number must not be reassigned.
        /// </summary>
        public static int ServiceStatusToCode(string statusUri)
        {
            int length = statusUri != null ? statusUri.Length : 0;
            int code;
            if (length == 0)
            {
                code = 1;
            }
            else if (statusUri == "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/undersupervision")
            {
                code = 8;
            }
            else if (statusUri == "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/supervisionincessation")
            {
                code = 9;
            }
            else if (statusUri == "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/supervisionceased")
            {
                code = 10;
            }
            else if (statusUri == "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/supervisionrevoked")
            {
                code = 11;
            }
            else if (statusUri == "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/accredited")
            {
                code = 12;
            }
            else if (statusUri == "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/accreditationceased")
            {
                code = 13;
            }
            else if (statusUri == "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/accreditationrevoked")
            {
                code = 14;
            }
            else if (statusUri == "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/granted")
            {
                code = 2;
            }
            else if (statusUri == "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/withdrawn")
            {
                code = 3;
            }
            else if (statusUri == "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/setbynationallaw")
            {
                code = 4;
            }
            else if (statusUri == "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/recognisedatnationallevel")
            {
                code = 6;
            }
            else if (statusUri == "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/deprecatedbynationallaw")
            {
                code = 5;
            }
            else if (statusUri == "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/deprecatedatnationallevel")
            {
                code = 7;
            }
            else if (statusUri == "http://uri.etsi.org/TrstSvc/Svcstatus/inaccord")
            {
                code = 15;
            }
            else if (statusUri == "http://uri.etsi.org/TrstSvc/Svcstatus/expired")
            {
                code = 16;
            }
            else if (statusUri == "http://uri.etsi.org/TrstSvc/Svcstatus/suspended")
            {
                code = 17;
            }
            else if (statusUri == "http://uri.etsi.org/TrstSvc/Svcstatus/revoked")
            {
                code = 18;
            }
            else if (statusUri == "http://uri.etsi.org/TrstSvc/Svcstatus/notinaccord")
            {
                code = 19;
            }
            else
            {
                code = 0;
            }
            return code;
        }

        /// <summary>
        /// Tells whether a property name belongs to this handler. The check is a case-insensitive
        /// prefix match on "Qualified" or "TSL", so any name with either prefix is claimed,
        /// including unknown ones.
        /// </summary>
        public static bool IsTslConfigProperty(string name)
        {
            return SBStrUtils.__Global.StringStartsWith(name, "Qualified", true)
                || SBStrUtils.__Global.StringStartsWith(name, "TSL", true);
        }
    }
}
