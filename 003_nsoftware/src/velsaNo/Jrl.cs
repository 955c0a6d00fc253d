/*
 * Declares typed list classes over base ac, each making its own elements through xg and its own
 * empty list through xy, and calling aT.c when asked to copy from a list of another type. Jrl is a
 * record of strings, numbers, flags and two JrN identifiers, whose text setters parse input
 * through the static JMM.HG descriptor. JMM.HG splits semicolon-separated "Key=Value" text into
 * the fields of a JrN, and JMM.o uses that parse to compare two texts. JMP holds a SAML signature
 * handler, a certificate and a memory certificate storage, and on each prepared signer sets X509
 * key-info inclusion flags from words found in U.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;

using SBBaseClasses;
using SBCustomCertStorage;
using SBXMLSAMLCore;
using SBXMLSec;
using SBXMLSig;
using SBX509;

namespace velsaNo
{

	/// <summary>
	/// List whose xg creates Jrq elements and whose xy creates an empty JrY; every list class in
	/// this namespace repeats this pattern with its own element type and its own type check in Ep.
	/// </summary>
	public class JrY : ac, System.Collections.IList
	{
		public override ac xy()
		{
			return new JrY();
		}
		public override aw xg()
		{
			return new Jrq();
		}
		public override void xC()
		{
			base.xC();
		}
		/// <summary>
		/// When source is not a JrY, aT.c is called first, and only then does the base copy run.
		/// </summary>
		public override void Ep(ac source)
		{
			if (!(source is JrY))
			{
				aT.c();
			}
			base.Ep(source);
		}
	}

	/// <summary>
	/// Record whose fields each have a plain getter and setter plus a SpecialName forwarding pair;
	/// ES and L touch every field.
	/// </summary>
	public class Jrl : aw
	{
		/// <summary>
		/// Starts as "2.0" from L; JL and q return it.
		/// </summary>
		protected internal string gai;
		protected internal string J;
		protected internal bool gaj;
		protected internal string S;
		protected internal int gak;
		protected internal string gal;
		/// <summary>
		/// Created once in the constructor and then refilled in place: w(string) parses text into
		/// it and ES copies into it, so the object handed out by JT is the same one later calls
		/// change.
		/// </summary>
		protected internal JrN gam;
		protected internal JrN gan;
		protected internal string gao;
		protected internal string gap;
		protected internal string T;
		protected internal int gaq;
		protected internal bool gar;
		public override aw xV()
		{
			return new Jrl();
		}
		/// <summary>
		/// Resets every field to its default; gam and gan are cleared through f() rather than
		/// replaced, so both must already exist.
		/// </summary>
		public void L()
		{
			gai = "2.0";
			J = "";
			gaj = false;
			S = "";
			gak = 0;
			gal = "";
			gam.f();
			gan.f();
			gao = "";
			gap = "";
			T = "";
			gaq = 0;
			gar = false;
		}
		/// <summary>
		/// Copies each field from source through its accessors; gam and gan receive the source's
		/// values through JrN.ES into this record's own objects, so the two records do not share
		/// identifier instances.
		/// </summary>
		public override void ES(aw source)
		{
			if (!(source is Jrl))
			{
				aT.c();
			}
			gai = (source as Jrl).JL();
			J = (source as Jrl).JJ();
			gaj = (source as Jrl).c();
			S = (source as Jrl).JS();
			gao = (source as Jrl).JO();
			gak = (source as Jrl).Jq();
			gal = (source as Jrl).JI();
			gam.ES((source as Jrl).JT());
			gan.ES((source as Jrl).Jb());
			gap = (source as Jrl).JK();
			T = (source as Jrl).z();
			gaq = (source as Jrl).JY();
			gar = (source as Jrl).Ja();
		}
		public string q()
		{
			return gai;
		}
		public void U(string value)
		{
			gai = value;
		}
		public string I()
		{
			return J;
		}
		public void f(string value)
		{
			J = value;
		}
		public bool Y()
		{
			return gaj;
		}
		public void e(bool value)
		{
			gaj = value;
		}
		public string b()
		{
			return S;
		}
		public void s(string value)
		{
			S = value;
		}
		public int K()
		{
			return gak;
		}
		public void M(int value)
		{
			gak = value;
		}
		public string a()
		{
			return gal;
		}
		public void P(string value)
		{
			gal = value;
		}
		/// <summary>
		/// Returns the text form of gam as JrN.ToString produces it, not the string last passed to
		/// w.
		/// </summary>
		public string w()
		{
			return gam.ToString();
		}
		/// <summary>
		/// Parses value, e.g. "Format=f;alice", through the shared JMM.HG.U into gam; the same
		/// parse rules and the same aY error on an unknown key apply here.
		/// </summary>
		public void w(string value)
		{
			JMM.HG.L().U(value, gam);
		}
		public string G()
		{
			return gan.ToString();
		}
		/// <summary>
		/// Same parse as w(string), but into gan.
		/// </summary>
		public void c(string value)
		{
			JMM.HG.L().U(value, gan);
		}
		public string n()
		{
			return gao;
		}
		public void q(string value)
		{
			gao = value;
		}
		public string R()
		{
			return gap;
		}
		public void b(string value)
		{
			gap = value;
		}
		public string v()
		{
			return T;
		}
		public void Y(string value)
		{
			T = value;
		}
		public int f()
		{
			return gaq;
		}
		public void G(int value)
		{
			gaq = value;
		}
		public bool e()
		{
			return gar;
		}
		public void o(bool value)
		{
			gar = value;
		}
		/// <summary>
		/// gam and gan are created before L runs, because L calls f() on both and would reach null
		/// objects otherwise.
		/// </summary>
		public Jrl()
		{
			Jrl self = this;
			gam = new JrN();
			gan = new JrN();
			self.L();
		}
		/// <summary>
		/// Passes gam and then gan through aT.j by reference, keeps whatever each variable holds
		/// afterwards, and only then calls the base.
		/// </summary>
		public override void xC()
		{
			object disposed = gam;
			aT.j(ref disposed);
			gam = (JrN)disposed;
			disposed = gan;
			aT.j(ref disposed);
			gan = (JrN)disposed;
			base.xC();
		}
		/// <summary>
		/// The SpecialName methods from here on forward to the plain accessors above, e.g. c()
		/// returns gaj through Y(); ES reads the source record through them.
		/// </summary>
		[SpecialName]
		public bool c()
		{
			Jrl self = this;
			return self.Y();
		}
		[SpecialName]
		public void X(bool value)
		{
			Jrl self = this;
			self.e(value);
		}
		[SpecialName]
		public string z()
		{
			Jrl self = this;
			return self.v();
		}
		[SpecialName]
		public void a(string value)
		{
			Jrl self = this;
			self.Y(value);
		}
		[SpecialName]
		public string JL()
		{
			Jrl self = this;
			return self.q();
		}
		[SpecialName]
		public void z(string value)
		{
			Jrl self = this;
			self.U(value);
		}
		[SpecialName]
		public string JJ()
		{
			Jrl self = this;
			return self.I();
		}
		[SpecialName]
		public void JU(string value)
		{
			Jrl self = this;
			self.f(value);
		}
		[SpecialName]
		public string JS()
		{
			Jrl self = this;
			return self.b();
		}
		[SpecialName]
		public void JJ(string value)
		{
			Jrl self = this;
			self.s(value);
		}
		[SpecialName]
		public int Jq()
		{
			Jrl self = this;
			return self.K();
		}
		[SpecialName]
		public void Jf(int value)
		{
			Jrl self = this;
			self.M(value);
		}
		[SpecialName]
		public string JI()
		{
			Jrl self = this;
			return self.a();
		}
		[SpecialName]
		public void Jd(string value)
		{
			Jrl self = this;
			self.P(value);
		}
		[SpecialName]
		public int JY()
		{
			Jrl self = this;
			return self.f();
		}
		[SpecialName]
		public void Je(int value)
		{
			Jrl self = this;
			self.G(value);
		}
		/// <summary>
		/// Returns the live gam object, so changes made through it alter this record.
		/// </summary>
		[SpecialName]
		public JrN JT()
		{
			return gam;
		}
		[SpecialName]
		public JrN Jb()
		{
			return gan;
		}
		[SpecialName]
		public string JO()
		{
			Jrl self = this;
			return self.n();
		}
		[SpecialName]
		public void Js(string value)
		{
			Jrl self = this;
			self.q(value);
		}
		[SpecialName]
		public string JK()
		{
			Jrl self = this;
			return self.R();
		}
		[SpecialName]
		public void JH(string value)
		{
			Jrl self = this;
			self.b(value);
		}
		[SpecialName]
		public bool Ja()
		{
			Jrl self = this;
			return self.e();
		}
	}

	public class JrG : ac, System.Collections.IList
	{
		public override ac xy()
		{
			return new JrG();
		}
		public override aw xg()
		{
			return new Jrl();
		}
		public override void xC()
		{
			base.xC();
		}
		public override void Ep(ac source)
		{
			if (!(source is JrG))
			{
				aT.c();
			}
			base.Ep(source);
		}
	}

	public class Jro : ac, System.Collections.IList
	{
		public override ac xy()
		{
			return new Jro();
		}
		public override aw xg()
		{
			return new JrJ();
		}
		/// <summary>
		/// Casts the element the base c(index) returns to JrJ; s(index) forwards here.
		/// </summary>
		public JrJ f(int index)
		{
			Jro self = this;
			return (JrJ)self.c(index);
		}
		public override void xC()
		{
			base.xC();
		}
		public override void Ep(ac source)
		{
			if (!(source is Jro))
			{
				aT.c();
			}
			base.Ep(source);
		}
		[SpecialName]
		public JrJ s(int index)
		{
			Jro self = this;
			return self.f(index);
		}
	}

	public class JrX : ac, System.Collections.IList
	{
		public override ac xy()
		{
			return new JrX();
		}
		public override aw xg()
		{
			return new Jrf();
		}
		public Jrf U(int index)
		{
			JrX self = this;
			return (Jrf)self.c(index);
		}
		public override void xC()
		{
			base.xC();
		}
		public override void Ep(ac source)
		{
			if (!(source is JrX))
			{
				aT.c();
			}
			base.Ep(source);
		}
		[SpecialName]
		public Jrf X(int index)
		{
			JrX self = this;
			return self.U(index);
		}
	}

	public class Jra : ac, System.Collections.IList
	{
		public override ac xy()
		{
			return new Jra();
		}
		public override aw xg()
		{
			return new Jrd();
		}
		public override void xC()
		{
			base.xC();
		}
		public override void Ep(ac source)
		{
			if (!(source is Jra))
			{
				aT.c();
			}
			base.Ep(source);
		}
	}

	public class Jrz : ac, System.Collections.IList
	{
		public override ac xy()
		{
			return new Jrz();
		}
		public override aw xg()
		{
			return new Jre();
		}
		public override void xC()
		{
			base.xC();
		}
		public override void Ep(ac source)
		{
			if (!(source is Jrz))
			{
				aT.c();
			}
			base.Ep(source);
		}
	}

	public class JMU : ac, System.Collections.IList
	{
		public override ac xy()
		{
			return new JMU();
		}
		public override aw xg()
		{
			return new Jrs();
		}
		public override void xC()
		{
			base.xC();
		}
		public override void Ep(ac source)
		{
			if (!(source is JMU))
			{
				aT.c();
			}
			base.Ep(source);
		}
	}

	public class JMJ : ac, System.Collections.IList
	{
		public override ac xy()
		{
			return new JMJ();
		}
		public override aw xg()
		{
			return new JrH();
		}
		public override void xC()
		{
			base.xC();
		}
		public override void Ep(ac source)
		{
			if (!(source is JMJ))
			{
				aT.c();
			}
			base.Ep(source);
		}
	}

	public class JMf : ac, System.Collections.IList
	{
		public override ac xy()
		{
			return new JMf();
		}
		public override aw xg()
		{
			return new JrV();
		}
		public override void xC()
		{
			base.xC();
		}
		public override void Ep(ac source)
		{
			if (!(source is JMf))
			{
				aT.c();
			}
			base.Ep(source);
		}
	}

	public class JMd : ac, System.Collections.IList
	{
		public override ac xy()
		{
			return new JMd();
		}
		public override aw xg()
		{
			return new Jri();
		}
		public override void xC()
		{
			base.xC();
		}
		public override void Ep(ac source)
		{
			if (!(source is JMd))
			{
				aT.c();
			}
			base.Ep(source);
		}
	}

	public class JMe : ac, System.Collections.IList
	{
		public override ac xy()
		{
			return new JMe();
		}
		public override aw xg()
		{
			return new Jrr();
		}
		public override void xC()
		{
			base.xC();
		}
		public override void Ep(ac source)
		{
			if (!(source is JMe))
			{
				aT.c();
			}
			base.Ep(source);
		}
	}

	public class JMs : ac, System.Collections.IList
	{
		public override ac xy()
		{
			return new JMs();
		}
		public override aw xg()
		{
			return new JrM();
		}
		public JrM q(int index)
		{
			JMs self = this;
			return (JrM)self.c(index);
		}
		public override void xC()
		{
			base.xC();
		}
		public override void Ep(ac source)
		{
			if (!(source is JMs))
			{
				aT.c();
			}
			base.Ep(source);
		}
		[SpecialName]
		public JrM a(int index)
		{
			JMs self = this;
			return self.q(index);
		}
	}

	public class JMH : ac, System.Collections.IList
	{
		public override ac xy()
		{
			return new JMH();
		}
		public override aw xg()
		{
			return new Jrk();
		}
		public override void xC()
		{
			base.xC();
		}
		public override void Ep(ac source)
		{
			if (!(source is JMH))
			{
				aT.c();
			}
			base.Ep(source);
		}
	}

	public class JMV : ac, System.Collections.IList
	{
		public override ac xy()
		{
			return new JMV();
		}
		public override aw xg()
		{
			return new JrP();
		}
		public override void xC()
		{
			base.xC();
		}
		public override void Ep(ac source)
		{
			if (!(source is JMV))
			{
				aT.c();
			}
			base.Ep(source);
		}
	}

	public class JMi : ac, System.Collections.IList
	{
		public override ac xy()
		{
			return new JMi();
		}
		public override aw xg()
		{
			return new Jrc();
		}
		public override void xC()
		{
			base.xC();
		}
		public override void Ep(ac source)
		{
			if (!(source is JMi))
			{
				aT.c();
			}
			base.Ep(source);
		}
	}

	public class JMr : ac, System.Collections.IList
	{
		public override ac xy()
		{
			return new JMr();
		}
		public override aw xg()
		{
			return new JrT();
		}
		public override void xC()
		{
			base.xC();
		}
		public override void Ep(ac source)
		{
			if (!(source is JMr))
			{
				aT.c();
			}
			base.Ep(source);
		}
	}

	public class JMM : za
	{
		/// <summary>
		/// Plain string exposed by uu and set by f.
		/// </summary>
		protected string gas;
		/// <summary>
		/// Created in the constructor, passed through aT.j in xC, and exposed by ur.
		/// </summary>
		protected JPG gat;
		public JMM(object owner, object parameter) : base(owner, parameter)
		{
			gat = new JPG();
		}

		public override void xC()
		{
			object disposed = gat;
			aT.j(ref disposed);
			gat = (JPG)disposed;
			base.xC();
		}

		public string uu()
		{
			return gas;
		}

		public void f(string value)
		{
			gas = value;
		}

		public JPG ur()
		{
			return gat;
		}

		/// <summary>
		/// Hands both strings to the static JrN.R and returns its result unchanged.
		/// </summary>
		public string M(string first, string second)
		{
			return JrN.R(first, second);
		}

		/// <summary>
		/// Parses both texts into temporary JrN objects with the same U used by Jrl's setters and
		/// compares them with JrN.I; the finally block passes both temporaries through aT.j even
		/// when U throws on an unknown key.
		/// </summary>
		public bool o(string firstText, string secondText)
		{
			JrN firstId = new JrN();
			JrN secondId = new JrN();
			bool result;
			try
			{
				((JMM.HG)this.xT()).U(firstText, firstId);
				((JMM.HG)this.xT()).U(secondText, secondId);
				result = firstId.I(secondId);
			}
			finally
			{
				object disposed = firstId;
				aT.j(ref disposed);
				firstId = (JrN)disposed;
				disposed = secondId;
				aT.j(ref disposed);
				secondId = (JrN)disposed;
			}
			return result;
		}

		/// <summary>
		/// Returns the static HG singleton; o casts it back to JMM.HG to reach U.
		/// </summary>
		public override aN.sd xT()
		{
			return JMM.HG.f;
		}

		/// <summary>
		/// Descriptor for JMM: the static constructor builds one shared instance f, which L and
		/// JMM.xT return; xH reports typeof(JMM) and p builds a JMM from the given owner and
		/// parameter.
		/// </summary>
		public class HG : za.se
		{
			internal readonly static JMM.HG f;
			public HG()
			{
			}
			[SpecialName]
			public static JMM.HG L()
			{
				return JMM.HG.f;
			}

			[SpecialName]
			public override Type xH()
			{
				return typeof(JMM);
			}

			static HG()
			{
				JMM.HG.f = new JMM.HG();
			}

			public override object p(object owner, object parameter)
			{
				return new JMM(owner, parameter);
			}

			public override void xd()
			{
				base.xd();
			}

			public override void xS()
			{
				base.xS();
			}

			/// <summary>
			/// Resets id through f() and then fills it from text, so earlier values in id are lost
			/// even when the parse later throws.
			/// </summary>
			public virtual void U(string text, JrN id)
			{
				id.f();
				// Splits on ';'; a null result and an empty array are both treated as zero parts
				// below.
				string[] parts = aT.H(text, ';', true);
				
				int partCount;
				if (parts != null)
				{
					partCount = ((Array)parts).Length;
				}
				else
				{
					partCount = 0;
				}
				// With no parts, the whole text becomes the value and the format is set to the
				// SAML 1.1 unspecified name-id format.
				if (partCount == 0)
				{
					id.e(text);
					id.M("urn:oasis:names:tc:SAML:1.1:nameid-format:unspecified");
				}
				else
				{
					// pair holds the key in slot 0 and the value in slot 1 for the part being
					// handled.
					string[] pair = default(string[]);
					pair = aT.Ei(pair, 2);
					
					int count;
					if (parts != null)
					{
						count = ((Array)parts).Length;
					}
					else
					{
						count = 0;
					}
					// last is incremented to count before the loop, so index visits 0 through
					// count-1; e.g. two parts give last 1, then 2, and indexes 0 and 1 are
					// handled.
					int last = count - 1;
					int index = 0;
					if (index <= last)
					{
						last++;
						do
						{
							// A part containing "=" splits into the text before it as key and the
							// text after it as value; a part without "=" is handled as a Value
							// entry, so "alice" sets the value.
							bool hasKey = aT.EZ(parts[index], "=") >= aT.f();
							if (hasKey)
							{
								pair[0] = aT.p(parts[index], aT.f(), aT.EZ(parts[index], "=") - aT.f());
								pair[1] = aT.xJ(parts[index], aT.EZ(parts[index], "=") + 1);
							}
							else
							{
								pair[0] = "Value";
								pair[1] = parts[index];
							}
							// Keys match without regard to case, so "format=x" also sets the
							// format; unlike the zero-part case, this branch sets no default
							// format when Format is absent.
							if (SBStrUtils.__Global.StringEqualsIgnoreCase(pair[0], "Format"))
							{
								id.M(pair[1]);
							}
							else
							{
								if (SBStrUtils.__Global.StringEqualsIgnoreCase(pair[0], "NameQualifier"))
								{
									id.h(pair[1]);
								}
								else
								{
									if (SBStrUtils.__Global.StringEqualsIgnoreCase(pair[0], "IDType"))
									{
										id.G(pair[1]);
									}
									else
									{
										if (SBStrUtils.__Global.StringEqualsIgnoreCase(pair[0], "SPNameQualifier"))
										{
											id.t(pair[1]);
										}
										else
										{
											if (SBStrUtils.__Global.StringEqualsIgnoreCase(pair[0], "SPProvidedID"))
											{
												id.U(pair[1]);
											}
											else
											{
												if (SBStrUtils.__Global.StringEqualsIgnoreCase(pair[0], "Value"))
												{
													id.e(pair[1]);
												}
												else
												{
													// Any other key stops the whole parse with aY code
													// 1048580, leaving id reset and only partly filled.
													throw new aY(1048580, "Invalid SAML ID format");
												}
											}
										}
									}
								}
							}
							index++;
						}
						while (index != last);
					}
				}
			}
		}
	}

	public class JMP : aP
	{
		/// <summary>
		/// Created as a TElSAMLSignatureHandler in the constructor and in I, with q attached to its
		/// OnSignerPrepared event each time.
		/// </summary>
		public TElSAMLSecurityHandler f;
		public TElX509Certificate C;
		public TElMemoryCertStorage gau;
		/// <summary>
		/// Free text searched for key-info words by q; null or empty means q leaves the signer
		/// untouched.
		/// </summary>
		public string U;
		/// <summary>
		/// Runs on each OnSignerPrepared event; it acts only when the signer's KeyData is
		/// TElXMLKeyInfoX509Data and U has at least one character.
		/// </summary>
		protected void q(object sender, ref TElXMLSigner signer)
		{
			
			bool applyParams;
			if ((object)signer.KeyData is TElXMLKeyInfoX509Data)
			{
				string dataParams = U;
				int length;
				if ((object)dataParams != null)
				{
					length = dataParams.Length;
				}
				else
				{
					length = 0;
				}
				applyParams = (length > 0);
			}
			else
			{
				applyParams = false;
			}
			if (applyParams)
			{
				((TElXMLKeyInfoX509Data) signer.KeyData).IncludeDataParams = 0;
				if (aT.EZ(U, "IssuerSerial") >= aT.f())
				{
					((TElXMLKeyInfoX509Data) signer.KeyData).IncludeDataParams = (short)(((TElXMLKeyInfoX509Data) signer.KeyData).IncludeDataParams | 1);
				}
				if (aT.EZ(U, "SKI") >= aT.f())
				{
					((TElXMLKeyInfoX509Data) signer.KeyData).IncludeDataParams = (short)(((TElXMLKeyInfoX509Data) signer.KeyData).IncludeDataParams | 2);
				}
				if (aT.EZ(U, "SubjectName") >= aT.f())
				{
					((TElXMLKeyInfoX509Data) signer.KeyData).IncludeDataParams = (short)(((TElXMLKeyInfoX509Data) signer.KeyData).IncludeDataParams | 4);
				}
				if (aT.EZ(U, "Certificate") >= aT.f())
				{
					((TElXMLKeyInfoX509Data) signer.KeyData).IncludeDataParams = (short)(((TElXMLKeyInfoX509Data) signer.KeyData).IncludeDataParams | 8);
				}
				if (aT.EZ(U, "CRL") >= aT.f())
				{
					((TElXMLKeyInfoX509Data) signer.KeyData).IncludeDataParams = (short)(((TElXMLKeyInfoX509Data) signer.KeyData).IncludeDataParams | 16);
				}
			}
		}
		/// <summary>
		/// q is attached right after the handler is created, so every signer that handler prepares
		/// passes through q.
		/// </summary>
		public JMP()
		{
			f = new TElSAMLSignatureHandler();
			C = new TElX509Certificate((TSBComponentBase)null);
			gau = new TElMemoryCertStorage((TSBComponentBase)null);
			((TElSAMLSignatureHandler) f).OnSignerPrepared += new TSBSAMLXMLSignerPreparedEvent(q);
		}
		/// <summary>
		/// Passes the handler, the certificate and the storage through aT.j in that order before
		/// calling the base.
		/// </summary>
		public override void xC()
		{
			object disposed = f;
			aT.j(ref disposed);
			f = (TElSAMLSecurityHandler)disposed;
			disposed = C;
			aT.j(ref disposed);
			C = (TElX509Certificate)disposed;
			disposed = gau;
			aT.j(ref disposed);
			gau = (TElMemoryCertStorage)disposed;
			base.xC();
		}
		/// <summary>
		/// Replaces the handler and the certificate with new objects and attaches q again, because
		/// the new handler has no subscribers; gau is cleared but kept, and U is not touched.
		/// </summary>
		public void I()
		{
			object disposed = f;
			aT.j(ref disposed);
			f = (TElSAMLSecurityHandler)disposed;
			f = new TElSAMLSignatureHandler();
			((TElSAMLSignatureHandler) f).OnSignerPrepared += new TSBSAMLXMLSignerPreparedEvent(q);
			disposed = C;
			aT.j(ref disposed);
			C = (TElX509Certificate)disposed;
			C = new TElX509Certificate((TSBComponentBase)null);
			gau.Clear();
		}
	}

	internal sealed class JMw
	{
		public int a;
		public int q;
	}

	[ai("SOAPProtocolVersion")]
	public class JMc
	{
	}

	[ai("SOAPResponseTypeEnum")]
	public class JMT
	{
	}
}
