/*
 * Defines an XML encryption component, an XML signature verification component, signature item and
 * list types, and four plain data holders. The encryptor bYA takes settings through accessor
 * methods and through name-keyed configuration in aF and m. Its SX method checks those settings,
 * loads the document with k(), encrypts with a TElXMLEncryptor, puts the result into the DOM and
 * writes it with p() to a file, a stream or the exy buffer. Library formatting callbacks pass
 * through n and d, which apply the shared formatter state eyl before offering the text to an owner
 * that implements IXMLEncryptorEvents. The verifier bYe checks its input sources, runs its
 * base-class steps once per found signature and forwards events to its owner.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace sbx220k
{
    #pragma warning disable 1591

    internal sealed class bYk
    {
        public String q;
        public String b;
        public String R;
        public String L;
    }

    internal sealed class bYV
    {
        public int A;
        public int L;
        public System.String exp;
        public System.String exq;
    }

    internal sealed class bYC
    {
        public int H;
        public System.String exr;
        public System.String d;
        public System.String R;
    }

    internal sealed class bYO
    {
        public int G;
        public int j;
        public System.String t;
        public System.String r;
    }
}
namespace sbx220k
{
	#pragma warning disable 1591
	
	/// <summary>
	/// Encryptor component: one SX call runs the whole cycle of check, load, encrypt, place and
	/// save, and it keeps no DOM document between calls.
	/// </summary>
	[II("XMLEncryptor", 1800,"")]
	public class bYA : sbx220k.Hu
	{
		/// <summary>
		/// Set only in d(owner), and only when the owner implements the events interface; while it
		/// is null, the formatting callbacks skip the owner step.
		/// </summary>
		protected sbx220k.IXMLEncryptorEvents K;
		
		protected void d(System.Object owner)
		{
			if (owner is sbx220k.IXMLEncryptorEvents)
				K = (sbx220k.IXMLEncryptorEvents) owner;
		}
		
		/// <summary>
		/// Working DOM document; SX creates it fresh and passes it to jV.p in its finally block, so
		/// it lives only for the length of one SX call.
		/// </summary>
		protected SBXMLCore.TElXMLDOMDocument exs;
		
		/// <summary>
		/// Input file name; while jV.V reports it empty, input comes from exv or, if that is null,
		/// from a stream built over exx.
		/// </summary>
		protected System.String ext; 
        public System.String A() { return ext;}
        public void p(System.String value) { ext = value;}
		/// <summary>
		/// Output file name; while empty, p() writes to exw or, if that is null, to a memory stream
		/// whose bytes end up in exy.
		/// </summary>
		protected System.String exu; 
        public System.String d() { return exu;}
        public void X(System.String value) { exu = value;}
		/// <summary>
		/// Caller-supplied input stream; k() never passes it to jV.p, so the caller keeps control
		/// of its lifetime.
		/// </summary>
		protected System.IO.Stream exv; 
        public System.IO.Stream X() { return exv;}
        public void n(System.IO.Stream value) { exv = value;}
		/// <summary>
		/// Caller-supplied output stream; like exv, it is never passed to jV.p.
		/// </summary>
		protected System.IO.Stream exw; 
        public System.IO.Stream f() { return exw;}
        public void f(System.IO.Stream value) { exw = value;}
		
		/// <summary>
		/// Input bytes, read only when both ext and exv are unset; the setter stores the result of
		/// jV.jB rather than the array itself.
		/// </summary>
		protected byte[] exx; 
        public byte[] g() { return exx;}
        public void u(byte[] value) { exx = sbx220k.jV.jB(value);}
		/// <summary>
		/// Output bytes, with no setter; SX resets them at the start of each call and p() fills
		/// them only when no output file or stream is set.
		/// </summary>
		protected byte[] exy; 
        public byte[] Y() { return exy;}
		/// <summary>
		/// Payload for data type 2; SX passes it directly to encryptor.Encrypt.
		/// </summary>
		protected byte[] y; 
        public byte[] L() { return y;}
        public void L(byte[] value) { y = sbx220k.ju.q(value);}
		/// <summary>
		/// Key name copied to encryptor.KeyName; it can be reached only through the "KeyName"
		/// configuration entry.
		/// </summary>
		protected System.String exz; 
		
		/// <summary>
		/// MIME type, applied only in the data type 2 branch.
		/// </summary>
		protected System.String o; 
		/// <summary>
		/// Copied to exs.WriteBOM right before every save; defaults to true.
		/// </summary>
		protected bool eya; 
		protected System.String T; 
		/// <summary>
		/// Passed as an extra argument to every load and save call on exs.
		/// </summary>
		protected System.String R; 
        public System.String E() { return R;}
        public void b(System.String value) { R = value;}
		/// <summary>
		/// Target path; bYf.V or bYf.q resolve it against exs, and in data type 2 an empty path
		/// means the document element, or the document itself when nothing was loaded.
		/// </summary>
		protected System.String x; 
        public System.String I() { return x;}
        public void s(System.String value) { x = value;}
		/// <summary>
		/// Internal copy that backs eyc; it is created once in the constructor and passed to every
		/// bYf path lookup.
		/// </summary>
		protected sbx220k.bYR eyb;
		protected sbx220k.bYR eyc; 
        public sbx220k.bYR Z() { return eyc;}
        /// <summary>
        /// Setting the same reference does nothing. A non-null value is copied into eyb with aC,
        /// and eyc then points to eyb, never to the caller's object. Null clears eyb and sets eyc
        /// to null, so later lookups still receive the emptied eyb.
        /// </summary>
        public void O(sbx220k.bYR value) 
        { 
            if (!Object.ReferenceEquals(value, eyc))
                if (value != null)
                {
                    eyb.aC(value);
                    eyc = eyb; 
                }
                else
                {
                    eyb.Clear();
                    eyc = null;
                }
        }
		/// <summary>
		/// Algorithm code, default 28679; it is stored as an int and converted to and from text by
		/// Zm.oQ and Zm.oU, and SX maps it to an encryption method and a key length.
		/// </summary>
		protected int eyd; 
		
		/// <summary>
		/// Encrypted data type: 0 replaces the target element, 1 encrypts the target node's
		/// content, and 2 encrypts the payload y. Both the setter and the getter turn any other
		/// value into 0, so q(5) stores 0.
		/// </summary>
		protected short eye; 
        public int Sk()
        {
            switch (eye) {
                case 0: return 0;
                case 1: return 1;
                case 2: return 2;
            }
            return 0;
        }
        public void q([sbx220k.jX("XMLEncryptedDataType")] int value) 
        {
            switch (value)
            {
                case 0: eye = 0; return;
                case 1: eye = 1; return;
                case 2: eye = 2; return;
            }
            eye = 0;
        }
        public System.String SS() { return sbx220k.Zm.oQ(eyd);}
        public void h(System.String value) { eyd = sbx220k.Zm.oU(value);}
		
		/// <summary>
		/// GCM flag; SX changes method 1 to 6 when it is set, and reports an error through jV.n for
		/// any other method.
		/// </summary>
		protected bool eyf; 
        public bool Sv() { return eyf;}
        public void t(bool value) { eyf = value;}
		
		/// <summary>
		/// Encrypt-key flag, default true; when set, the symmetric key is wrapped for transport,
		/// and an empty eyk is allowed because SX then generates one.
		/// </summary>
		protected bool eyg; 
        public bool So() { return eyg;}
        public void pd(bool value) { eyg = value;}
		
		/// <summary>
		/// Key encryption type: 0 uses the certificate H, 1 uses the symmetric key in w; its setter
		/// turns any other value into 0.
		/// </summary>
		protected short eyh; 
		
		protected short eyi; 
		
		/// <summary>
		/// Key wrap method code, default 6, converted to and from text by bYf.d and bYf.n; it is
		/// used only when eyg is set.
		/// </summary>
		protected short eyj; 
        public int Sp()
        {
            switch (eyh)
            {
                case 0: return 0;
                case 1: return 1;
            }
            return 0;
        }
        public void pp([sbx220k.jX("XMLKeyEncryptionType")] int value) 
        {
            switch (value)
            {
                case 0: eyh = 0; return;
                case 1: eyh = 1; return;
            }
            eyh = 0;
        }
        public int SU()
        {
            switch (eyi)
            {
                case 0: return 0;
                case 1: return 1;
            }
            return 0;
        }
        public void py([sbx220k.jX("XMLKeyTransportMethod")] int value) 
        {
            switch (value)
            {
                case 0: eyi = 0; return;
                case 1: eyi = 1; return;
            }
            eyi = 0;
        }
        public System.String SA() { return sbx220k.bYf.d(eyj);}
        public void pX(System.String value) { eyj = sbx220k.bYf.n(value);}
		
		/// <summary>
		/// Symmetric key. When it is empty, SX generates a key and writes it back here, so it can
		/// be read through SN() afterwards and is reused by the next SX call.
		/// </summary>
		protected byte[] eyk; 
        public byte[] SN() { return eyk;}
        public void pn(byte[] value) { eyk = sbx220k.ju.q(value);}
		/// <summary>
		/// Key-encryption key; it must be non-empty when eyg is set and eyh is 1.
		/// </summary>
		protected byte[] w; 
        public byte[] Sd() { return w;}
        public void pR(byte[] value) { w = sbx220k.ju.q(value);}
		protected sbx220k.ZR H; 
        public sbx220k.ZR Sw() { return H;}
        /// <summary>
        /// The old wrapper is passed to jV.p first. A non-null value is then cloned into a new ZR,
        /// so H never refers to the caller's object; null just leaves the field with what jV.p
        /// returned.
        /// </summary>
        public void pf(sbx220k.ZR value)
        {
            if (Object.ReferenceEquals(value, H))
                return;
            object temp = H;
            sbx220k.jV.p(ref temp);
            H = (sbx220k.ZR) temp;
            if (value != null)
            {
                H = new sbx220k.ZR();
                value.H.Clone(H.H, true);
            }
        }
		/// <summary>
		/// Formatter state shared by the callbacks n and d; SX tells it the target node through
		/// q(), and the "XMLFormatting" entry reads it with Y() and sets it with q().
		/// </summary>
		protected sbx220k.bYS eyl;
		
		/// <summary>
		/// IDs for EncryptedData (j), EncryptedKey (Q), KeyInfo (U) and the EncryptedKey's KeyInfo
		/// (G); AssignIdentifiers applies only the non-empty ones.
		/// </summary>
		protected System.String j; 
		
		protected System.String Q; 
		
		protected System.String U; 
		
		protected System.String G; 
		
		/// <summary>
		/// Custom XML added by bYf.O to the EncryptedData element (S) and to the EncryptedKey
		/// element (v), when non-empty.
		/// </summary>
		protected System.String S; 
		
		protected System.String v; 
		
		/// <summary>
		/// Namespace prefixes, defaulting to "xenc" and "ds"; AssignIdentifiers passes them through
		/// bYf.dO before giving them to the encrypted data.
		/// </summary>
		protected System.String P; 
		
		protected System.String F; 
		
		/// <summary>
		/// Path of the element that receives the EncryptedKey element; in the encrypted-key-only
		/// mode it is required, and otherwise it is optional.
		/// </summary>
		protected System.String eym; 
		
		/// <summary>
		/// Encrypted-key-only mode: SX produces just an EncryptedKey element and puts it under the
		/// element at eym.
		/// </summary>
		protected bool eyn; 
		/// <summary>
		/// Text callback: eyl.J adjusts the text first; then the owner gets it as a string array
		/// from jV.ji, and any change is read back through jV.jx, so owner edits win.
		/// </summary>
		protected void n(System.Object sender, ref System.String text, short textType, int level, System.String path)
		{
            eyl.J(ref text, textType, level, path);
            if (K != null)
            {
                string[] temp = sbx220k.jV.ji(text);
                K.FireFormatText(temp, textType, level, path);
                text = sbx220k.jV.jx(temp);
            }
		}
		
		/// <summary>
		/// Element callback: eyl.k sets the whitespace first and the owner may then change both
		/// strings. For a level 1 element whose leading whitespace is non-empty, and only if
		/// eyl.L(eye == 2) agrees, that whitespace is also written outside the element. It goes
		/// onto the document when eyl.t() is not an element, before a blank trailing text node (DOM
		/// type 3) so that node stays last, or else at the end of the element.
		/// </summary>
		protected void d(System.Object sender, SBXMLCore.TElXMLDOMElement element, int level, System.String path, ref System.String startWhitespace, ref System.String endWhitespace)
		{
            eyl.k(element, level, path, ref startWhitespace, ref endWhitespace);
            if (K != null)
            {
                string[] temp1 = sbx220k.jV.ji(startWhitespace);
                string[] temp2 = sbx220k.jV.ji(endWhitespace);
                K.FireFormatElement(temp1, temp2, level, path, bYf.dM(element));
                startWhitespace = sbx220k.jV.jx(temp1);
                endWhitespace = sbx220k.jV.jx(temp2);
            }
            if (level == 1 && startWhitespace != null && startWhitespace.Length > 0 && eyl.L(eye == 2))
            {
                if (!(eyl.t() is SBXMLCore.TElXMLDOMElement))
                    element.OwnerDocument.AppendChild(element.OwnerDocument.CreateTextNode(startWhitespace));
                else
                    if (eyl.t().LastChild != null && eyl.t().LastChild.NodeType == 3 && sbx220k.jV.V(sbx220k.jV.L(eyl.t().LastChild.NodeValue)))
                        SBXMLUtils.__Global.InsertTextBeforeXMLElement(startWhitespace, eyl.t() as SBXMLCore.TElXMLDOMElement, eyl.t().LastChild);
                    else
                        SBXMLUtils.__Global.AddTextToXMLElement(startWhitespace, eyl.t() as SBXMLCore.TElXMLDOMElement);
            }
		}
		
		/// <summary>
		/// Loads exs, firing the Before/After document events around the load. A stream built from
		/// exx is passed to jV.p after loading, while a caller's exv is left alone. Any exception
		/// goes to Hf.b with a load-failure message.
		/// </summary>
		protected void k()
		{
            try
            {
                d(0, "XMLEncryptor.BeforeOpenDocument.XMLDocument", exs);
                if (!sbx220k.jV.V(ext))
                    exs.LoadFromFile(ext, R, true);
                else
                {
                    System.IO.Stream temp1;
                    if (exv == null)
                        temp1 = sbx220k.Hf.Y(exx);
                    else
                        temp1 = exv;
                    try
                    {
                        exs.LoadFromStream(temp1, R, true);
                    }
                    finally
                    {
                        if (!Object.ReferenceEquals(temp1, exv))
                        {
                            object temp = temp1;
                            sbx220k.jV.p(ref temp);
                        }
                    }
                }
                d(0, "XMLEncryptor.AfterLoadDocument.XMLDocument", exs);
            }
            catch (System.Exception temp2)
            {
                sbx220k.Hf.b(temp2, "Failed to load the file");
            }
		}
		
		/// <summary>
		/// Saves exs, setting WriteBOM first. With no output file or stream, it saves into a new
		/// MemoryStream, copies that into exy through Hf.M and then passes the MemoryStream to
		/// jV.p.
		/// </summary>
		protected void p()
		{
            try
            {
                d(0, "XMLEncryptor.BeforeSaveDocument.XMLDocument", exs);
                exs.WriteBOM = eya;
                if (!sbx220k.jV.V(exu))
                    exs.SaveToFile(exu, 0, R);
                else
                {
                    System.IO.Stream temp3;
                    if (exw == null)
                        temp3 = new System.IO.MemoryStream();
                    else
                        temp3 = exw;
                    try
                    {
                        exs.SaveToStream(temp3, 0, R);
                        if (exw == null)
                            exy = sbx220k.Hf.M(temp3);
                    }
                    finally
                    {
                        if (!Object.ReferenceEquals(temp3, exw))
                        {
                            object temp = temp3;
                            sbx220k.jV.p(ref temp);
                        }
                    }
                }
            }
            catch (System.Exception temp4)
            {
                sbx220k.Hf.b(temp4, "Failed to save the file");
            }
		}

        /// <summary>
        /// Passes the document, the eyb copy, the certificate wrapper and the formatter state to
        /// jV.p, keeping what it returns, before the base class disposes its own parts.
        /// </summary>
        public override void DG() 
        {
            object temp = exs;
            sbx220k.jV.p(ref temp);
            exs = (SBXMLCore.TElXMLDOMDocument) temp;
            temp = eyb;
            sbx220k.jV.p(ref temp);
            eyb = (sbx220k.bYR) temp;
            temp = H;
            sbx220k.jV.p(ref temp);
            H = (sbx220k.ZR) temp;
            temp = eyl;
            sbx220k.jV.p(ref temp);
            eyl = (sbx220k.bYS) temp;
            base.DG();
        }
		
		/// <summary>
		/// Returns the shared nR descriptor; aF and m use it for their Dx, Dj and DQ value
		/// conversions.
		/// </summary>
		public override sbx220k.jW.CJ DS()
		{
			return sbx220k.bYA.nR.H;
		}
		
		/// <summary>
		/// Configuration getter: the name is matched with jV.Y, the field is converted with Dx, and
		/// unknown names go to the base class. Each name added here needs a matching branch in m.
		/// </summary>
		protected override System.String aF(System.String name)
		{
			if (sbx220k.jV.Y(name, "KeyName"))
				return DS().Dx(exz);
			else
				if (sbx220k.jV.Y(name, "MimeType"))
					return DS().Dx(o);
				else
					if (sbx220k.jV.Y(name, "EncryptedDataID"))
						return DS().Dx(j);
					else
						if (sbx220k.jV.Y(name, "EncryptedKeyID"))
							return DS().Dx(Q);
						else
							if (sbx220k.jV.Y(name, "KeyInfoID"))
								return DS().Dx(U);
							else
								if (sbx220k.jV.Y(name, "EncryptedKeyInfoID"))
									return DS().Dx(G);
								else
									if (sbx220k.jV.Y(name, "KeyInfoCustomXML"))
										return DS().Dx(S);
									else
										if (sbx220k.jV.Y(name, "EncryptedKeyInfoCustomXML"))
											return DS().Dx(v);
										else
											if (sbx220k.jV.Y(name, "EncryptionPrefix"))
												return DS().Dx(P);
											else
												if (sbx220k.jV.Y(name, "SignaturePrefix"))
													return DS().Dx(F);
												else
													if (sbx220k.jV.Y(name, "EncryptedKeyXMLElement"))
														return DS().Dx(eym);
													else
														if (sbx220k.jV.Y(name, "EncryptedKeyOnly"))
															return DS().Dx(eyn);
														else
															if (sbx220k.jV.Y(name, "WriteBOM"))
																return DS().Dx(eya);
															else
																if (sbx220k.jV.Y(name, "XMLFormatting"))
																	return DS().Dx(eyl.Y());
																else
																	if (sbx220k.jV.Y(name, "TempPath"))
																		return DS().Dx(T);
																	else
																		return base.aF(name);
		}
		
		/// <summary>
		/// Configuration setter that mirrors aF: text values go through Dj, the two flags through
		/// DQ, "XMLFormatting" goes to eyl.q, and unknown names go to the base class.
		/// </summary>
		protected override void m(System.String name, System.String value)
		{
			if (sbx220k.jV.Y(name, "KeyName"))
				exz = DS().Dj(value);
			else
				if (sbx220k.jV.Y(name, "MimeType"))
					o = DS().Dj(value);
				else
					if (sbx220k.jV.Y(name, "EncryptedDataID"))
						j = DS().Dj(value);
					else
						if (sbx220k.jV.Y(name, "EncryptedKeyID"))
							Q = DS().Dj(value);
						else
							if (sbx220k.jV.Y(name, "KeyInfoID"))
								U = DS().Dj(value);
							else
								if (sbx220k.jV.Y(name, "EncryptedKeyInfoID"))
									G = DS().Dj(value);
								else
									if (sbx220k.jV.Y(name, "KeyInfoCustomXML"))
										S = DS().Dj(value);
									else
										if (sbx220k.jV.Y(name, "EncryptedKeyInfoCustomXML"))
											v = DS().Dj(value);
										else
											if (sbx220k.jV.Y(name, "EncryptionPrefix"))
												P = DS().Dj(value);
											else
												if (sbx220k.jV.Y(name, "SignaturePrefix"))
													F = DS().Dj(value);
												else
													if (sbx220k.jV.Y(name, "EncryptedKeyXMLElement"))
														eym = DS().Dj(value);
													else
														if (sbx220k.jV.Y(name, "EncryptedKeyOnly"))
															eyn = DS().DQ(value);
														else
															if (sbx220k.jV.Y(name, "WriteBOM"))
																eya = DS().DQ(value);
															else
																if (sbx220k.jV.Y(name, "XMLFormatting"))
																	eyl.q(DS().Dj(value));
																else
																	if (sbx220k.jV.Y(name, "TempPath"))
																		T = DS().Dj(value);
																	else
																		base.m(name, value);
		}

        
		/// <summary>
		/// Defaults: algorithm 28679, which SX maps to method 1 with a 32-byte key; data type 0;
		/// key wrapping on with type 0, so a certificate must be set through pf before SX unless
		/// these are changed.
		/// </summary>
		public bYA(object owner, object data) : base(owner, data)
		{
			d(owner);
			ext = "";
            exu = "";
			exv = null;
			exw = null;
			y = sbx220k.jV.A();
			x = "";
            R = "";
			exz = "";
			o = "";
			eya = true;
			T = "";
			eyd = 28679;
			eyf = false;
			eye = 0;
			eyg = true;
			eyh = 0;
			eyi = 0;
			eyj = 6;
			eyk = sbx220k.jV.A();
			w = sbx220k.jV.A();
			H = null;
			eyb = new sbx220k.bYR();
			eyc = null;
			exs = null;
			eyl = new sbx220k.bYS();
			j = "";
			Q = "";
			U = "";
			G = "";
			S = "";
			v = "";
			P = "xenc";
			F = "ds";
			eym = "";
			eyn = false;

			sbx220k.Zd.d().W();
        }
        
		
		/// <summary>
		/// Encrypt. It checks sources and key material, builds the encryptor, loads the document,
		/// encrypts in one of three modes, places the result and saves it. The finally block
		/// restores the data type and passes every temporary object and the document to jV.p.
		/// </summary>
		[sbx220k.IZ("Encrypt")]
		public void SX()
		{
			object temp = exs;
			sbx220k.jV.p(ref temp);
			exs = (SBXMLCore.TElXMLDOMDocument) temp;
			// When the data type is arbitrary data (2) and no target path is set, no input source
			// is checked here; other modes need exactly one of file name, stream or non-empty byte
			// buffer.
			if (eye != 2 || !sbx220k.jV.V(x))
			{
				// Exactly one input source is expected; an empty exx counts as absent, so a
				// zero-length buffer with no file or stream is reported.
				if (sbx220k.jV.V(ext) && exv == null && (exx == null || exx.Length == 0))
					sbx220k.jV.n(1048578, "Neither input filename nor an input stream have been provided");
				if (!sbx220k.jV.V(ext) && !(exv == null))
					sbx220k.jV.n(1048578, "Either input filename or input stream should be specified, but not both");
			}
            // The existence check is done even in the data type 2 case that skips the checks
            // above.
            if (!sbx220k.jV.V(ext) && !System.IO.File.Exists(ext))
                sbx220k.jV.n(39845889, "The input file does not exist");
			if (!sbx220k.jV.V(exu) && !(exw == null))
				sbx220k.jV.n(1048578, "Either output filename or output stream should be specified, but not both");
			if (eyn && eye == 2)
				sbx220k.jV.n(1048578, "Either input filename or input stream should be specified, but not both");
			
			// Example: the default 28679 gives method 1 with keyLength 32, and 28674 gives method
			// 3 with keyLength 8; an unknown code is reported and leaves method 0 with keyLength
			// 0.
			short encryptionMethod = 0;
			int keyLength = 0;
			switch (eyd)
			{
				case 28673: 
                    encryptionMethod = 4; keyLength = 16; break;
				case 28674: 
                    encryptionMethod = 3; keyLength = 8; break;
				case 28675: 
                    encryptionMethod = 0; keyLength = 24; break;
				case 28677: 
                    encryptionMethod = 1; keyLength = 16; break;
				case 28678: 
                    encryptionMethod = 1; keyLength = 24; break;
				case 28679: 
                    encryptionMethod = 1; keyLength = 32; break;
				case 28697: 
                    encryptionMethod = 2; keyLength = 16; break;
				case 28698: 
                    encryptionMethod = 2; keyLength = 24; break;
				case 28699: 
                    encryptionMethod = 2; keyLength = 32; break;
				case 28704: 
                    encryptionMethod = 5; keyLength = 16; break;
				default: 
                    sbx220k.jV.n(1048578, "Unsupported encryption algorithm"); break;
			}
			
			// Methods 0 and 3 use 8-byte blocks and all others 16, so the IV generated later is 64
			// or 128 bits.
			int blockSize = (encryptionMethod == 0 || encryptionMethod == 3)?8:16;
            // An empty key is accepted only when key wrapping is on, because one is generated
            // below. Method 4 accepts any length up to 32 bytes, and every other method needs
            // exactly keyLength bytes, so a 32-byte key with code 28677 is reported.
            if (eyk == null || eyk.Length == 0)
            {
                if (!eyg)
				    sbx220k.jV.n(1048578, "No encryption key provided");
            }
			else
				if (encryptionMethod == 4)
                {
                    if (eyk?.Length > 32)
					    sbx220k.jV.n(1048578, "Encryption key has invalid length, or invalid encryption method is used");
				}
			else
                {
                    if (eyk?.Length != keyLength)
					    sbx220k.jV.n(1048578, "Encryption key has invalid length, or invalid encryption method is used");
                }
			// This runs after the key length check, so GCM keeps keyLength from the method 1
			// entry, for example 32 bytes with the default code.
			if (eyf)
				if (encryptionMethod == 1)
					encryptionMethod = 6;
				else
					sbx220k.jV.n(1048578, "The chosen encryption method does not support GCM");
			// Wrapping needs either a certificate for type 0 or a non-empty w for type 1.
			if (eyg)
				if (eyh == 0)
				{
					if (H == null)
						sbx220k.jV.n(1048578, "No key encryption certificate has been provided");
				}
				else
                {
                    if (w == null || w.Length == 0)
					    sbx220k.jV.n(1048578, "Key encryption key is empty");
                }
			// exy is cleared so that output from an earlier call is not returned. eye is saved
			// because the encrypted-key-only branch overwrites it, and the finally block restores
			// it.
			exy = sbx220k.jV.A();
			short savedDataType = eye;
			SBXMLSec.TElXMLKeyInfoSymmetricData keyEncryptionKeyData = null;
			SBXMLSec.TElXMLKeyInfoX509Data certificateData = null;
			exs = new SBXMLCore.TElXMLDOMDocument();
            var keyData = new SBXMLSec.TElXMLKeyInfoSymmetricData(true);
            var encryptor = new SBXMLEnc.TElXMLEncryptor(null);
            try
            {
			    encryptor.EncryptionMethod = encryptionMethod;
			    encryptor.EncryptKey = eyg;
			    encryptor.KeyName = exz;
			    encryptor.EncryptedDataType = eye;
                // The generated key size is keyLength * 8 bits, for example 256 bits for the
                // default code.
                if (eyk == null || eyk.Length == 0)
                {
                    keyData.Key.Generate(keyLength * 8);
					eyk = keyData.Key.Key;
                }
				else
					keyData.Key.Key = eyk;
				// A new IV is generated on every call, even when the same key is reused.
				keyData.Key.GenerateIV(blockSize * 8);
				encryptor.KeyData = keyData;
				if (eyg)
				{
					encryptor.KeyEncryptionType = eyh;
					encryptor.KeyTransportMethod = eyi;
					encryptor.KeyWrapMethod = eyj;
					if (eyh == 0)
					{
                        // The encryptor gets a clone of the certificate, so passing
                        // certificateData to jV.p in the finally block does not touch H.
                        certificateData = new SBXMLSec.TElXMLKeyInfoX509Data(true);
						certificateData.Certificate = new SBX509.TElX509Certificate(null);
						H.H.Clone(certificateData.Certificate, true);
						encryptor.KeyEncryptionKeyData = certificateData;
					}
					else
					{
                        keyEncryptionKeyData = new SBXMLSec.TElXMLKeyInfoSymmetricData(true);
						keyEncryptionKeyData.Key.Key = w;
						encryptor.KeyEncryptionKeyData = keyEncryptionKeyData;
					}
				}

                // Both library callbacks are routed through n and d, so eyl and the owner shape
                // the serialized output.
                encryptor.OnFormatText += n;
                encryptor.OnFormatElement += d;
				// Loading is skipped only for data type 2 with no target path and no input at all.
				// exs then stays empty, DocumentElement is null, and the encrypted element becomes
				// the document's root.
				if (eye != 2 || !sbx220k.jV.V(x) || !sbx220k.jV.V(ext) || !(exv == null) || (exx != null && exx.Length != 0))
					k();
				try
				{
					// Encrypted-key-only mode: it encrypts an empty array to produce just the key
					// material, serializes EncryptedKey with its own formatter and puts it under
					// the element at eym.
					if (eyn)
					{
						if (!eyg)
							sbx220k.jV.n(1048578, "Encryption key has invalid length, or invalid encryption method is used");
                        SBXMLCore.TElXMLDOMNode targetNode = sbx220k.bYf.V(exs, eym, eyb);
                        if (targetNode == null)
                            sbx220k.jV.n(39845896, "XML element not found: " + eym);
                        eyl.q(targetNode, null);
                        // The data type is forced to 2 here until the call ends.
                        eye = 2;
						encryptor.EncryptedDataType = 2;
						encryptor.Encrypt(SBUtils.__Global.EmptyArray<System.Byte>());
						AssignIdentifiers(encryptor.EncryptedData);
                        var formatter = new SBXMLSec.TElXMLFormatter();
						formatter.OnFormatText = n;
						formatter.OnFormatElement = d;
                        SBXMLCore.TElXMLDOMElement encryptedNode;
                        try
                        {
		                    // Namespace prefixes are added after serializing so the new element
		                    // declares the xenc and xmldsig namespaces under the chosen prefixes.
		                    encryptedNode = formatter.AppendElement(null, (SBXMLCore.TElXMLCustomElement) encryptor.EncryptedData.EncryptedKey, exs);
                            SBXMLUtils.__Global.AddPrefixes(encryptedNode, encryptor.EncryptedData.EncryptionPrefix, "http://www.w3.org/2001/04/xmlenc#");
                            SBXMLUtils.__Global.AddPrefixes(encryptedNode, encryptor.EncryptedData.SignaturePrefix, "http://www.w3.org/2000/09/xmldsig#");
                            if (!sbx220k.jV.V(v))
						        sbx220k.bYf.O(encryptedNode, v);
                        }
                        finally
                        {
                            temp = formatter;
                            sbx220k.jV.p(ref temp);
                        }
						// A trailing text node whose value jV.V(jV.L(...)) reports blank stays
						// last, so the new element goes before it and the closing indentation is
						// kept.
						if (targetNode.LastChild != null && targetNode.LastChild.NodeType == 3 && sbx220k.jV.V(sbx220k.jV.L(targetNode.LastChild.NodeValue)))
							targetNode.InsertBefore(encryptedNode, targetNode.LastChild);
						else
							targetNode.AppendChild(encryptedNode);
					}
					else
						if (encryptor.EncryptedDataType == 2)
						{
							SBXMLCore.TElXMLDOMNode targetNode;
							if (!sbx220k.jV.V(x))
							{
								targetNode = sbx220k.bYf.V(exs, x, eyb);
								if (targetNode == null)
									sbx220k.jV.n(39845896, "XML element not found: " + x);
							}
							else
                                targetNode = exs.DocumentElement;
							eyl.q(targetNode, null);
							encryptor.MimeType = o;
							encryptor.Encrypt(y);
							AssignIdentifiers(encryptor.EncryptedData);
							SBXMLCore.TElXMLDOMNode encryptedNode = encryptor.Save(exs);
							// Runs after Save, so the EncryptedKey element may already be moved
							// under eym before the encrypted element is inserted.
							PlaceEncryptedElements(encryptor.EncryptedData);
							if (targetNode == null)
								exs.AppendChild(encryptedNode);
							else
								if (targetNode.LastChild != null && targetNode.LastChild.NodeType == 3 && sbx220k.jV.V(sbx220k.jV.L(targetNode.LastChild.NodeValue)))
									targetNode.InsertBefore(encryptedNode, targetNode.LastChild);
								else
									targetNode.AppendChild(encryptedNode);
						}
						else
						{
							SBXMLCore.TElXMLDOMNode targetNode;
							// Type 0 uses bYf.V and tells the formatter the parent and the node.
							// The other type uses bYf.q, which may find a non-element node.
							if (encryptor.EncryptedDataType == 0)
							{
								targetNode = sbx220k.bYf.V(exs, x, eyb);
								if (targetNode == null)
									sbx220k.jV.n(39845896, "XML element not found: " + x);
								eyl.q(targetNode.ParentNode, targetNode);
							}
							else
							{
								targetNode = sbx220k.bYf.q(exs, x, eyb);
								if (targetNode == null)
									sbx220k.jV.n(39845896, "XML node not found: " + x);
								eyl.q(targetNode, null);
							}
							encryptor.Encrypt(targetNode);
							AssignIdentifiers(encryptor.EncryptedData);
							SBXMLCore.TElXMLDOMNode encryptedNode = encryptor.Save(exs);
							PlaceEncryptedElements(encryptor.EncryptedData);
							// Type 0 swaps the target for the encrypted element. Otherwise an
							// element target loses all its children and gets the encrypted element
							// as its only child, and a non-element target is replaced.
							if (encryptor.EncryptedDataType == 0)
								targetNode.ParentNode.ReplaceChild(encryptedNode, targetNode);
						    else
							    if (targetNode is SBXMLCore.TElXMLDOMElement)
							    {
								    while (targetNode.LastChild != null)
									    targetNode.RemoveChild(targetNode.LastChild);
								    targetNode.AppendChild(encryptedNode);
							    }
							    else
								    targetNode.ParentNode.ReplaceChild(encryptedNode, targetNode);
						}
				}
				catch (sbx220k.jP)
				{
					throw;
				}
				catch (System.Exception exc)
				{
					sbx220k.Hf.b(exc, "Failed to encrypt data");
				}
                // The save happens inside the outer try, so the finally cleanup runs after it.
                p();
            }
            finally
            {
                // Restores the data type the encrypted-key-only branch may have forced to 2, then
                // passes each temporary object and the document to jV.p, keeping what it returns.
                eye = savedDataType;
                temp = keyData;
                sbx220k.jV.p(ref temp);
                keyData = (SBXMLSec.TElXMLKeyInfoSymmetricData) temp;
                temp = keyEncryptionKeyData;
                sbx220k.jV.p(ref temp);
                keyEncryptionKeyData = (SBXMLSec.TElXMLKeyInfoSymmetricData) temp;
                temp = certificateData;
                sbx220k.jV.p(ref temp);
                certificateData = (SBXMLSec.TElXMLKeyInfoX509Data) temp;
                temp = encryptor;
                sbx220k.jV.p(ref temp);
                encryptor = (SBXMLEnc.TElXMLEncryptor) temp;
                temp = exs;
                sbx220k.jV.p(ref temp);
                exs = (SBXMLCore.TElXMLDOMDocument) temp;
            }
		}
		
		
		/// <summary>
		/// A value outside 0..2 written here reads back as 0.
		/// </summary>
		[sbx220k.jX("XMLEncryptedDataType")]
		public int N
		{
			get
			{ return Sk(); }
			set
			{ q(value); }
		}
		
		/// <summary>
		/// Only 0 and 1 are kept; anything else reads back as 0.
		/// </summary>
		[sbx220k.jX("XMLKeyEncryptionType")]
		public int a
		{
			get
			{ return Sp(); }
			set
			{ pp(value); }
		}
		
		/// <summary>
		/// Only 0 and 1 are kept; anything else reads back as 0.
		/// </summary>
		[sbx220k.jX("XMLKeyTransportMethod")]
		public int D
		{
			get
			{ return SU(); }
			set
			{ py(value); }
		}

        /// <summary>
        /// Prefixes are always set. Each ID is set only when its field is non-empty, so empty
        /// fields leave whatever the encryptor produced.
        /// </summary>
        private void AssignIdentifiers(SBXMLEnc.TElXMLEncryptedData encryptedData)
        {
            encryptedData.EncryptionPrefix = sbx220k.bYf.dO(P);
            encryptedData.SignaturePrefix = sbx220k.bYf.dO(F);
            if (!sbx220k.jV.V(j))
                encryptedData.ID = j;
            if (!sbx220k.jV.V(Q))
                encryptedData.EncryptedKey.ID = Q;
            if (!sbx220k.jV.V(U))
                encryptedData.KeyInfo.ID = U;
            if (!sbx220k.jV.V(G))
                encryptedData.EncryptedKey.KeyInfo.ID = G;
        }

        /// <summary>
        /// Detaches the produced EncryptedKey from its parent and appends it under the element at
        /// eym, reporting through jV.n when that path is not found. It then adds custom XML to each
        /// element that exists.
        /// </summary>
        private void PlaceEncryptedElements(SBXMLEnc.TElXMLEncryptedData encryptedData)
        {
            if (!sbx220k.jV.V(eym) && encryptedData.EncryptedKey.XMLElement != null)
            {
			    SBXMLCore.TElXMLDOMNode keyParent = sbx220k.bYf.V(exs, eym, eyb);
                if (keyParent == null)
                    sbx220k.jV.n(39845896, "XML element not found: " + eym);
                keyParent.AppendChild(encryptedData.EncryptedKey.XMLElement.ParentNode.DetachChild(encryptedData.EncryptedKey.XMLElement));
            }
            if (encryptedData.XMLElement != null && !sbx220k.jV.V(S))
                sbx220k.bYf.O(encryptedData.XMLElement, S);
            if (encryptedData.EncryptedKey.XMLElement != null && !sbx220k.jV.V(v))
                sbx220k.bYf.O(encryptedData.EncryptedKey.XMLElement, v);
        }
		
        /// <summary>
        /// Descriptor for bYA: the single static instance H, the component type, and a factory that
        /// calls the public constructor.
        /// </summary>
        public class nR : sbx220k.Hu.Cp
        {
			internal static readonly sbx220k.bYA.nR H = new sbx220k.bYA.nR();

            public override System.Type Dv()
            {
                return typeof(sbx220k.bYA);
            }

            public override System.Object i(object owner, object data)
            {
                return new sbx220k.bYA(owner, data);
            }

            public override void DC()
            {
                base.DC();
            }

            public override void Dy()
            {
                base.Dy();
            }
        }
	}

    /// <summary>
    /// XMLVerifier component allowing to verify signatures created according to XML Signature specification.
    /// </summary>
	[sbx220k.II("XMLVerifier", 1796,"")]
	public class bYe : sbx220k.bYj
	{
		/// <summary>
		/// Set only by Dm, when the owner implements IXMLVerifierEvents; all event forwarders below
		/// check it for null.
		/// </summary>
		protected sbx220k.IXMLVerifierEvents A; 
		protected virtual void Dm(System.Object owner)
		{
			if (owner is sbx220k.IXMLVerifierEvents)
				this.A = (sbx220k.IXMLVerifierEvents) owner;
		}
		
		/// <summary>
		/// The first pass walks backwards and deletes each node with an ancestor in the set, so
		/// only outermost nodes remain; going backwards keeps later indexes valid after Delete. For
		/// a set {A, B} with B inside A, only A is kept. The second pass loads each remaining node,
		/// cast to an element, into its own TElXMLVerifier and calls RemoveSignature, sending
		/// failures to Hf.b.
		/// </summary>
		protected virtual void V(SBXMLCore.TElXMLNodeSet nodes)
		{
			int limit = 0;
            int index = nodes.Count - 1;
            if (index >= limit)
            {
                limit -= 1;
                do
                {
                    SBXMLCore.TElXMLDOMNode node = nodes[index];
                    SBXMLCore.TElXMLDOMNode parent = node.ParentNode;
                    while (parent != null)
                    {
                        if (nodes.HasNode(parent))
                        {
                            nodes.Delete(index);
                            break;
                        }
                        parent = parent.ParentNode;
                    }
                    index -= 1;
                } while (index != limit);
            }
			limit = nodes.Count - 1;
			index = 0;
            if (index <= limit)
            {
                limit += 1;
                do
                {
                    SBXMLCore.TElXMLDOMNode node = nodes[index];
                    var verifier = new SBXMLSig.TElXMLVerifier(null);
                    try
                    {
                        try
                        {
                            verifier.Load((SBXMLCore.TElXMLDOMElement) node);
                        }
                        catch (System.Exception ex)
                        {
                            sbx220k.Hf.b(ex, "Failed to load signature data");
                        }
                        try
                        {
                            verifier.RemoveSignature();
                        }
                        catch (System.Exception ex)
                        {
                            sbx220k.Hf.b(ex, "Operation failed");
                        }
                    }
                    finally
                    {
                        object temp = verifier;
                        sbx220k.jV.p(ref temp);
                    }
                    index += 1;
                } while (index != limit);
            }
		}
		
		/// <summary>
		/// Clears dve, checks input sources as SX does, calls J(), then runs b() and calls d(index,
		/// detached) once per entry in eyr. dve is true only when eyr had entries. oj() always runs
		/// afterwards, and B is reset whenever eyt is non-empty or eyu is set.
		/// </summary>
		protected void s(bool detached)
		{
			dve = false;
			if (sbx220k.jV.V(dsx) && dsy == null && (dsz == null || dsz.Length == 0))
				sbx220k.jV.n(1048578, "Neither input filename nor an input stream have been provided");
			if (!sbx220k.jV.V(dsx) && !(dsy == null))
				sbx220k.jV.n(1048578, "Either input filename or input stream should be specified, but not both");
			if (!sbx220k.jV.V(dsx) && !System.IO.File.Exists(dsx))
				sbx220k.jV.n(39845889, "The input file does not exist");
			J();
			try
			{
				b();
				dve = eyr.Count > 0;
                int limit = eyr.Count - 1;
                int index = 0;
                if (index <= limit)
                {
                    limit += 1;
                    do
                    {
                        d(index, detached);
                        index += 1;
                    } while (index != limit);
                }
            }
			finally
			{
				oj();
				if (!sbx220k.jV.V(eyt) || eyu != null)
					B = sbx220k.jV.A();
			}
		}
		
		/// <summary>
		/// This and the following overrides forward base-class events to the owner unchanged, and
		/// drop them when the owner does not implement the events interface.
		/// </summary>
		protected override void F(int l, System.String z, System.String aa, System.String ae, bool aj)
		{
			if (this.A != null)
				this.A.FireReferenceValidated(l, z, aa, ae, aj);
		}
		
		protected override void D(int l, System.String z, byte[] aa, byte[] ae, bool aj, bool[] al, bool[] am)
		{
			if (this.A != null)
				this.A.FireSignatureFound(l, z, aa, ae, aj, al, am);
		}
		
		protected override void S(int l, System.String z, byte[] aa, byte[] ae, int aj)
		{
			if (this.A != null)
				this.A.FireSignatureValidated(l, z, aa, ae, aj);
		}
		
		protected override void DN(int l, System.String z)
		{
			if (this.A != null)
				this.A.FireResolveReference(l, z);
		}
		
		protected override void av(System.String l, System.String z)
		{
			if (this.A != null)
				this.A.FireNotification(l, z);
		}
		
		protected override void aP(int l, System.String z)
		{
			if (this.A != null)
				this.A.FireError(l, z);
		}
		
		public override sbx220k.jW.CJ DS()
		{
			return sbx220k.bYe.nS.d;
		}
		
		/// <summary>
		/// Adds only "SignatureCompliance", read from W(); every other name, and every write, goes
		/// to the base class.
		/// </summary>
		protected override System.String aF(System.String name)
		{
			if (sbx220k.jV.Y(name, "SignatureCompliance"))
				return DS().Dx(W());
			else
				return base.aF(name);
		}
		
		protected override void m(System.String name, System.String value)
		{
			base.m(name, value);
		}

        /// <summary>
        /// Descriptor for bYe: its static instance d, the component type and a factory that calls
        /// the public constructor.
        /// </summary>
        public class nS : sbx220k.bYj.nC
        {
            [System.Runtime.CompilerServices.SpecialNameAttribute()]
            public override System.Type Dv()
            {
                return typeof(sbx220k.bYe);
            }
			
			internal static readonly sbx220k.bYe.nS d = new sbx220k.bYe.nS();

            public override System.Object i(object owner, object data)
            {
                return new sbx220k.bYe(owner, data);
            }
        }

        /// <summary>
        /// Stores "XMLVerifier" in dsw after hooking the owner's events.
        /// </summary>
        public bYe(object owner, object data) : base(owner, data)
		{
			Dm(owner);
			dsw = "XMLVerifier";
		}

        public override void DG()
        {
            base.DG();
        }
		
		[sbx220k.IZ("Open")]
		public void t()
		{
            sbx220k.jV.p();
		}
		
		[sbx220k.IZ("Close")]
		public void h(bool l)
		{
            sbx220k.jV.p();
		}
		
		/// <summary>
		/// Verify and VerifyDetached both call s and differ only in the flag passed on to each
		/// d(index, detached) call.
		/// </summary>
		[sbx220k.IZ("Verify")]
		public void r()
		{
			s(false);
		}
		
		[sbx220k.IZ("VerifyDetached")]
		public void g()
		{
			s(true);
		}
		
		[sbx220k.IZ("Unsign")]
		public void E(int l)
		{
            sbx220k.jV.p();
		}
	}

	/// <summary>
	/// Signature item: signature type y (default 4), string H and C. Property names accepted by
	/// bYf.dx are served from a loaded object list q when present, and from the store eyo
	/// otherwise.
	/// </summary>
	[sbx220k.Ij("XMLSignature", 1803,"")]
	public class bYd : sbx220k.Gd
	{
		protected internal short y;
		protected internal short C;
		protected internal System.String H;
        protected internal bYW eyo;
		
		protected internal SBXMLSig.TElXMLObjectList q;
		
		/// <summary>
		/// A name counts as known when the base class or bYf.dx accepts it.
		/// </summary>
		protected internal override bool Do(String name)
		{
			if (!base.Do(name))
				return sbx220k.bYf.dx(name);
			else
				return true;
		}
		
		/// <summary>
		/// For bYf.dx names, a non-null q is read through bYf.Y; otherwise eyo answers.
		/// </summary>
		protected internal override String DT(String name)
		{
			if (sbx220k.bYf.dx(name))
				if (q != null)
					return sbx220k.bYf.Y(q, name);
				else
					return eyo.t(name);
			else
				return base.DT(name);
		}
		
		/// <summary>
		/// Writes for bYf.dx names always go to eyo, whether or not q is set.
		/// </summary>
		protected internal override void aQ(String name, String value)
		{
			if (sbx220k.bYf.dx(name))
				eyo.A(name, value);
			else
				base.aQ(name, value);
		}
		
		/// <summary>
		/// Resets the base class first, then restores the constructor defaults and empties eyo
		/// through its A() method.
		/// </summary>
		public override void oT()
		{
			base.oT();
			y = 4;
			C = 0;
			H = "";
			eyo.A();
			q = null;
		}
		
		/// <summary>
		/// Returns a new bYN even for a plain bYd.
		/// </summary>
		public override sbx220k.jf DP()
		{
			return new sbx220k.bYN();
		}
		
		/// <summary>
		/// Copies only y, C and H, reporting through jV.M when the source is not a bYd; eyo and q
		/// are not copied here.
		/// </summary>
		public override void aK(sbx220k.jf source)
		{
			if (!(source is sbx220k.bYd))
				sbx220k.jV.M();
			y = ((sbx220k.bYd) source).y;
			C = ((sbx220k.bYd) source).C;
			H = ((sbx220k.bYd) source).H;
			base.aK(source);
		}
		
		/// <summary>
		/// The public int value and the stored short are converted by bYf.Y on reading and by bYf.O
		/// on writing.
		/// </summary>
		public int d()
		{
			return sbx220k.bYf.Y(y);
		}
		
		public void A([sbx220k.jX("XMLSignatureType")] int value)
		{
			y = sbx220k.bYf.O(value);
		}
		
		public String p()
		{
			return H;
		}
		
		public void L(String value)
		{
			H = value;
		}
		
		public bYd() : base()
		{
			y = 4;
			C = 0;
			H = "";
			eyo = new sbx220k.bYW();
			q = null;
		}
		
		/// <summary>
		/// eyo is passed to jV.p and then set to null, q is only set to null, and then the base
		/// class disposes.
		/// </summary>
		public override void DG()
		{
            object temp = eyo;
            sbx220k.jV.p(ref temp);
            eyo = null;
			q = null;
			base.DG();
		}
		
		[sbx220k.jX("XMLSignatureType")]
		public int G
		{
			get
			{ return d(); }
			set
			{ A(value); }
		}
		
		/// <summary>
		/// Alias accessors for H through p() and L().
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public String n()
		{
			return p();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void V(String value)
		{
			L(value);
		}
	}

    /// <summary>
    /// Collection of <see cref="T:sbx220k.bYd"/> class instances.
    /// </summary>
	[sbx220k.Im("XMLSignatureList", "XMLSignature")]
	public class bYG : sbx220k.GG, System.Collections.IList
	{
		public override sbx220k.jk DF()
		{
			return new sbx220k.bYI();
		}
		
		public override sbx220k.jf DK()
		{
			return new sbx220k.bYN();
		}
		
		public sbx220k.bYd J(int index)
		{
			return (sbx220k.bYd) E(index);
		}
		
		public override void aC(sbx220k.jk source)
		{
			if (!(source is sbx220k.bYG))
				sbx220k.jV.M();
			base.aC(source);
		}
	}

	/// <summary>
	/// Signature subtype whose copy and create methods require and produce bYN, reporting through
	/// jV.M on a mismatched source.
	/// </summary>
	[sbx220k.Ij("XAdESSignature", 1804,"")]
	public class bYN : sbx220k.bYd
	{
		public override sbx220k.jf DP()
		{
			return new sbx220k.bYN();
		}
		
		public override void aK(sbx220k.jf source)
		{
			if (!(source is sbx220k.bYN))
				sbx220k.jV.M();
			base.aK(source);
		}
	}
	#pragma warning restore 1591
}
