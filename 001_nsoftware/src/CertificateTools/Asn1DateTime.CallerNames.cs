namespace CertificateTools
{
   // The name its callers (CalendarClient, FtpSession, the JWK store) format an Asn1DateTime by.
   internal partial class Asn1DateTime
   {
      public string _JbJ(string s_DtFmt)
      {
         return Format(s_DtFmt);
      }
   }
}
