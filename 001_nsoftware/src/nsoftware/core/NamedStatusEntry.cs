/*
 * Holds an entry's fields, with empty defaults and an initial status text, and defines equality by
 * the Name field alone, accepting either another entry or a bare ipw61s value.
 */
using System;
using nsoftware.core.j2cs;


namespace nsoftware.core
{
	internal class NamedStatusEntry
	{
		internal ipw61s Name = ipw61s.a("");
		internal ipw61s Description = ipw61s.a("");
		internal int Code = 0;
		internal ipw61s Address = ipw61s.a("");
		internal ipw61s Details = ipw61s.a("");
		internal int StatusCode = 0;
		internal ipw61s StatusText = ipw61s.a("Available.");
		public override bool Equals(Object item)
		{
			bool result;
			if (item is NamedStatusEntry)
			{
				result = Name.e(ipw61s.a(((NamedStatusEntry)item).Name));
			}
			else if (item is ipw61s)
			{
				result = Name.e(ipw61s.a((ipw61s)item));
			}
			else
			{
				// Any other type, including null, is unequal.
				result = false;
			}
			return result;
		}
		public override int GetHashCode()
		{
			int result = base.GetHashCode();
			return result;
		}
	}
}
