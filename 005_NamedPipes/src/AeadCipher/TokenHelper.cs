using System;
using Transport.Streams;

namespace AeadCipher
{
    /// <summary>
    /// Builds short tokens from time and object hash codes, and completes an identifier with the
    /// domain part of an address.
    /// </summary>
    internal class TokenHelper  {

        public static string CreateToken(PlatformSupport a) { 
	 return CreateTokenOfLength(a, 6); 
}

public static string CreateTokenOfLength(PlatformSupport a, int b) { 
	long c = Clock.GetTicks() + a.GetHashCode() + new Object().GetHashCode(); 
	byte[] d = BufferHelper.ToBytes(a.GetHashCode().ToString() + c.ToString()); 
	return BufferHelper.EncodeToString(BufferHelper.Transform(8, BufferHelper.Transform(b, d))); 
}

public static string MergeSignature(string a, string b) { 
	// A "<" anywhere in the address marks the bracketed part, which is taken without its
	// brackets.
	if (b.IndexOf("<", StringComparison.Ordinal) >= 0) { 
		int c = b.IndexOf("<", StringComparison.Ordinal) + 1; 
	if (c > 0) { 
		int d = b.IndexOf(">", c, StringComparison.Ordinal); 
		if (d > c) { 
	b = BufferHelper.Slice(b, c, d); 
} 
 else { 
		b = BufferHelper.SubstringFrom(b, c); 
}
		}
	}
	// An identifier already holding "@" is returned unchanged; the domain is appended only once.
	if (a.IndexOf("@", StringComparison.Ordinal) < 0) { 
		int e = b.IndexOf("@", StringComparison.Ordinal); 
	if (e >= 0) { 
	b = BufferHelper.SubstringFrom(b, e); 
} 
 else { 
	b = "@" + b; 
} 
	if (a.IndexOf(b, StringComparison.Ordinal) < 0) { 
	a = a + b; 
}
}
	return a;
}
    }
}
