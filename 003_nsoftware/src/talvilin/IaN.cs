/*
 * Holds a snapshot of an SMTP server's capabilities. B resets the fields, then, if the server
 * supports EHLO, sets one bit in fme per advertised extension, keeps the SASL mechanisms as
 * comma-joined text and copies the maximum message size. Dv copies another IaN, or resets the
 * fields when given null.
 */
namespace talvilin
{
	public class IaN : OT
	{
		protected internal bool P;
		protected internal long fme;
		protected internal int fmf;
		protected internal string u;
		
		protected internal void f()
		{
			this.P = false;
			fme = 0;
			this.fmf = 0;
			u = Ol.h();
		}
		
		protected internal void B(SBSMTPClient.TElSMTPClient a)
		{
			f();
			
			if (a == null)
				return;
			
			P = a.ExtensionEHLOSupported;
			
			// Without EHLO every extension bit stays 0. Example: a server offering AUTH LOGIN,
			// AUTH PLAIN and SIZE gives 1 | 2 | 64 = 67.
			if (P)
			{
				if (a.ExtensionAuthLoginSupported)
					fme |= 1L;
				
				if (a.ExtensionAuthPlainSupported)
					fme |= 2L;
				
				if (a.ExtensionBinarySupported)
					fme |= 4L;
				
				if (a.ExtensionChunkingSupported)
					fme |= 8L;
				
				if (a.ExtensionDSNSupported)
					fme |= 16L;
				
				if (a.ExtensionSASLLoginSupported)
				{
					fme |= 32L;
					u = SBStrUtils.__Global.StringJoin(',', a.ExtSASLMechanisms);
				}
				
				if (a.ExtensionSizeSupported)
					fme |= 64L;
				
				if (a.ExtensionStatusCodesSupported)
					fme |= 128L;
				
				if (a.Extension8BitMimeSupported)
					fme |= 256L;
				
				fmf = a.MaxMessageSize;
			}
		}
		
		public override void Dv(OT a)
		{
			if (a == null)
			{
				f();
				return;
			}
			
			if (!(a is IaN))
				Ol.x();
			
			base.Dv(a);
			P = ((IaN) a).P;
			fme = ((IaN) a).fme;
			fmf = ((IaN) a).fmf;
			u = ((IaN) a).u;
		}
		
		public override OT aQ()
		{
			return new IaN();
		}
		
		public IaN()
		{
			f();
		}
		
		public override void av()
		{
			base.av();
		}
		public bool T()
		{
			return P;
		}
		public long Y()
		{
			return fme;
		}
		public int s()
		{
			return fmf;
		}
		public string q()
		{
			return u;
		}
	}
}
