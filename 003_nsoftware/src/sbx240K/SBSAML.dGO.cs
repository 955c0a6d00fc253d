/*
 * Keeps the parts of a SAML artifact (type code, endpoint index, source id, message handle,
 * remaining bytes and a text form) as fields. J fills them from a TElSAMLArtifact, and YB copies
 * them from another dGO. The constructor and J both start from the defaults set by O.
 */
using System;

namespace sbx240K
{
	public class dGO : Qm
	{
		protected internal int endpointIndex;

		protected internal byte[] messageHandle;

		/// <summary>
		/// Starts at 4 through O() until an artifact or a setter changes it.
		/// </summary>
		protected internal int typeCode;

		protected internal byte[] remainingArtifact;

		protected internal byte[] sourceId;

		protected internal string artifactText;

		public override Qm vS()
		{
			return new dGO();
		}

		/// <summary>
		/// Puts the defaults in place: type code 4, endpoint 0, byte fields from Qe.u() and text
		/// from Qe.G().
		/// </summary>
		public void O()
		{
			this.typeCode = 4;
			this.endpointIndex = 0;
			this.sourceId = Qe.u();
			this.messageHandle = Qe.u();
			this.remainingArtifact = Qe.u();
			this.artifactText = Qe.G();
		}

		/// <summary>
		/// The three byte arrays of the other instance pass through Qe.WM, while the int and string
		/// fields are assigned directly.
		/// </summary>
		public override void YB(Qm b)
		{
			if (!(b is dGO))
			{
				Qe.Q();
			}
			this.endpointIndex = (b as dGO).k();
			this.messageHandle = Qe.WM((b as dGO).A());
			this.typeCode = (b as dGO).I();
			this.remainingArtifact = Qe.WM((b as dGO).F());
			this.sourceId = Qe.WM((b as dGO).N());
			this.artifactText = (b as dGO).Z();
		}

		/// <summary>
		/// Resets through O() first, so artifactText always ends as O() left it, because the
		/// artifact does not supply it here.
		/// </summary>
		public void J(SBXMLSAMLBind.TElSAMLArtifact b)
		{
			dGO self = this;
			if (!(b is SBXMLSAMLBind.TElSAMLArtifact))
			{
				Qe.Q();
			}
			self.O();
			this.typeCode = b.TypeCode;
			this.endpointIndex = b.EndPointIndex;
			// sourceId and messageHandle go through CloneArray.
			this.sourceId = SBBufferUtils.__Global.CloneArray(b.SourceID);
			this.messageHandle = SBBufferUtils.__Global.CloneArray(b.MessageHandle);
			// remainingArtifact is assigned directly and refers to the artifact's own array.
			this.remainingArtifact = b.RemainingArtifact;
		}

		public int c()
		{
			return this.endpointIndex;
		}

		public void y(int b)
		{
			this.endpointIndex = b;
		}

		public byte[] J()
		{
			return this.messageHandle;
		}

		public void X(byte[] b)
		{
			this.messageHandle = b;
		}

		public int s()
		{
			return this.typeCode;
		}

		public void N(int b)
		{
			this.typeCode = b;
		}

		public byte[] M()
		{
			return this.remainingArtifact;
		}

		public byte[] h()
		{
			return this.sourceId;
		}

		public void d(byte[] b)
		{
			this.sourceId = b;
		}

		public string y()
		{
			return this.artifactText;
		}

		public void L(string b)
		{
			this.artifactText = b;
		}

		public dGO()
		{
			dGO self = this;
			self.O();
		}

		public override void vo()
		{
			base.vo();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int k()
		{
			dGO self = this;
			return self.c();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public byte[] A()
		{
			dGO self = this;
			return self.J();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int I()
		{
			dGO self = this;
			return self.s();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public byte[] F()
		{
			dGO self = this;
			return self.M();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public byte[] N()
		{
			dGO self = this;
			return self.h();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string Z()
		{
			dGO self = this;
			return self.y();
		}
	}
}
