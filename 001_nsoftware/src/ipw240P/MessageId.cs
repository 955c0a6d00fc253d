/*
 * Builds message identifiers. CreateUniqueId derives a string from the owner and a varying seed,
 * and AddDomain appends the domain part of an address to an id that lacks one.
 */
using ipw0391;
using ipw240P;
using System;

namespace ipw240P
{
    /// <summary>
    /// Helpers for building unique message identifiers.
    /// </summary>
    internal sealed class MessageId
    {
        public static string CreateUniqueId(euP owner, int hashType)
		{
			// Adding a fresh object's hash code makes the seed vary between calls for the same
			// owner.
			long seed = eaJ.n() + owner.GetHashCode() + new object().GetHashCode();
			byte[] bytes = euT.JP(owner.GetHashCode().ToString() + seed.ToString());
			return euT.JG(euT.P(8, euT.P(hashType, bytes)));
		}

        public static string AddDomain(string id, string address)
		{
			if(address.IndexOf("<", System.StringComparison.Ordinal) >= 0)
			{
				int start = address.IndexOf("<", System.StringComparison.Ordinal) + 1;
				if(start > 0)
				{
					int end = address.IndexOf(">", start, System.StringComparison.Ordinal);
					if(end > start)
					{
						address = euT.Sy(address, start, end);
					}
					else
					{
						address = euT.JC(address, start);
					}
				}
			}
			if(id.IndexOf("@", System.StringComparison.Ordinal) < 0)
			{
				int at = address.IndexOf("@", System.StringComparison.Ordinal);
				if(at >= 0)
				{
					address = euT.JC(address, at);
				}
				else
				{
					address = "@" + address;
				}
				// Appends the domain only when the id does not already contain it.
				if(id.IndexOf(address, System.StringComparison.Ordinal) < 0)
				{
					id = id + address;
				}
			}
			return id;
		}
    }
}
