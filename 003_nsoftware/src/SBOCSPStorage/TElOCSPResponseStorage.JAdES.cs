// Written from the JAdES units' callers: duplicate lookup by content and Add with a copy flag.
namespace SBOCSPStorage
{
	public partial class TElOCSPResponseStorage
	{
		/// <summary>Index of a response with the same encoding as Response, or -1.</summary>
		public int IndexOfSameResponse(SBOCSPClient.TElOCSPResponse Response)
		{
			if (Response == null)
				return -1;
			byte[] h = Response.GetOCSPResponseHash(SBConstants.__Global.SB_ALGORITHM_DGST_SHA256, false);
			for (int i = 0; i < Count; i++)
				if (ReferenceEquals(this[i], Response) || SBBufferUtils.__Global.CompareContent(this[i].GetOCSPResponseHash(SBConstants.__Global.SB_ALGORITHM_DGST_SHA256, false), h))
					return i;
			return -1;
		}

		/// <summary>Adds Response itself, or a copy of it when CopyResponse (the storage owns what it holds).</summary>
		public int Add(SBOCSPClient.TElOCSPResponse Response, bool CopyResponse)
		{
			if (!CopyResponse)
				return Add(Response);
			SBOCSPClient.TElOCSPResponse r = new SBOCSPClient.TElOCSPResponse();
			r.Assign(Response);
			return Add(r);
		}
	}
}
