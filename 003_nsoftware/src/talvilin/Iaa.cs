/*
 * Holds a snapshot of a POP3 server's capabilities. La resets the fields, then, for any non-null
 * client, marks the snapshot as filled and sets one bit in fnb per supported extension. It also
 * copies the expire value, the login delay, the implementation text and the comma-joined SASL
 * mechanisms. Dv copies another Iaa, or resets the fields when given null.
 */
namespace talvilin
{
	public class Iaa : OT
	{
		protected internal bool u;
		protected internal int fna;
		protected internal long fnb;
		protected internal int O;
		protected internal string N;
		protected internal string D;
		
		protected internal void P()
		{
			u = false;
			fna = -1;
			fnb = 0;
			this.O = 0;
			N = Ol.h();
			this.D = Ol.h();
		}
		
		protected internal void La(SBPOP3Client.TElPOP3Client a)
		{
			P();
			
			if (a == null)
				return;
			
			// This is set for every non-null client, even one with no extensions, unlike IaN,
			// where the flag depends on EHLO.
			u = true;
			
			// Example: APOP, TOP and UIDL give 1 | 64 | 128 = 193.
			if (a.ExtAPOPSupported)
				fnb |= 1L;
			
			if (a.ExtEXPIRESupported)
				fnb |= 2L;
			
			if (a.ExtIMPLEMENTATIONSupported)
				fnb |= 4L;
			
			if (a.ExtLOGIN_DELAYSupported)
				fnb |= 8L;
			
			if (a.ExtRESP_CODESSupported)
				fnb |= 16L;
			
			if (a.ExtSASLSupported)
			{
				fnb |= 32L;
				this.D = SBStrUtils.__Global.StringJoin(',', a.ExtSASLMechanisms);
			}
			
			if (a.ExtTOPSupported)
				fnb |= 64L;
			
			if (a.ExtUIDLSupported)
				fnb |= 128L;
			
			if (a.ExtUSERSupported)
				fnb |= 256L;
			
			fna = a.ExtExpire;
			this.O = a.ExtLoginDelay;
			N = a.ExtImplementation;
		}
		
		public override void Dv(OT a)
		{
			if (a == null)
			{
				P();
				return;
			}
			
			if (!(a is Iaa))
				Ol.x();
			
			base.Dv(a);
			u = ((Iaa) a).u;
			fna = ((Iaa) a).fna;
			fnb = ((Iaa) a).fnb;
			this.O = ((Iaa) a).O;
			N = ((Iaa) a).N;
			this.D = ((Iaa) a).D;
		}
		
		public override OT aQ()
		{
			return new Iaa();
		}
		
		public Iaa()
		{
			P();
		}
		
		public override void av()
		{
			base.av();
		}
		public bool B()
		{
			return u;
		}
		public long h()
		{
			return fnb;
		}
		public int Y()
		{
			return fna;
		}
		public int l()
		{
			return this.O;
		}
		public string q()
		{
			return N;
		}
		public string s()
		{
			return this.D;
		}
	}
}
