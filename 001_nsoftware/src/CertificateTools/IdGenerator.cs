using System;
using System.Text;

namespace CertificateTools
{
   internal class IdGenerator
   {
      public static string GenerateId(ByteConstants pE_this)
      {
         return IdGenerator.GenerateIdOfLength(pE_this, 6);
      }

      /// <summary>
      /// Mixes the current milliseconds, this object's hash and the hash of a new object. None of
      /// these is sure to differ between calls, so two IDs can match. The long sum wraps on
      /// overflow.
      /// </summary>
      public static string GenerateIdOfLength(ByteConstants pE_this, int iMinimumSize)
      {
         long lTimestampVal = Asn1Support.ArrayUtil.CurrentTimeMillis() + pE_this.GetHashCode() + new object().GetHashCode();
         byte[] baInput = StringUtil.GetBytes(pE_this.GetHashCode().ToString() + lTimestampVal.ToString());
         return StringUtil.EncodeBytes(StringUtil.ExpandBytes(8, StringUtil.ExpandBytes(iMinimumSize, baInput)));
      }

      public static string EnsureDomain(string sMsNexusLogin, string sFrom)
      {
         // First trim off any non-email address elements
         if (sFrom.IndexOf("<", StringComparison.Ordinal) >= 0)
         {
            int i_TrimStart = sFrom.IndexOf("<", StringComparison.Ordinal) + 1;
            if (i_TrimStart > 0)
            {
               int i_TrimEnd = sFrom.IndexOf(">", i_TrimStart, StringComparison.Ordinal);
               if (i_TrimEnd > i_TrimStart)
               {
                  sFrom = StringUtil.SubstringRange(sFrom, i_TrimStart, i_TrimEnd);
               }
               else
               {
                  sFrom = StringUtil.SubstringFrom(sFrom, i_TrimStart);
               }
            }
         }

         // if the login is a bare login with no domain, use the from as the domain for the login
         if (sMsNexusLogin.IndexOf("@", StringComparison.Ordinal) < 0)
         {
            // the login is a bare login, so we need to find out if from is a bare login or an email address
            int i_FromAtSymbol = sFrom.IndexOf("@", StringComparison.Ordinal);

            if (i_FromAtSymbol >= 0)
            {
               sFrom = StringUtil.SubstringFrom(sFrom, i_FromAtSymbol);
            }
            else
            {
               // the from is also just a bare login, so use it as the domain
               sFrom = "@" + sFrom;
            }

            if (sMsNexusLogin.IndexOf(sFrom, StringComparison.Ordinal) < 0)
            {
               sMsNexusLogin += sFrom;
            }
         }

         return sMsNexusLogin;
      }
   }
}
