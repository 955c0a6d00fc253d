/*
 * Supplies TNK's public surface: a type descriptor, entry points that load the model or write the
 * message, and accessors over its settings and the model in H. Reads that go through H return null
 * while H is absent, whereas every load call and every setter given a non-null value first runs V
 * to create H. Writing always ends in g, whether the target is a named file, a caller's stream or
 * an in-memory buffer whose bytes are returned.
 */
namespace sbx200d
{
	using System ;
	public partial class TNK
	{
		/// <summary>
		/// Descriptor for TNK: SW reports the type, O constructs a TNK from owner and parameter,
		/// and the shared instance u is what Sl returns.
		/// </summary>
		public class ID : sbx200d.Cd.VN
		{
			internal static readonly sbx200d.TNK.ID u = new sbx200d.TNK.ID () ;
			public ID ()
			{
			}
			public override System.Type SW ()
			{
				return typeof ( sbx200d.TNK ) ;
			}
			public override object O ( object owner , object parameter )
			{
				return new sbx200d.TNK ( owner , parameter ) ;
			}
			public override void SA ()
			{
				base.SA () ;
			}
			public override void Sp ()
			{
				base.Sp () ;
			}
		}
		/// <summary>
		/// h, w and r(fileName, data) each run V so H exists, then pass the bytes, the file name,
		/// or both to H and return its integer result unchanged.
		/// </summary>
		public int h ( byte [] data )
		{
			sbx200d.TNK self = this ;
			self.V () ;
			return H.d ( data ) ;
		}
		public int w ( string fileName )
		{
			sbx200d.TNK self = this ;
			self.V () ;
			return H.m ( fileName ) ;
		}
		public int r ( string fileName , byte [] data )
		{
			sbx200d.TNK self = this ;
			self.V () ;
			return H.c ( fileName , data ) ;
		}
		/// <summary>
		/// The stream from Cj.u is released in finally, so it is let go even when g raises an error
		/// such as a missing From address.
		/// </summary>
		public void E ( string fileName )
		{
			sbx200d.TNK self = this ;
			System.IO.Stream stream = sbx200d.Cj.u ( fileName ) ;
			try
			{
				self.g ( stream ) ;
			}
			finally
			{
				object obj = stream ;
				sbx200d.ga.L ( ref obj ) ;
				stream = (System.IO.Stream) obj ;
			}
		}
		public void y ( System.IO.Stream stream )
		{
			sbx200d.TNK self = this ;
			self.g ( stream ) ;
		}
		/// <summary>
		/// The return value is taken from Cj.X before finally releases the buffer.
		/// </summary>
		public byte [] r ()
		{
			sbx200d.TNK self = this ;
			System.IO.MemoryStream buffer = new System.IO.MemoryStream () ;
			try
			{
				self.g ( buffer ) ;
				return sbx200d.Cj.X ( buffer ) ;
			}
			finally
			{
				object obj = buffer ;
				sbx200d.ga.L ( ref obj ) ;
				buffer = (System.IO.MemoryStream) obj ;
			}
		}
		public int m ()
		{
			return del ;
		}
		/// <summary>
		/// Returns H's attachment list, the one c walks when building parts; like P, g, h, Z, Vs,
		/// Vo and Vl, it yields null instead of creating H.
		/// </summary>
		public sbx200d.TNx j ()
		{
			if ( H == null )
				return null ;
			else
				return H.Jf () ;
		}
		public sbx200d.TNW P ()
		{
			if ( H == null )
				return null ;
			else
				return H.Jo () ;
		}
		public sbx200d.TNW g ()
		{
			if ( H == null )
				return null ;
			else
				return H.Jm () ;
		}
		public override string NN ()
		{
			return M ;
		}
		public sbx200d.iF t ()
		{
			return v ;
		}
		/// <summary>
		/// Returns the list n writes as From; g requires it to hold at least one entry.
		/// </summary>
		public sbx200d.TNW h ()
		{
			if ( H == null )
				return null ;
			else
				return H.JS () ;
		}
		public int n ()
		{
			return x ;
		}
		public string y ()
		{
			return N ;
		}
		public sbx200d.TNP X ()
		{
			return H ;
		}
		public sbx200d.Cx Z ()
		{
			if ( H == null )
				return null ;
			else
				return H.JV () ;
		}
		public sbx200d.TNW Vs ()
		{
			if ( H == null )
				return null ;
			else
				return H.rL () ;
		}
		public sbx200d.TNi VV ()
		{
			return dem ;
		}
		/// <summary>
		/// Returns the address n adds as Sender; g requires it, with a non-empty d(), once From has
		/// several entries.
		/// </summary>
		public sbx200d.TNo Vo ()
		{
			if ( H == null )
				return null ;
			else
				return H.rr () ;
		}
		public sbx200d.TNW Vl ()
		{
			if ( H == null )
				return null ;
			else
				return H.rt () ;
		}
		public sbx200d.dM Vi ()
		{
			return S ;
		}
		public sbx200d.iF Vr ()
		{
			return den ;
		}
		public int Vm ()
		{
			return C ;
		}
		public sbx200d.MZ Vj ()
		{
			return i ;
		}
		public string VW ()
		{
			return u ;
		}
		/// <summary>
		/// The test rejects anything outside 0 to 3: -1 and 4 go to ga.I with code 1048580, while 0
		/// through 3 are stored; kk and kx apply the same range to x and C.
		/// </summary>
		public void I ( int value )
		{
			if ( value >= 0 ? value > 3 : true )
				sbx200d.ga.I ( 1048580 , "Invalid mail encoding" ) ;
			del = value ;
		}
		/// <summary>
		/// Null clears the field only if H exists, so clearing never creates H; any other value
		/// first runs V. f, t, kn, kp, kg, ks and kh share this shape.
		/// </summary>
		public void a ( sbx200d.TNx value )
		{
			sbx200d.TNK self = this ;
			if ( value == null )
			{
				if ( H != null )
					H.qh ( null ) ;
			}
			else
			{
				self.V () ;
				H.qh ( value ) ;
			}
		}
		public void f ( sbx200d.TNW value )
		{
			sbx200d.TNK self = this ;
			if ( value == null )
			{
				if ( H != null )
					H.qy ( null ) ;
			}
			else
			{
				self.V () ;
				H.qy ( value ) ;
			}
		}
		public void t ( sbx200d.TNW value )
		{
			sbx200d.TNK self = this ;
			if ( value == null )
			{
				if ( H != null )
					H.qn ( null ) ;
			}
			else
			{
				self.V () ;
				H.qn ( value ) ;
			}
		}
		/// <summary>
		/// When ga.f(value) holds, M becomes "utf-8", the same value the constructor sets; M is the
		/// charset g passes to AssembleMessage.
		/// </summary>
		public void L ( string value )
		{
			if ( sbx200d.ga.f ( value ) )
			{
				M = "utf-8" ;
				return ;
			}
			M = value ;
		}
		/// <summary>
		/// Setting the same instance does nothing; null releases v through ga.L, and any other list
		/// is copied into v with CR, creating v first if needed, so the caller's object is never
		/// stored. kv treats den the same way.
		/// </summary>
		public void r ( sbx200d.iF value )
		{
			if ( (object) value == (object) v )
				return ;
			if ( value == null )
			{
				object obj = v ;
				sbx200d.ga.L ( ref obj ) ;
				v = (sbx200d.iF) obj ;
			}
			else
			{
				if ( v == null )
					v = new sbx200d.iF () ;
				v.CR ( value ) ;
			}
		}
		public void kn ( sbx200d.TNW value )
		{
			sbx200d.TNK self = this ;
			if ( value == null )
			{
				if ( H != null )
					H.qU ( null ) ;
			}
			else
			{
				self.V () ;
				H.qU ( value ) ;
			}
		}
		public void kk ( int value )
		{
			if ( value >= 0 ? value > 3 : true )
				sbx200d.ga.I ( 1048580 , "Invalid mail encoding" ) ;
			x = value ;
		}
		/// <summary>
		/// N becomes the X-Mailer header value that n writes when ga.f(N) is false.
		/// </summary>
		public void kc ( string value )
		{
			N = value ;
		}
		/// <summary>
		/// value is never kept by reference: null releases H through ga.L, and otherwise H, created
		/// by V if missing, takes value through Cx.
		/// </summary>
		public void kM ( sbx200d.TNP value )
		{
			sbx200d.TNK self = this ;
			if ( (object) value == (object) H )
				return ;
			if ( value == null )
			{
				object obj = H ;
				sbx200d.ga.L ( ref obj ) ;
				H = (sbx200d.TNP) obj ;
			}
			else
			{
				self.V () ;
				H.Cx ( value ) ;
			}
		}
		public void kp ( sbx200d.Cx value )
		{
			sbx200d.TNK self = this ;
			if ( value == null )
			{
				if ( H != null )
					H.md ( null ) ;
			}
			else
			{
				self.V () ;
				H.md ( value ) ;
			}
		}
		public void kg ( sbx200d.TNW value )
		{
			sbx200d.TNK self = this ;
			if ( value == null )
			{
				if ( H != null )
					H.ml ( null ) ;
			}
			else
			{
				self.V () ;
				H.ml ( value ) ;
			}
		}
		public void ks ( sbx200d.TNo value )
		{
			sbx200d.TNK self = this ;
			if ( value == null )
			{
				if ( H != null )
					H.mj ( null ) ;
			}
			else
			{
				self.V () ;
				H.mj ( value ) ;
			}
		}
		public void kh ( sbx200d.TNW value )
		{
			sbx200d.TNK self = this ;
			if ( value == null )
			{
				if ( H != null )
					H.mW ( null ) ;
			}
			else
			{
				self.V () ;
				H.mW ( value ) ;
			}
		}
		/// <summary>
		/// After the same-instance check the old S is released first, so null leaves S released;
		/// otherwise a new dM is made and value.ai_ is cloned into its ai_ with the flag true. g
		/// later requires that ai_ to have a private key when signing.
		/// </summary>
		public void kw ( sbx200d.dM value )
		{
			if ( (object) value == (object) S )
				return ;
			object obj = S ;
			sbx200d.ga.L ( ref obj ) ;
			S = (sbx200d.dM) obj ;
			if ( value == null )
				return ;
			S = new sbx200d.dM () ;
			value.ai_.Clone ( (SBX509.TElX509Certificate) S.ai_ , true ) ;
		}
		public void kv ( sbx200d.iF value )
		{
			if ( (object) value == (object) den )
				return ;
			if ( value == null )
			{
				object obj = den ;
				sbx200d.ga.L ( ref obj ) ;
				den = (sbx200d.iF) obj ;
			}
			else
			{
				if ( den == null )
					den = new sbx200d.iF () ;
				den.CR ( value ) ;
			}
		}
		public void kx ( int value )
		{
			if ( value >= 0 ? value > 3 : true )
				sbx200d.ga.I ( 1048580 , "Invalid mail encoding" ) ;
			C = value ;
		}
		public void kE ( string value )
		{
			u = value ;
		}
		/// <summary>
		/// VC, kU and VP are aliases of h, kM and Vo; g reads From and Sender through VC and VP.
		/// </summary>
		public sbx200d.TNW VC ()
		{
			sbx200d.TNK self = this ;
			return self.h () ;
		}
		public void kU ( sbx200d.TNP value )
		{
			sbx200d.TNK self = this ;
			self.kM ( value ) ;
		}
		public sbx200d.TNo VP ()
		{
			sbx200d.TNK self = this ;
			return self.Vo () ;
		}
		public override sbx200d.gq.VR Sl ()
		{
			return sbx200d.TNK.ID.u ;
		}
	}
}
