/*
 * Defines a signature component that routes its property reads and writes by name: names accepted
 * by Tcy.Wz go to the helper object x, or to the object list N once it is attached, and all other
 * names go to the base class. The component also keeps a short v that backs the T property, a
 * short i and a string fop. The constructor and xF set these to the same defaults, and ig copies
 * them. TcB narrows TcM so that cloning and assignment stay within that type, and both list
 * classes create TcB items and Tcf lists.
 */
#pragma warning disable 1573


using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;


using SBXMLSig = sbx240M.TElXMLSignature;

namespace sbx240M {
	#region Auxiliary structures

	internal sealed class  Tcv
  {
   public string
v;
   public string
i;
   public string
x;
   public string
W;
 }



  internal sealed class  Tcr
  {
   public int
v;
   public int
i;
   public string
fom;
   public string
fon;
 }



  internal sealed class  Tcg
  {
   public int
g;
   public string
n;
   public string
A;
   public string
w;
 }



  internal sealed class  Tcc
  {
   public int
Q;
   public int
G;
   public string
A;
   public string
foo;
 }
	#endregion


	#region XMLSignature

    [ Jr( "XMLSignature", 1803, "" )]
    public class TcM : TTk
    {
		#region Internals

		#region Variables

		protected internal short v;
		protected internal short i;
		protected internal string fop;
		protected internal TcT x;
		protected internal SBXMLSig.TElXMLObjectList N;

		#endregion


		#region Methods

       /// <summary>
       /// A name counts as known if the base class knows it or Tcy.Wz accepts it, so the names
       /// routed below are never rejected.
       /// </summary>
       protected internal override bool iF( string name )
       {
        return !base.iF( name ) ? Tcy.Wz( name ) : true;
       }

       /// <summary>
       /// A name accepted by Tcy.Wz is read from N when N is set, and from x otherwise. N takes
       /// precedence, so a value that g stored in x is not seen while N is non-null.
       /// </summary>
       protected internal override string im( string name )
       {
        if ( Tcy.Wz( name ) )
        {
         if ( N != null )
	        return Tcy.T( N, name );
         else
          return this.x.Wr( name );
        }
        else
         return base.im( name );
       }

       protected internal override void g( string name, string value )
       {
        if ( Tcy.Wz( name ) )
         this.x.ih( name, value );
        else
         base.g( name, value );
       }

		#endregion

		#endregion


     #region Methods

     /// <summary>
     /// Restores the constructor's defaults, clears x in place instead of replacing it, and
     /// detaches N so that reads fall back to x.
     /// </summary>
     public override void xF()
     {
      base.xF();
      this.v = 4;
      i = 0;
      fop = "";
      this.x.n();
      N = null;
     }

     public override Ja xm()
     {
      return new TcB();
     }

     /// <summary>
     /// Only v, i and fop are copied, so x and N keep this instance's own state. A source of
     /// another type first goes to Jx.C().
     /// </summary>
     public override void ig( Ja source )
     {
      if ( !( source is TcM ) )
      {
       Jx.C();
      }
      this.v = ( source as TcM ).v;
      i = ( source as TcM ).i;
      fop = ( source as TcM ).fop;
      base.ig( source );
     }

     [Jh("XMLSignatureType")]
     public int T
{
 get{ return M();}
 set{ B(value);}
}

     /// <summary>
     /// T never exposes the raw v: reads convert it through Tcy.WN and writes convert through
     /// Tcy.WK.
     /// </summary>
     public int M()
     {
      return Tcy.WN( this.v );
     }

     public void B( [Jh("XMLSignatureType")]
 int value )
     {
      this.v = Tcy.WK( value );
     }

     /// <summary>
     /// The accessor pairs X/S and u/J all read or write the same field, fop.
     /// </summary>
     [System.Runtime.CompilerServices.SpecialName]
public string X()
{
 return u();
}

     public string u()
     {
        return fop;
     }

     [System.Runtime.CompilerServices.SpecialName]
public void S(string value)
{
 J(value);
}


     public void J( string value )
     {
      fop = value;
     }

     #endregion


     #region Constructors

     public TcM()
     {
      this.v = 4;
      i = 0;
      fop = "";
      this.x = new TcT();
      N = null;
     }
     #endregion


     #region Finalizer

     /// <summary>
     /// x is passed by reference to Jx.xg and is then set to null whatever that call leaves in it.
     /// N is only dropped before the base cleanup, not passed to Jx.xg.
     /// </summary>
     public override void xg()
     {
      object helper = this.x;
      Jx.xg( ref helper );
      this.x = (TcT)helper;
      this.x = null;
      N = null;
      base.xg();
     }
     #endregion

    }

    [Jc("XMLSignatureList", "XMLSignature")]
    public class TcL : TTn, System.Collections.IList
    {
	#region Methods

	public override Je xb()
	{
		return new Tcf();
	}

	public override Ja xQ()
	{
		return new TcB();
	}

     /// <summary>
     /// Items created through xQ are TcB, a subclass of TcM, so they satisfy this cast.
     /// </summary>
     public TcM q( int index )
     {
      return (TcM)J( index );
     }

     public override void ib( Je source )
     {
      if ( !( source is TcL ) )
		Jx.C();
      base.ib( source );
     }

     #endregion
    }
	#endregion
    #region XAdES Signature

    /// <summary>
    /// TcB adds no state of its own. It overrides only the clone factory and the assignment type
    /// check, so copies and assignment sources stay TcB.
    /// </summary>
    [ Jr( "XAdESSignature", 1804, "" )]
    public class TcB : TcM
    {
     #region Methods

     public override Ja xm()
     {
      return new TcB();
     }

     public override void ig( Ja source )
     {
      if ( !( source is TcB ) )
      {
       Jx.C();
      }
      base.ig( source );
     }
     #endregion
    }

    [Jc("XAdESSignatureList", "XAdESSignature")]
    public class Tcf : TcL
    {
	#region Methods

	public override Je xb()
	{
		return new Tcf();
	}

	public override Ja xQ()
	{
		return new TcB();
	}

		/// <summary>
		/// Unlike q, this cast requires the stored item to be a TcB.
		/// </summary>
		public TcB S( int index )
     {
      return (TcB)J( index );
     }

     public override void ib( Je source )
     {
      if ( !( source is Tcf ) )
		Jx.C();
      base.ib( source );
     }

     #endregion
    }
    #endregion
}
