/*
 * Holds the settings of a SAML authentication query (session index, requested context references,
 * their reference type and comparison mode) as plain fields and moves them to and from a
 * TElSAMLAuthnQueryElement. G reads an element into the fields, s writes the fields back onto an
 * element, and YB copies them from another dGJ. The reference list is kept as one string with one
 * entry per line, so callers edit it as text.
 */
using System;

namespace sbx240K
{
	public class dGJ : Qm
	{
		protected internal int refType;

		protected internal string authnContextRefs;

		protected internal int comparison;

		protected internal string sessionIndex;

		public override Qm vS()
		{
			return new dGJ();
		}

		/// <summary>
		/// Resets only the two string fields. refType and comparison keep whatever they held, which
		/// is 0 for a new instance.
		/// </summary>
		public void J()
		{
			this.authnContextRefs = "";
			this.sessionIndex = "";
		}

		public override void YB(Qm b)
		{
			if (!(b is dGJ))
			{
				Qe.Q();
			}
			this.refType = (b as dGJ).L();
			this.authnContextRefs = (b as dGJ).N();
			this.comparison = (b as dGJ).I();
			this.sessionIndex = (b as dGJ).M();
		}

		public void G(SBXMLSAMLProtocol.TElSAMLAuthnQueryElement b)
		{
			this.sessionIndex = b.SessionIndex;
			this.authnContextRefs = Qe.G();
			// Puts CRLF between references but not after the last one, so ["a","b"] gives "a\r\nb"
			// and an empty list leaves the starting text from Qe.G().
			for (int i = 0; i < b.RequestedAuthnContext.List.Count; i++)
			{
				this.authnContextRefs += b.RequestedAuthnContext.List[i];
				if (i != b.RequestedAuthnContext.List.Count - 1)
				{
					this.authnContextRefs += "\r\n";
				}
			}
			// The element's enum values are stored as ints through dtu here, and s turns them back
			// with dtu.T and dtu.O.
			this.refType = dtu.G(b.RequestedAuthnContext.RefType);
			this.comparison = dtu.A(b.RequestedAuthnContext.Comparison);
		}

		public void s(SBXMLSAMLProtocol.TElSAMLAuthnQueryElement b)
		{
			b.SessionIndex = this.sessionIndex;
			string[] array = dtu.jv(this.authnContextRefs);
			// A new RequestedAuthnContext is created only when there is at least one reference or
			// comparison is nonzero. Otherwise the element's existing one is not replaced.
			if ((((array != null) ? array.Length : 0) > 0 || this.comparison != 0))
			{
				b.RequestedAuthnContext = new SBXMLSAMLProtocol.TElSAMLRequestedAuthnContextElement();
				for (int i = 0; i < ((array != null) ? array.Length : 0); i++)
				{
					b.RequestedAuthnContext.List.Add(array[i]);
				}
				b.RequestedAuthnContext.RefType = dtu.T(this.refType);
				b.RequestedAuthnContext.Comparison = dtu.O(this.comparison);
			}
		}

		public int s()
		{
			return this.refType;
		}

		public void F(int b)
		{
			this.refType = b;
		}

		public string X()
		{
			return this.authnContextRefs;
		}

		public void O(string b)
		{
			this.authnContextRefs = b;
		}

		public int T()
		{
			return this.comparison;
		}

		public void E(int b)
		{
			this.comparison = b;
		}

		public string u()
		{
			return this.sessionIndex;
		}

		public void W(string b)
		{
			this.sessionIndex = b;
		}

		public dGJ()
		{
			dGJ self = this;
			self.J();
		}

		public override void vo()
		{
			base.vo();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int L()
		{
			dGJ self = this;
			return self.s();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string N()
		{
			dGJ self = this;
			return self.X();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int I()
		{
			dGJ self = this;
			return self.T();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string M()
		{
			dGJ self = this;
			return self.u();
		}
	}
}
