/*
 * Holds a numeric code and an optional message, and fills in a fixed message for code 476 when
 * none was given, leaving other codes to the base type.
 */
#region


#endregion

namespace nsoftware.core
{
	internal class ips61cb : ips61a7
	{
		internal ips61cb(nsoftware.core.j2cs.ips61n message, byte[] data) : base(nsoftware.core.j2cs.ips61n.a(message, ips61bl.b(data)))
		{
		}

		internal ips61cb(int code, nsoftware.core.j2cs.ips61n message) : base(code, message)
		{
		}

		/// <summary>
		/// The message starts as null so that a() can supply one later.
		/// </summary>
		internal ips61cb(int code) : base(code, (nsoftware.core.j2cs.ips61n) null)
		{
		}

		public override nsoftware.core.j2cs.ips61n a()
		{
			nsoftware.core.j2cs.ips61n result;
			// A message already set, whether by a constructor or by an earlier call, is returned
			// unchanged.
			if (dy == null)
			{
				int code = dx;
				if (code == 476)
				{
					dy = nsoftware.core.j2cs.ips61n.a("Server did not return a locktokens value.");
				}
				else
				{
					base.a();
				}
			}
			result = dy;
			return result;
		}
	}
}
