/*
 * Holds the contents of a SAML ManageNameID request: the NameID in an owned drH object plus the
 * new id, the encrypted new id and the terminate text. L reads a request element into these
 * fields. d writes them back and uses at most one of the three change options. YB copies another
 * instance, and vo releases the nameId object before base cleanup.
 */
namespace sbx240K
{
	public class dGv : Qm
	{
		protected internal string newId;

		/// <summary>
		/// Created by the constructor and owned by this instance. A, YB, L, d and the string
		/// accessors all work through it.
		/// </summary>
		protected internal drH nameId;

		protected internal string newEncryptedId;

		protected internal string terminate;

		internal static char[] JX;

		public override Qm vS()
		{
			return new dGv();
		}

		/// <summary>
		/// Resets nameId through its own T() and clears the three strings, so nameId must already
		/// exist, as the constructor ensures.
		/// </summary>
		public void A()
		{
			this.nameId.T();
			this.newId = "";
			this.newEncryptedId = "";
			this.terminate = "";
		}

		public override void YB(Qm f)
		{
			if (!(f is dGv))
			{
				Qe.Q();
			}
			// nameId copies from the other instance's nameId through its own YB, not by sharing
			// the reference.
			this.nameId.YB((Qm)(f as dGv).nameId);
			this.newId = (f as dGv).Q();
			this.newEncryptedId = (f as dGv).I();
			this.terminate = (f as dGv).J();
		}

		public void L(SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement f, SBXMLSAMLCore.TElSAMLSecurityHandler g)
		{
			if (!(f is SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement))
			{
				Qe.Q();
			}
			// The NameID is read through nameId with the security handler g.
			this.nameId.R(f.NameID, g);
			this.newId = f.NewID;
			// Optional parts are read only when present; missing ones are left empty.
			this.newEncryptedId = "";
			this.terminate = "";
			if (f.NewEncryptedID != null)
			{
				this.newEncryptedId = f.NewEncryptedID.TextValue;
			}
			if (f.Terminate != null)
			{
				this.terminate = f.Terminate.TextValue;
			}
		}

		/// <summary>
		/// Writes a new NameID, then only the first non-empty option in the order NewID,
		/// NewEncryptedID, Terminate. If all are empty, Qr 1048580 is thrown unless j is true.
		/// </summary>
		public void d(SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement f, SBXMLSAMLCore.TElSAMLSecurityHandler g, bool j)
		{
			f.NameID = new SBXMLSAMLCore.TElSAMLNameIDElement();
			this.nameId.J(f.NameID, g);
			string newIdValue = this.newId;
			int newIdLength;
			if (newIdValue != null)
			{
				newIdLength = newIdValue.Length;
			}
			else
			{
				newIdLength = 0;
			}
			if (newIdLength > 0)
			{
				f.NewID = this.newId;
			}
			else
			{
				string encryptedIdValue = this.newEncryptedId;
				int encryptedIdLength;
				if (encryptedIdValue != null)
				{
					encryptedIdLength = encryptedIdValue.Length;
				}
				else
				{
					encryptedIdLength = 0;
				}
				if (encryptedIdLength > 0)
				{
					f.NewEncryptedID = new SBXMLSAMLCore.TElSAMLEncryptedElement();
					f.NewEncryptedID.TextValue = this.newEncryptedId;
				}
				else
				{
					string terminateValue = this.terminate;
					int terminateLength;
					if (terminateValue != null)
					{
						terminateLength = terminateValue.Length;
					}
					else
					{
						terminateLength = 0;
					}
					if (terminateLength > 0)
					{
						f.Terminate = new SBXMLSAMLCore.TElSAMLElement();
						f.Terminate.TextValue = this.terminate;
					}
					else
					{
						if (!j)
						{
							throw new Qr(1048580, "Invalid value");
						}
					}
				}
			}
		}

		public string h()
		{
			return this.newId;
		}

		public void L(string f)
		{
			this.newId = f;
		}

		/// <summary>
		/// The NameID is given as text from nameId.ToString(). The setter R below hands text and
		/// nameId to duY.NX.X().W.
		/// </summary>
		public string L()
		{
			return this.nameId.ToString();
		}

		public void R(string f)
		{
			duY.NX.X().W(f, this.nameId);
		}

		public string M()
		{
			return this.newEncryptedId;
		}

		public void b(string f)
		{
			this.newEncryptedId = f;
		}

		public string R()
		{
			return this.terminate;
		}

		public void c(string f)
		{
			this.terminate = f;
		}

		public dGv()
		{
			dGv self = this;
			this.nameId = new drH();
			self.A();
		}

		/// <summary>
		/// nameId passes through Qe.G by reference, and whatever Qe.G leaves is stored back before
		/// base.vo runs.
		/// </summary>
		public override void vo()
		{
			object obj = this.nameId;
			Qe.G(ref obj);
			this.nameId = (drH)obj;
			base.vo();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string Q()
		{
			dGv self = this;
			return self.h();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string I()
		{
			dGv self = this;
			return self.M();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string J()
		{
			dGv self = this;
			return self.R();
		}
	}
}
