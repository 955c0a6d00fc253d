/*
 * Adds JSON and XML helpers to the inherited HTTP client. Each helper sets the content type
 * through djr.VH and then passes the URL and body to the inherited H or d.
 */
using System;

namespace sbx220w
{
	/// <summary>
	///   The HTTPClient component is a simplified HTTP client.
	/// </summary>
	public class Qwy : Em
	{
		public class ww : Em.Ob {
			internal static readonly Qwy.ww B;
			static ww() { B = new Qwy.ww(); }
			public ww() {}
			public override System.Type Lr() { return typeof(Qwy); }
			public override Object kF(Object z, Object zG) { return new Qwy(z, zG); }
			public override void IF() { base.IF(); }
			public override void Lz() { base.Lz(); }
		}
			

      /// <summary>
		/// Releases all resources used by this object.
		/// </summary>
		public override void Lu()
		{
			base.Lu();
		}

    /// <summary>
         /// Initializes the class.
         /// </summary>
      public Qwy(object z, object zG) : base(z, zG) {
      }

      /// <summary>
      /// The content type stays set on djr after the call and carries over to later requests until
      /// it is changed.
      /// </summary>
      public void V(String URL,String JSON) {
         Qwy z = this;
         z.djr.VH("application/json");
         z.H(URL,JSON);
      }

      /// <summary>
      /// Same content type as V, but the body goes to the inherited d instead of H.
      /// </summary>
      public void R (String URL,String JSON) {
         Qwy z = this;
         z.djr.VH("application/json");
         z.d(URL,JSON);
      }
      
      public void J (String URL,String XML) {
         Qwy z = this;
         z.djr.VH("application/xml");
         z.H(URL,XML);
      }

      public void Y (String URL,String XML) {
         Qwy z = this;
         z.djr.VH("application/xml");
         z.d(URL,XML);
      }
      
      
		public override zp.GL Ly()
		{
			return Qwy.ww.B;
		}
	}
	

}
