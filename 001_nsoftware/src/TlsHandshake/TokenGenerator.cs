using System;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace TlsHandshake
{
	/// <summary>
	/// Builds tokens from the tick count and hash codes; nothing is kept between calls.
	/// </summary>
	internal class TokenGenerator
	{

		/// <summary>
		/// Generates a unique token from hash codes and the current time, using the default size of 6 bytes.
		/// </summary>
		/// <returns>The generated token.</returns>
		static public string GenerateToken(LicenseChecker checker)
        {
            return GenerateTokenHash(checker, 6);
        }

		/// <summary>
		/// Generates a unique token from hash codes and the current time.
		/// </summary>
		/// <returns>The generated token of the requested size.</returns>
		static public string GenerateTokenHash(LicenseChecker checker, int size)
		{
			// Combine the current time with hash codes to build the seed.
			long seed = Common.Clock.GetTickCount() + checker.GetHashCode() + (new object()).GetHashCode();
			
			// The checker's hash code text is followed by the seed digits. Two calls in one tick
			// with the same checker differ only through the fresh object's hash code.
			byte[] seedBytes = StringUtil.EncodeLabel(checker.GetHashCode().ToString() + seed);
			
	       // The inner digest takes the requested size, the outer always 8; the outer result is
	       // returned as hex.
	       return StringUtil.ToHexString(StringUtil.Digest(8, StringUtil.Digest(size, seedBytes)));
		}

		/// <summary>
		/// Ensures that the given address carries a domain, taking it from the second address when missing.
		/// </summary>
		static public string AppendDomain(string address, string source)
		{
		    // parse out any thing inside the brackets if they exist
            if (source.IndexOf("<", System.StringComparison.OrdinalIgnoreCase) >= 0)
		    {
                // Without ">", everything after "<" is kept.
                int start = source.IndexOf("<", System.StringComparison.OrdinalIgnoreCase) + 1;
		        if (start > 0)
		        {
                    int end = source.IndexOf(">", start, System.StringComparison.OrdinalIgnoreCase);
		            if (end > start)
                    {
                        source = StringUtil.SubstringRange(source, start, end);
                    }
                    else
                    {
                        source = StringUtil.SubstringFrom(source, start);
                    }
		        }
		    }
		
			// make sure that the email includes a domain
            if (address.IndexOf("@", System.StringComparison.OrdinalIgnoreCase) < 0)
			{
                int at = source.IndexOf("@", System.StringComparison.OrdinalIgnoreCase);
                if (at >= 0)
				{
                    source = StringUtil.SubstringFrom(source, at);
			    }
				else
				{
                    // A source without "@" is taken as a bare domain.
                    source = "@" + source;
			    }
			    // ensure that this domain is in the email we are using
                if (address.IndexOf(source, System.StringComparison.OrdinalIgnoreCase) < 0)
				{
                    address = address + source;
				}
			}
			return address;
		}		
	}
}
