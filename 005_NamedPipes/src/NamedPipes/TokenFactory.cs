using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;


namespace NamedPipes
{
	internal class TokenFactory {
	#region "Message ID"

    public static string CreateShortToken(FipsState state) {
      return CreateToken(state, 6);
    }
    /// <summary>
    /// Creates an ID that is used for the Message-ID header.
    /// </summary>
    /// <param name="state">An object whose hash code makes the ID unique</param>
    public static string CreateToken(FipsState state, int nNumChars) {
      // Mixing time with two hash codes makes IDs built in the same tick differ between states and
      // between calls.
      long nTime = Configuration._Nd._Eib() + state.GetHashCode() + new Object().GetHashCode();
      byte[] bID = StringHelper._sbc(state.GetHashCode().ToString() + nTime.ToString());
      return StringHelper._sib(StringHelper._ljb(8, StringHelper._ljb(nNumChars, bID)));
    }

    public static string NormalizeAddress(string sMessageId, string sFrom) {
      int i;

      // The search includes position 0, so an address that begins with "<" is unwrapped too.
      if (sFrom.IndexOf("<", StringComparison.Ordinal) >= 0) {
        // Keep only the address between the angle brackets
        i = sFrom.IndexOf("<", StringComparison.Ordinal) + 1;
        if (i > 0) {
          int j = sFrom.IndexOf(">", i, StringComparison.Ordinal);
          if (j > i)
            sFrom = StringHelper.SubstringRange(sFrom, i, j);
          else
            sFrom = StringHelper.SubstringFrom( sFrom, i);
        }
      }

      // A domain is added only when the ID has no "@" yet, and only when that domain is not
      // already part of it.
      if (sMessageId.IndexOf("@", StringComparison.Ordinal) < 0) {
      	i = sFrom.IndexOf("@", StringComparison.Ordinal);
      	if (i >= 0) {
      		sFrom = StringHelper.SubstringFrom(sFrom, i);
      	}
      	else {
      	  // A sender with no "@" is used whole as the domain.
      	  sFrom = "@" + sFrom;
      	}
      	if (sMessageId.IndexOf(sFrom, StringComparison.Ordinal) < 0)
          sMessageId += sFrom;
      }
      return sMessageId;
    }

    #endregion
	}
}
