// Written from its callers (absent from the first commit): the public wrapper of a SAML artifact
// (Core.ArtifactState) that SAMLWriter.Artifact and SAMLReader.Artifact hand out.
using Core;

namespace nsoftware.SecureBlackbox
{
	public class SAMLArtifact
	{
		private ArtifactState obj;

		internal SAMLArtifact(ArtifactState obj)
		{
			this.obj = obj;
		}

		internal ArtifactState Unwrap()
		{
			return this.obj;
		}

		public object Clone()
		{
			return new SAMLArtifact((ArtifactState)this.obj.CloneObject());
		}
	}
}
