/*
 * Encrypts XML documents and verifies or removes XML signatures, and also defines a signature
 * descriptor. For encryption, callers set inputs, keys and options through the dGf accessors and
 * the name-based settings in q, then call YL. YL checks those settings, maps the algorithm code to
 * a method and key length, and prepares key material. It then loads a fresh DOM, puts
 * EncryptedData or EncryptedKey nodes into it and writes the result to a file, a stream or fom.
 * The verifier dGm loads its document once per nesting level, counted by elx, validates each entry
 * of fph, and sends its events to emh or else to its owner.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using QH;
using QQ;
using QR;
using QU;
using SBASN1;
using SBASN1Tree;
using SBASN1Types;
using SBBaseClasses;
using SBCE;
using SBDec;
using SBEWR;
using SBEWRTypes;
using SBJOSEJWKEC;
using SBJWK;
using SBMIME;
using SBOID;
using SBOfficeCrypto;
using SBPrimitives;
using SBRandom;
using SBTimestamping;
using SBTimestampingCommon;
using SBX509;
using SBXML;
using SBXMLCore;
using SBXMLEnc;
using SBXMLReader;
using SBXMLSec;
using SBXMLSig;
using SBXMLUtils;

namespace sbx240K
{
	/// <summary>
	/// A plain holder of two ints and two strings with no behaviour of its own.
	/// </summary>
	internal sealed class dsQ
	{
		public int q;
		public int J;
		public string fod;
		public string foe;

		public dsQ()
		{
		}
	}

	/// <summary>
	/// A plain holder of two ints and two strings, like dsQ, with no behaviour of its own.
	/// </summary>
	internal sealed class dGY
	{
		public int q;
		public int J;
		public string l;
		public string v;

		public dGY()
		{
		}
	}

	/// <summary>
	/// A component that allows encrypting XML documents
	/// </summary>
	[an("XMLEncryptor", 1800, "")]
	public class dGf : zw
	{
		/// <summary>
		/// Information about component including version
		/// </summary>
		public new class iM : zw.Xd
		{
			/// <summary>
			/// Shared info instance built by the static constructor; dGf.vl returns it for every
			/// encryptor, so all instances parse and format settings through the same object.
			/// </summary>
			internal static readonly dGf.iM l;

			/// <summary>
			/// Instantinates the component info instance
			/// </summary>
			public iM()
			{
			}

			public override System.Type vf()
			{
				return typeof(dGf);
			}

			static iM()
			{
				l = new dGf.iM();
			}

			/// <summary>
			/// Factory used through the info object: it builds a dGf for the given owner and
			/// parent.
			/// </summary>
			public override object w(object owner, object parent)
			{
				return new dGf(owner, parent);
			}

			public override void vr()
			{
				base.vr();
			}

			public override void vq()
			{
				base.vq();
			}
		}

		/// <summary>
		/// Set only when the owner passed to the constructor is a dGd; the format hooks B and D
		/// fire events through it, and when it is null they apply only fox.
		/// </summary>
		protected dGd fog;

		/// <summary>
		/// Working DOM. YL creates a new one on every call and hands it to Qe.G in its finally, so
		/// no document is kept between calls.
		/// </summary>
		protected SBXMLCore.TElXMLDOMDocument C;

		/// <summary>
		/// Input file path; YL rejects having both this and foj set.
		/// </summary>
		protected string foh;

		protected string foi;

		protected System.IO.Stream foj;

		protected System.IO.Stream fok;

		/// <summary>
		/// Input bytes, read only when neither foh nor foj is used; LoadDocument wraps them in a
		/// stream via zs.X.
		/// </summary>
		protected byte[] fol;

		/// <summary>
		/// Output bytes, filled only when SaveDocument writes to its own MemoryStream because foi
		/// and fok are both unset.
		/// </summary>
		protected byte[] fom;

		protected string v;

		protected string g;

		protected bool fon;

		protected string p;

		/// <summary>
		/// Encoding argument passed to both LoadFromFile/LoadFromStream and
		/// SaveToFile/SaveToStream.
		/// </summary>
		protected string foo;

		/// <summary>
		/// External data encrypted when the data type is 2; in the other modes the DOM node found
		/// at K is encrypted instead.
		/// </summary>
		protected byte[] y;

		/// <summary>
		/// Path of the target node, resolved against the known namespaces in U; with type 2 it may
		/// be left unset, and the document element is then used.
		/// </summary>
		protected string K;

		/// <summary>
		/// Known-namespace list filled by Yj; n refers to the same object, so changes made through
		/// either field are seen by both.
		/// </summary>
		protected dsB U;

		protected dsB n;

		/// <summary>
		/// Algorithm code, 28679 by default; in YL that default maps to method 1 with a 32-byte
		/// key.
		/// </summary>
		protected int fop;

		/// <summary>
		/// Encrypted data type, kept in 0..2 by gl. YL switches it to 2 for the EncryptedKeyOnly
		/// path and restores it afterwards.
		/// </summary>
		protected short foq;

		protected bool fos;

		/// <summary>
		/// Whether the content key is itself encrypted; true by default, and an empty content key
		/// is accepted only while it is true.
		/// </summary>
		protected bool fot;

		/// <summary>
		/// Key encryption type: 0 needs the certificate in fow, 1 needs the key bytes in o.
		/// </summary>
		protected short fou;

		protected short x;

		protected short b;

		/// <summary>
		/// Content key. When it is empty, YL generates a key and stores it back here, so a caller
		/// can read it through Yd after encrypting.
		/// </summary>
		protected byte[] fov;

		protected byte[] o;

		/// <summary>
		/// Private copy of the key encryption certificate, filled by gi.
		/// </summary>
		protected ddf fow;

		/// <summary>
		/// Formatting helper used by the B and D hooks; its state is reset in ResetState and
		/// reconfigured through the XMLFormatting setting.
		/// </summary>
		protected dsL fox;

		protected string H;

		protected string S;

		protected string foy;

		protected string foz;

		protected string fpa;

		protected string m;

		protected string e;

		protected string l;

		/// <summary>
		/// Path of the element that receives the EncryptedKey, used in EncryptedKeyOnly mode and by
		/// ApplyEncryptedDataOptions.
		/// </summary>
		protected string fpb;

		/// <summary>
		/// EncryptedKeyOnly flag: when set, YL writes only an EncryptedKey element under fpb and
		/// encrypts no document content.
		/// </summary>
		protected bool fpc;

		/// <summary>
		/// Restores every setting to its default. Called from the constructor and from ve; it needs
		/// U and fox to exist already, because it calls U.Clear and fox.c.
		/// </summary>
		private void ResetState()
		{
			gi(null);
			object instance = C;
			Qe.G(ref instance);
			C = (SBXMLCore.TElXMLDOMDocument)instance;
			// C is set to null after Qe.G, so YL and vo find no live document.
			C = null;
			U.Clear();
			fox.c();
			foh = "";
			foi = "";
			foj = null;
			fok = null;
			y = Qe.u();
			K = "";
			foo = "";
			v = "";
			g = "";
			fon = true;
			p = "";
			fop = 28679;
			fos = false;
			foq = 0;
			fot = true;
			fou = 0;
			x = 0;
			b = 6;
			fov = Qe.u();
			o = Qe.u();
			H = "";
			S = "";
			foy = "";
			foz = "";
			fpa = "";
			m = "";
			e = "xenc";
			l = "ds";
			fpb = "";
			fpc = false;
		}

		/// <summary>
		/// Text formatting hook. fox adjusts the text first; if an owner is present, the text is
		/// split into an array with Qe.vN, passed to FireFormatText, and joined back with Qe.va, so
		/// handler edits to the array end up in the ref text.
		/// </summary>
		protected void B(object sender, ref string text, short textType, int level, string path)
		{
			fox.B(ref text, textType, level, path);
			if (fog != null)
			{
				string[] values;
				values = Qe.vN(text);
				fog.FireFormatText(values, textType, level, path);
				text = Qe.va(values);
			}
		}

		/// <summary>
		/// Element whitespace hook. fox adjusts both whitespace strings, then the owner's handler
		/// may edit them in array form. For top-level elements the start whitespace may also be
		/// written into the output tree.
		/// </summary>
		protected void D(object sender, SBXMLCore.TElXMLDOMElement element, int level, string path, ref string startWhitespace, ref string endWhitespace)
		{
			fox.U(element, level, path, ref startWhitespace, ref endWhitespace);
			if (fog != null)
			{
				string[] startValues;
				string[] endValues;
				startValues = Qe.vN(startWhitespace);
				endValues = Qe.vN(endWhitespace);
				fog.FireFormatElement(startValues, endValues, level, path, dsK.pD(element));
				startWhitespace = Qe.va(startValues);
				endWhitespace = Qe.va(endValues);
			}
			bool needsText;
			// Only level 1 with a non-empty start whitespace qualifies; a null string counts as
			// length 0.
			if (level == 1)
			{
				string text;
				int textLength;
				text = startWhitespace;
				if (text != null) textLength = text.Length; else textLength = 0;
				needsText = textLength > 0;
			}
			else needsText = false;
			// When fox.F allows it, with foq == 2 passed as its argument, the whitespace goes into
			// the document itself if fox.P() is not an element. Otherwise it goes before the last
			// child when that child is a text node whose value passes Qe.W, and in any other case
			// at the end of the element.
			if (!needsText ? false : fox.F(foq == 2))
				if (!(fox.P() is SBXMLCore.TElXMLDOMElement))
					element.OwnerDocument.AppendChild(element.OwnerDocument.CreateTextNode(startWhitespace));
				else if (!(zs.dB(fox.P().LastChild) && fox.P().LastChild.NodeType == 3) ? false : Qe.W(Qe.b(fox.P().LastChild.NodeValue)))
					SBXMLUtils.__Global.InsertTextBeforeXMLElement(startWhitespace, (SBXMLCore.TElXMLDOMElement)fox.P(), fox.P().LastChild);
				else SBXMLUtils.__Global.AddTextToXMLElement(startWhitespace, (SBXMLCore.TElXMLDOMElement)fox.P());
		}

		public string E()
		{
			return foh;
		}

		public void gK(string value)
		{
			foh = value;
		}

		public string N()
		{
			return foi;
		}

		public void gH(string value)
		{
			foi = value;
		}

		public System.IO.Stream L()
		{
			return foj;
		}

		public void gS(System.IO.Stream value)
		{
			foj = value;
		}

		public System.IO.Stream G()
		{
			return fok;
		}

		public void go(System.IO.Stream value)
		{
			fok = value;
		}

		public byte[] u()
		{
			return fol;
		}

		public void gn(byte[] value)
		{
			// Input bytes are stored through Qe.WM, not by keeping the reference directly.
			fol = Qe.WM(value);
		}

		public byte[] R()
		{
			return fom;
		}

		public byte[] O()
		{
			return y;
		}

		public void gU(byte[] value)
		{
			y = QX.J(value);
		}

		public string Q()
		{
			return foo;
		}

		public void gm(string value)
		{
			foo = value;
		}

		public string h()
		{
			return K;
		}

		public void ge(string value)
		{
			K = value;
		}

		/// <summary>
		/// Returns the stored type, with any value outside 0..2 reported as 0.
		/// </summary>
		public int J()
		{
			switch (foq)
			{
				case 0:
					return 0;
				case 1:
					return 1;
				case 2:
					return 2;
				default:
					return 0;
			}
		}

		/// <summary>
		/// Clamps out-of-range input: for example, 5 stores 0 rather than failing.
		/// </summary>
		public void gl([az("XMLEncryptedDataType")] int value)
		{
			switch (value)
			{
				case 0:
					foq = 0;
					break;
				case 1:
					foq = 1;
					break;
				case 2:
					foq = 2;
					break;
				default:
					foq = 0;
					break;
			}
		}

		public string W()
		{
			// Algorithm code is exposed as a string through dda.LJ and parsed back by dda.LX in
			// gf.
			return dda.LJ(fop);
		}

		public void gf(string value)
		{
			fop = dda.LX(value);
		}

		public bool X()
		{
			return fos;
		}

		public void gr(bool value)
		{
			fos = value;
		}

		public bool k()
		{
			return fot;
		}

		public void gq(bool value)
		{
			fot = value;
		}

		/// <summary>
		/// Same clamping as J, but over 0..1.
		/// </summary>
		public int V()
		{
			switch (fou)
			{
				case 0:
					return 0;
				case 1:
					return 1;
				default:
					return 0;
			}
		}

		public void gw([az("XMLKeyEncryptionType")] int value)
		{
			switch (value)
			{
				case 0:
					fou = 0;
					break;
				case 1:
					fou = 1;
					break;
				default:
					fou = 0;
					break;
			}
		}

		public int s()
		{
			switch (x)
			{
				case 0:
					return 0;
				case 1:
					return 1;
				default:
					return 0;
			}
		}

		public void gB([az("XMLKeyTransportMethod")] int value)
		{
			switch (value)
			{
				case 0:
					x = 0;
					break;
				case 1:
					x = 1;
					break;
				default:
					x = 0;
					break;
			}
		}

		public string Z()
		{
			return dsK.gK(b);
		}

		/// <summary>
		/// Key wrap method is stored as a short through dsK.gH and read back through dsK.gK.
		/// </summary>
		public void ga(string value)
		{
			b = dsK.gH(value);
		}

		public byte[] Yd()
		{
			return fov;
		}

		public void gj(byte[] value)
		{
			fov = QX.J(value);
		}

		public ddf YE()
		{
			return fow;
		}

		/// <summary>
		/// Passing the current reference returns at once. Otherwise the old copy goes through Qe.G,
		/// and for a value that passes zs.dB, its fL() data is cloned into a new ddf, so the
		/// component keeps its own object instead of the caller's.
		/// </summary>
		public void gi(ddf value)
		{
			if ((object)value == (object)fow) return;
			object instance = fow;
			Qe.G(ref instance);
			fow = (ddf)instance;
			if (zs.dB(value))
			{
				fow = new ddf();
				value.fL().Clone(fow.fL(), true);
			}
		}

		public byte[] YN()
		{
			return o;
		}

		public void gx(byte[] value)
		{
			o = QX.J(value);
		}

		/// <summary>
		/// Reads named settings, matched with Qe.d and formatted through the shared info object;
		/// unknown names go to the base class.
		/// </summary>
		protected override string Yi(string name)
		{
			if (Qe.d(name, "KeyName"))
				return vl().vo(v);
			else if (Qe.d(name, "MimeType"))
				return vl().vo(g);
			else if (Qe.d(name, "EncryptedDataID"))
				return vl().vo(H);
			else if (Qe.d(name, "EncryptedKeyID"))
				return vl().vo(S);
			else if (Qe.d(name, "KeyInfoID"))
				return vl().vo(foy);
			else if (Qe.d(name, "EncryptedKeyInfoID"))
				return vl().vo(foz);
			else if (Qe.d(name, "KeyInfoCustomXML"))
				return vl().vo(fpa);
			else if (Qe.d(name, "EncryptedKeyInfoCustomXML"))
				return vl().vo(m);
			else if (Qe.d(name, "EncryptionPrefix"))
				return vl().vo(e);
			else if (Qe.d(name, "SignaturePrefix"))
				return vl().vo(l);
			else if (Qe.d(name, "EncryptedKeyXMLElement"))
				return vl().vo(fpb);
			else if (Qe.d(name, "EncryptedKeyOnly"))
				return vl().vo(fpc);
			else if (Qe.d(name, "WriteBOM"))
				return vl().vo(fon);
			else if (Qe.d(name, "XMLFormatting"))
				return vl().vo(fox.G());
			else if (Qe.d(name, "TempPath"))
				return vl().vo(p);
			else return base.Yi(name);
		}

		/// <summary>
		/// Writes named settings. EncryptedKeyOnly and WriteBOM are parsed as booleans,
		/// XMLFormatting is handed to fox, and unknown names go to the base class.
		/// </summary>
		protected override void q(string name, string value)
		{
			if (Qe.d(name, "KeyName"))
				v = vl().E(value);
			else if (Qe.d(name, "MimeType"))
				g = vl().E(value);
			else if (Qe.d(name, "EncryptedDataID"))
				H = vl().E(value);
			else if (Qe.d(name, "EncryptedKeyID"))
				S = vl().E(value);
			else if (Qe.d(name, "KeyInfoID"))
				foy = vl().E(value);
			else if (Qe.d(name, "EncryptedKeyInfoID"))
				foz = vl().E(value);
			else if (Qe.d(name, "KeyInfoCustomXML"))
				fpa = vl().E(value);
			else if (Qe.d(name, "EncryptedKeyInfoCustomXML"))
				m = vl().E(value);
			else if (Qe.d(name, "EncryptionPrefix"))
				e = vl().E(value);
			else if (Qe.d(name, "SignaturePrefix"))
				l = vl().E(value);
			else if (Qe.d(name, "EncryptedKeyXMLElement"))
				fpb = vl().E(value);
			else if (Qe.d(name, "EncryptedKeyOnly"))
				fpc = vl().V(value);
			else if (Qe.d(name, "WriteBOM"))
				fon = vl().V(value);
			else if (Qe.d(name, "XMLFormatting"))
				fox.L(vl().E(value));
			else if (Qe.d(name, "TempPath"))
				p = vl().E(value);
			else base.q(name, value);
		}

		protected override void ve()
		{
			base.ve();
			ResetState();
		}

		/// <summary>
		/// Initializes a new instance of TElXMLEncryptor
		/// </summary>
		public dGf(object owner, object parent)
			: base(owner, parent)
		{
			// Keeps the owner for events only if it is a dGd. U and fox are created before
			// ResetState because ResetState uses both, and fow starts as null so gi(null) has
			// nothing to copy.
			if (owner is dGd)
				fog = (dGd)owner;
			fow = null;
			U = new dsB();
			n = U;
			C = null;
			fox = new dsL();
			ResetState();
			// Called once per constructed instance.
			ddO.gz().gt();
		}

		/// <summary>
		/// Hands the document, namespace list, certificate copy and formatter to Qe.G before the
		/// base cleanup.
		/// </summary>
		public override void vo()
		{
			object instance = C;
			Qe.G(ref instance);
			C = (SBXMLCore.TElXMLDOMDocument)instance;
			instance = U;
			Qe.G(ref instance);
			U = (dsB)instance;
			instance = fow;
			Qe.G(ref instance);
			fow = (ddf)instance;
			instance = fox;
			Qe.G(ref instance);
			fox = (dsL)instance;
			base.vo();
		}

		/// <summary>
		/// Adds a new known namespace
		/// </summary>
		[aJ("AddKnownNamespace")]
		public void Yj(string prefix, string uri)
		{
			dsw knownNamespace;
			knownNamespace = new dsw(prefix, uri);
			U.df(knownNamespace);
		}

		/// <summary>
		/// Encrypt
		/// </summary>
		[aJ("Encrypt")]
		public void YL()
		{
			// Any document left in C is passed to Qe.G before the checks start.
			object instance = C;
			Qe.G(ref instance);
			C = (SBXMLCore.TElXMLDOMDocument)instance;
			// Input is only checked when the data type is not 2 or a target path K is set; with
			// type 2 (external) and no path the load step may skip loading. When checked, one of
			// file, stream or byte array must be supplied (exactly one of file and stream).
			if (foq == 2 ? !Qe.W(K) : true)
			{
				bool noInput;
				// Fails only when the Qe.W test holds for foh, foj is null and fol has length 0
				// (null counts as 0).
				if (!Qe.W(foh) ? false : foj == null)
				{
					byte[] inputBytes;
					int inputLength;
					inputBytes = fol;
					if (inputBytes != null) inputLength = inputBytes.Length; else inputLength = 0;
					noInput = inputLength == 0;
				}
				else noInput = false;
				if (noInput) Qe.y(1048578, "Neither input filename nor an input stream have been provided");
				if (Qe.W(foh) ? false : !(foj == null)) Qe.y(1048578, "Either input filename or input stream should be specified, but not both");
			}
			// The existence check runs only when the Qe.W test on foh is false, so stream and byte
			// input skip it.
			if (Qe.W(foh) ? false : !System.IO.File.Exists(foh)) Qe.y(39845889, "The input file does not exist");
			if (Qe.W(foi) ? false : !(fok == null)) Qe.y(1048578, "Either output filename or output stream should be specified, but not both");
			// EncryptedKeyOnly cannot be combined with data type 2.
			if (!fpc ? false : foq == 2) Qe.y(1048578, "Either input filename or input stream should be specified, but not both");
			short method;
			int keyLength;
			method = 0;
			keyLength = 0;
			// Maps the algorithm code to a method and a key length in bytes. For example, 28678
			// gives method 1 with 24 bytes, and 28674 gives method 3 with 8 bytes. Any other code
			// is passed to Qe.y with the unsupported-algorithm message.
			switch (fop)
			{
				case 28673:
					method = 4;
					keyLength = 16;
					break;
				case 28674:
					method = 3;
					keyLength = 8;
					break;
				case 28675:
					method = 0;
					keyLength = 24;
					break;
				case 28677:
					method = 1;
					keyLength = 16;
					break;
				case 28678:
					method = 1;
					keyLength = 24;
					break;
				case 28679:
					method = 1;
					keyLength = 32;
					break;
				case 28697:
					method = 2;
					keyLength = 16;
					break;
				case 28698:
					method = 2;
					keyLength = 24;
					break;
				case 28699:
					method = 2;
					keyLength = 32;
					break;
				case 28704:
					method = 5;
					keyLength = 16;
					break;
				default:
					Qe.y(1048578, "Unsupported encryption algorithm");
					break;
			}
			int ivLength;
			// The IV is 8 bytes for methods 0 and 3 and 16 bytes otherwise: 28675 gives 8, 28697
			// gives 16.
			if (method != 0 ? method == 3 : true) ivLength = 8; else ivLength = 16;
			byte[] currentKey;
			int currentKeyLength;
			currentKey = fov;
			if (currentKey != null) currentKeyLength = currentKey.Length; else currentKeyLength = 0;
			// Only a key that was supplied is checked. Method 4 accepts any length up to 32 bytes,
			// and every other method needs exactly keyLength bytes, so a 16-byte key with 28679
			// fails.
			if (currentKeyLength == 0)
			{
				if (!fot) Qe.y(1048578, "No encryption key provided");
			}
			else if (method == 4)
			{
				byte[] streamKey;
				int streamKeyLength;
				streamKey = fov;
				if (streamKey != null) streamKeyLength = streamKey.Length; else streamKeyLength = 0;
				if (streamKeyLength > 32) Qe.y(1048578, "Encryption key has invalid length, or invalid encryption method is used");
			}
			else
			{
				byte[] blockKey;
				int blockKeyLength;
				blockKey = fov;
				if (blockKey != null) blockKeyLength = blockKey.Length; else blockKeyLength = 0;
				if (blockKeyLength != keyLength) Qe.y(1048578, "Encryption key has invalid length, or invalid encryption method is used");
			}
			// GCM is only available on top of method 1, which becomes method 6. The length check
			// above has already used method 1's length.
			if (fos) if (method == 1) method = 6; else Qe.y(1048578, "The chosen encryption method does not support GCM");
			// Checks the key encryption key before any object is created: a certificate for type
			// 0, non-empty bytes in o for type 1.
			if (fot)
				if (fou == 0) { if (!zs.dB(fow)) Qe.y(1048578, "No key encryption certificate has been provided"); }
				else
				{
					byte[] keyEncryptionKey;
					int keyEncryptionKeyLength;
					keyEncryptionKey = o;
					if (keyEncryptionKey != null) keyEncryptionKeyLength = keyEncryptionKey.Length; else keyEncryptionKeyLength = 0;
					if (keyEncryptionKeyLength == 0) Qe.y(1048578, "Key encryption key is empty");
				}
			fom = Qe.u();
			// foq is saved because the EncryptedKeyOnly path overwrites it with 2; the finally
			// block puts it back.
			short savedDataType = foq;
			SBXMLSec.TElXMLKeyInfoSymmetricData keyEncryptionKeyData;
			keyEncryptionKeyData = null;
			SBXMLSec.TElXMLKeyInfoX509Data certificateData;
			certificateData = null;
			C = new SBXMLCore.TElXMLDOMDocument();
			SBXMLSec.TElXMLKeyInfoSymmetricData keyData;
			keyData = new SBXMLSec.TElXMLKeyInfoSymmetricData(true);
			SBXMLEnc.TElXMLEncryptor encryptor;
			encryptor = new SBXMLEnc.TElXMLEncryptor((System.ComponentModel.Component)null);
			try
			{
				encryptor.EncryptionMethod = method;
				encryptor.EncryptKey = fot;
				encryptor.KeyName = v;
				encryptor.EncryptedDataType = foq;
				byte[] providedKey;
				int providedKeyLength;
				providedKey = fov;
				if (providedKey != null) providedKeyLength = providedKey.Length; else providedKeyLength = 0;
				// A missing key is generated at keyLength*8 bits, for example 32*8 = 256, and
				// stored in fov. A fresh IV of ivLength*8 bits, for example 16*8 = 128, is made on
				// every call.
				if (providedKeyLength == 0)
				{
					keyData.Key.Generate(keyLength * 8);
					fov = keyData.Key.Key;
				}
				else keyData.Key.Key = fov;
				keyData.Key.GenerateIV(ivLength * 8);
				encryptor.KeyData = keyData;
				if (fot)
				{
					encryptor.KeyEncryptionType = fou;
					encryptor.KeyTransportMethod = x;
					encryptor.KeyWrapMethod = b;
					if (fou == 0)
					{
						// The certificate is cloned again into a new certificate object owned by
						// certificateData, which the finally block releases.
						certificateData = new SBXMLSec.TElXMLKeyInfoX509Data(true);
						certificateData.Certificate = new SBX509.TElX509Certificate((SBBaseClasses.TSBComponentBase)null);
						fow.fL().Clone(certificateData.Certificate, true);
						encryptor.KeyEncryptionKeyData = certificateData;
					}
					else
					{
						keyEncryptionKeyData = new SBXMLSec.TElXMLKeyInfoSymmetricData(true);
						keyEncryptionKeyData.Key.Key = o;
						encryptor.KeyEncryptionKeyData = keyEncryptionKeyData;
					}
				}
				encryptor.OnFormatText += B;
				encryptor.OnFormatElement += D;
				bool loadDocument;
				// The document is loaded if the type is not 2, if K is set, if foh fails the Qe.W
				// test or if foj is set; otherwise only when fol is non-empty. With type 2, no K
				// and no input at all, C stays an empty new document.
				if (!(!(foq == 2 ? !Qe.W(K) : true) ? !Qe.W(foh) : true) ? !(foj == null) : true) loadDocument = true;
				else
				{
					byte[] sourceBytes;
					int sourceLength;
					sourceBytes = fol;
					if (sourceBytes != null) sourceLength = sourceBytes.Length; else sourceLength = 0;
					loadDocument = !(sourceLength == 0);
				}
				if (loadDocument) LoadDocument();
				try
				{
					SBXMLCore.TElXMLDOMNode target;
					SBXMLSec.TElXMLFormatter formatter;
					SBXMLCore.TElXMLDOMElement element;
					// EncryptedKeyOnly path. An empty array is encrypted as type 2 so only the key
					// structure is produced, and that EncryptedKey is appended under the fpb
					// element through a formatter.
					if (fpc)
					{
						if (!fot) Qe.y(1048578, "Encryption key has invalid length, or invalid encryption method is used");
						target = dsK.X(C, fpb, U);
						if (!zs.dB(target)) Qe.y(39845896, "XML element not found: " + fpb);
						fox.E(target, null);
						foq = 2;
						encryptor.EncryptedDataType = 2;
						encryptor.Encrypt(SBUtils.__Global.EmptyArray());
						SetupEncryptedData(encryptor.EncryptedData);
						formatter = new SBXMLSec.TElXMLFormatter();
						formatter.OnFormatText = B;
						formatter.OnFormatElement = D;
						try
						{
							element = SBXMLCore.TElXMLCustomFormatter.AppendElement(formatter, (SBXMLCore.TElXMLDOMElement)null, encryptor.EncryptedData.EncryptedKey, C);
							// Namespace prefixes for xmlenc and xmldsig are added to the new
							// element, and the custom XML in m is applied only when m is
							// non-empty.
							SBXMLUtils.__Global.AddPrefixes(element, encryptor.EncryptedData.EncryptionPrefix, "http://www.w3.org/2001/04/xmlenc#");
							SBXMLUtils.__Global.AddPrefixes(element, encryptor.EncryptedData.SignaturePrefix, "http://www.w3.org/2000/09/xmldsig#");
							if (!Qe.W(m)) dsK.L(element, m);
						}
						finally
						{
							instance = formatter;
							Qe.G(ref instance);
							formatter = (SBXMLSec.TElXMLFormatter)instance;
						}
						bool insertBeforeText;
						// If the target's last child is a text node whose value has length 0 after
						// Qe.b, the new element goes before that node; otherwise it is appended.
						if (!zs.dB(target.LastChild) ? false : target.LastChild.NodeType == 3)
						{
							string lastText;
							int lastTextLength;
							lastText = Qe.b(target.LastChild.NodeValue);
							if (lastText != null) lastTextLength = lastText.Length; else lastTextLength = 0;
							insertBeforeText = lastTextLength == 0;
						}
						else insertBeforeText = false;
						if (insertBeforeText) target.InsertBefore(element, target.LastChild);
						else target.AppendChild(element);
					}
					else if (encryptor.EncryptedDataType == 2)
					{
						if (!Qe.W(K))
						{
							target = dsK.X(C, K, U);
							if (!zs.dB(target)) Qe.y(39845896, "XML element not found: " + K);
						}
						else target = C.DocumentElement;
						fox.E(target, null);
						encryptor.MimeType = g;
						encryptor.Encrypt(y);
						SetupEncryptedData(encryptor.EncryptedData);
						element = encryptor.Save(C);
						ApplyEncryptedDataOptions(encryptor.EncryptedData);
						if (!zs.dB(target)) C.AppendChild(element);
						else
						{
							bool insertBeforeText;
							if (!zs.dB(target.LastChild) ? false : target.LastChild.NodeType == 3)
							{
								string lastText;
								int lastTextLength;
								lastText = Qe.b(target.LastChild.NodeValue);
								if (lastText != null) lastTextLength = lastText.Length; else lastTextLength = 0;
								insertBeforeText = lastTextLength == 0;
							}
							else insertBeforeText = false;
							if (insertBeforeText) target.InsertBefore(element, target.LastChild);
							else target.AppendChild(element);
						}
					}
					else
					{
						// Type 0 replaces the whole target element, so the formatter is told about
						// its parent and its position. Type 1 resolves any node with dsK.i and
						// encrypts only its content.
						if (encryptor.EncryptedDataType == 0)
						{
							target = dsK.X(C, K, U);
							if (!zs.dB(target)) Qe.y(39845896, "XML element not found: " + K);
							fox.E(target.ParentNode, target);
						}
						else
						{
							target = dsK.i(C, K, U);
							if (!zs.dB(target)) Qe.y(39845896, "XML node not found: " + K);
							fox.E(target, null);
						}
						encryptor.Encrypt(target);
						SetupEncryptedData(encryptor.EncryptedData);
						element = encryptor.Save(C);
						ApplyEncryptedDataOptions(encryptor.EncryptedData);
						// For type 1 on an element, all children are removed and the EncryptedData
						// element becomes its only child; a non-element node is replaced outright.
						if (encryptor.EncryptedDataType == 0)
							target.ParentNode.ReplaceChild(element, target);
						else if (target is SBXMLCore.TElXMLDOMElement)
						{
							while (zs.dB(target.LastChild))
							{
								target.RemoveChild(target.LastChild);
							}
							target.AppendChild(element);
						}
						else target.ParentNode.ReplaceChild(element, target);
					}
				}
				catch (Qr) { throw; }
				catch (System.Exception ex)
				{
					// Qr exceptions pass through unchanged; any other exception goes to zs.u with
					// this message.
					zs.u(ex, "Failed to encrypt data");
				}
				// Saving runs inside the outer try, before the finally below releases C.
				SaveDocument();
			}
			finally
			{
				// Runs on success and on failure: restores the data type and passes every helper
				// object and the document to Qe.G.
				foq = savedDataType;
				instance = keyData;
				Qe.G(ref instance);
				keyData = (SBXMLSec.TElXMLKeyInfoSymmetricData)instance;
				instance = keyEncryptionKeyData;
				Qe.G(ref instance);
				keyEncryptionKeyData = (SBXMLSec.TElXMLKeyInfoSymmetricData)instance;
				instance = certificateData;
				Qe.G(ref instance);
				certificateData = (SBXMLSec.TElXMLKeyInfoX509Data)instance;
				instance = encryptor;
				Qe.G(ref instance);
				encryptor = (SBXMLEnc.TElXMLEncryptor)instance;
				instance = C;
				Qe.G(ref instance);
				C = (SBXMLCore.TElXMLDOMDocument)instance;
			}
		}

		/// <summary>
		/// Defines the kind of data stored in the EncryptedData structure
		/// </summary>
		[az("XMLEncryptedDataType")]
		public int Y
		{
			get
			{
				return J();
			}
			set
			{
				gl(value);
			}
		}

		/// <summary>
		/// Specifies the type of the key encryption key used to encrypt the content key
		/// </summary>
		[az("XMLKeyEncryptionType")]
		public int r_
		{
			get
			{
				return V();
			}
			set
			{
				gw(value);
			}
		}

		/// <summary>
		/// Specifies the method of the content key transport
		/// </summary>
		[az("XMLKeyTransportMethod")]
		public int f
		{
			get
			{
				return s();
			}
			set
			{
				gB(value);
			}
		}

		public override Xe vl()
		{
			return dGf.iM.l;
		}

		/// <summary>
		/// Fires the before and after hooks around loading. A file path takes priority, then foj,
		/// then a stream built from fol. Only a stream created here is released; the caller's foj
		/// is left as it is.
		/// </summary>
		private void LoadDocument()
		{
			try
			{
				J(0, "XMLEncryptor.BeforeOpenDocument.XMLDocument", C);
				if (!Qe.W(foh)) C.LoadFromFile(foh, foo, true);
				else
				{
					System.IO.Stream source;
					if (foj == null) source = zs.X(fol);
					else source = foj;
					try { C.LoadFromStream(source, foo, true); }
					finally
					{
						if ((object)source != (object)foj)
						{
							object instance;
							instance = source;
							Qe.G(ref instance);
							source = (System.IO.Stream)instance;
						}
					}
				}
				J(0, "XMLEncryptor.AfterLoadDocument.XMLDocument", C);
			}
			catch (System.Exception ex)
			{
				zs.u(ex, "Failed to load the file");
			}
		}

		/// <summary>
		/// Applies the WriteBOM setting and then saves to foi, to fok, or to a new MemoryStream
		/// whose bytes are copied into fom. As with loading, only the stream created here is
		/// released, so fok is left to the caller.
		/// </summary>
		private void SaveDocument()
		{
			try
			{
				J(0, "XMLEncryptor.BeforeSaveDocument.XMLDocument", C);
				C.WriteBOM = fon;
				if (!Qe.W(foi)) C.SaveToFile(foi, 0, foo);
				else
				{
					System.IO.Stream destination;
					if (fok == null) destination = new System.IO.MemoryStream();
					else destination = fok;
					try
					{
						C.SaveToStream(destination, 0, foo);
						if (fok == null) fom = zs.O(destination);
					}
					finally
					{
						if ((object)destination != (object)fok)
						{
							object instance;
							instance = destination;
							Qe.G(ref instance);
							destination = (System.IO.Stream)instance;
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				zs.u(ex, "Failed to save the file");
			}
		}

		/// <summary>
		/// Prefixes are always set from e and l through dsK.pp. Each ID is copied only when its
		/// field fails the Qe.W test; otherwise the data object keeps its own ID.
		/// </summary>
		private void SetupEncryptedData(SBXMLEnc.TElXMLEncryptedData data)
		{
			data.EncryptionPrefix = dsK.pp(e);
			data.SignaturePrefix = dsK.pp(l);
			if (!Qe.W(H)) data.ID = H;
			if (!Qe.W(S)) data.EncryptedKey.ID = S;
			if (!Qe.W(foy)) data.KeyInfo.ID = foy;
			if (!Qe.W(foz)) data.EncryptedKey.KeyInfo.ID = foz;
		}

		/// <summary>
		/// Must run after Save, because it works on the XML elements that Save created. The
		/// EncryptedKey element is detached from its current parent and moved under the fpb
		/// element, and then the custom XML is applied to both elements.
		/// </summary>
		private void ApplyEncryptedDataOptions(SBXMLEnc.TElXMLEncryptedData data)
		{
			if (Qe.W(fpb) ? false : zs.dB(data.EncryptedKey.XMLElement))
			{
				SBXMLCore.TElXMLDOMNode parent;
				parent = dsK.X(C, fpb, U);
				if (!zs.dB(parent)) Qe.y(39845896, "XML element not found: " + fpb);
				parent.AppendChild(data.EncryptedKey.XMLElement.ParentNode.DetachChild(data.EncryptedKey.XMLElement));
			}
			if (!zs.dB(data.XMLElement) ? false : !Qe.W(fpa)) dsK.L(data.XMLElement, fpa);
			if (!zs.dB(data.EncryptedKey.XMLElement) ? false : !Qe.W(m)) dsK.L(data.EncryptedKey.XMLElement, m);
		}
	}

	/// <summary>
	/// A component that allows verifying XML Signatures
	/// </summary>
	[an("XMLVerifier", 1796, "")]
	public class dGm : dGu
	{
		/// <summary>
		/// Information about component including version
		/// </summary>
		public new class iu : dGu.iz
		{
			/// <summary>
			/// Shared info instance returned by dGm.vl for every verifier.
			/// </summary>
			internal static readonly dGm.iu l;

			/// <summary>
			/// Instantinates the component info instance
			/// </summary>
			public iu()
			{
			}

			[SpecialName]
			public override System.Type vf()
			{
				return typeof(dGm);
			}

			static iu()
			{
				l = new dGm.iu();
			}

			public override object w(object owner, object parent)
			{
				return new dGm(owner, parent);
			}
		}

		/// <summary>
		/// Owner kept for event fallback when it is a dGH; the event methods use it only when emh
		/// is null.
		/// </summary>
		protected dGH fpd;

		private void ResetState()
		{
		}

		/// <summary>
		/// Virtual so a derived class can capture a different owner type; the constructor calls it
		/// before ResetState.
		/// </summary>
		protected virtual void gv(object owner)
		{
			if (owner is dGH)
				fpd = (dGH)owner;
		}

		/// <summary>
		/// Loads and processes the document only at the outermost level (elx == 0); nested calls
		/// reuse the open document. elx is raised before validation and lowered in the finally
		/// block, so W sees the correct depth.
		/// </summary>
		protected void gH(bool detached)
		{
			epe = false;
			if (elx == 0)
			{
				u();
				try
				{
					((dGu)this).P();
					E();
				}
				catch (Qr) { throw; }
				catch (System.Exception ex)
				{
					zs.u(ex, "Failed to load the file");
				}
			}
			elx++;
			try
			{
				// epe records whether any entries exist. The loop uses lastIndex + 1 as an
				// exclusive bound: a count of 3 visits 0, 1 and 2, and a count of 0 skips the
				// loop.
				epe = fph.Count > 0;
				int lastIndex;
				int index;
				lastIndex = fph.Count - 1;
				index = 0;
				if (index <= lastIndex)
				{
					lastIndex++;
					do
					{
						s(index, detached);
						index++;
					}
					while (index != lastIndex);
				}
				// When epm has entries, the last one becomes epq and its pK() value is passed to
				// YS with 131072.
				if (epm.Count > 0)
				{
					epq = epm.vo(epm.Count - 1);
					gK();
					YS(epq.pK(), 131072);
				}
			}
			finally
			{
				elx--;
				((vn)this).W();
				// fpk is reassigned unless the Qe.W test holds for f and fpj fails zs.dB.
				if (Qe.W(f) ? zs.dB(fpj) : true)
					fpk = Qe.u();
			}
		}

		/// <summary>
		/// Every event below goes first to emh, cast to dGr for the signature-specific events, and
		/// otherwise to fpd; with neither set, the event is dropped.
		/// </summary>
		protected override void gK(bool[] cancel)
		{
			if (emh != null)
				((dGr)emh).FireDocumentLoaded(cancel);
			else if (fpd != null)
				fpd.FireDocumentLoaded(cancel);
		}

		protected override void U(int referenceIndex, string id, string uri, string referenceType, bool digestValid)
		{
			if (emh != null)
				((dGr)emh).FireReferenceValidated(referenceIndex, id, uri, referenceType, digestValid);
			else if (fpd != null)
				fpd.FireReferenceValidated(referenceIndex, id, uri, referenceType, digestValid);
		}

		protected override void C(int index, string label, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain)
		{
			if (emh != null)
				((dGr)emh).FireSignatureFound(index, label, issuerRDN, serialNumber, subjectKeyID, certFound, validateSignature, validateChain);
			else if (fpd != null)
				fpd.FireSignatureFound(index, label, issuerRDN, serialNumber, subjectKeyID, certFound, validateSignature, validateChain);
		}

		protected override void v(int index, string label, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, int validationResult, bool[] abort)
		{
			if (emh != null)
				((dGr)emh).FireSignatureValidated(index, label, issuerRDN, serialNumber, subjectKeyID, validationResult, abort);
			else if (fpd != null)
				fpd.FireSignatureValidated(index, label, issuerRDN, serialNumber, subjectKeyID, validationResult, abort);
		}

		protected override void Yj(int referenceIndex, string uri)
		{
			if (emh != null)
				((dGr)emh).FireResolveReference(referenceIndex, uri);
			else if (fpd != null)
				fpd.FireResolveReference(referenceIndex, uri);
		}

		/// <summary>
		/// Notification and error events call emh directly without a cast.
		/// </summary>
		protected override void Yn(string eventId, string eventParam)
		{
			if (emh != null)
				emh.FireNotification(eventId, eventParam);
			else if (fpd != null)
				fpd.FireNotification(eventId, eventParam);
		}

		protected override void YU(int errorCode, string description)
		{
			if (emh != null)
				emh.FireError(errorCode, description);
			else if (fpd != null)
				fpd.FireError(errorCode, description);
		}

		/// <summary>
		/// Adds the SignatureCompliance setting, read through k(); other names go to the base
		/// class.
		/// </summary>
		protected override string Yi(string name)
		{
			if (Qe.d(name, "SignatureCompliance"))
				return vl().vo(k());
			else return base.Yi(name);
		}

		protected override void ve()
		{
			base.ve();
			ResetState();
		}

		/// <summary>
		/// Initializes a new instance of TElXMLVerifer
		/// </summary>
		public dGm(object owner, object parent)
			: base(owner, parent)
		{
			// emi and epf are set after gv so the base class picks up this component's name and
			// flag.
			gv(owner);
			emi = "XMLVerifier";
			epf = true;
			ResetState();
		}

		/// <summary>
		/// Opens a file or stream for verification and processes signatures
		/// </summary>
		[aJ("Open")]
		public void P()
		{
			// Open delegates to s(); Close below delegates to W with the caller's choice of
			// saving.
			s();
		}

		/// <summary>
		/// Closes a stream or the signed file if one has been opened with Open before.
		/// </summary>
		[aJ("Close")]
		public void gS(bool saveChanges)
		{
			W(saveChanges);
		}

		/// <summary>
		/// Verifies all signatures in the signed document
		/// </summary>
		[aJ("Verify")]
		public void M()
		{
			try
			{
				// false selects enveloped verification; VerifyDetached passes true into the same
				// routine.
				gH(false);
			}
			catch (Qr) { throw; }
			catch (System.Exception ex)
			{
				zs.u(ex, "Failed to verify data");
			}
		}

		/// <summary>
		/// Verify a detached signature
		/// </summary>
		[aJ("VerifyDetached")]
		public void L()
		{
			try
			{
				gH(true);
			}
			catch (Qr) { throw; }
			catch (System.Exception ex)
			{
				zs.u(ex, "Failed to verify data");
			}
		}

		/// <summary>
		/// Removes the specified signature from the document.
		/// </summary>
		/// <param name="signatureId">
		/// The id of the signature
		/// </param>
		[aJ("Unsign")]
		public void go(string signatureId)
		{
			// emo is reassigned before the document is opened.
			emo = Qe.u();
			try
			{
				bool saveChanges;
				saveChanges = false;
				s();
				SBXMLSig.TElXMLVerifier verifier = null;
				try
				{
					int index;
					// The signature ID is resolved to an index in epm. An index below -1, or one
					// at or past fph.Count, is passed to Qe.X.
					index = epm.vn(vJ.J(signatureId));
					if (index < 0) vJ.h();
					if (index >= -1 ? index >= fph.Count : true) Qe.X("Failed to load signature data");
					if (!(index < 0))
					{
						verifier = fph[index] as SBXMLSig.TElXMLVerifier;
						verifier.RemoveSignature();
					}
					else
					{
						// Index -1 removes every signature, from the last to the first: a count of
						// 3 visits 2, 1 and 0.
						int bound;
						int current;
						bound = 0;
						current = fph.Count - 1;
						if (current >= bound)
						{
							bound--;
							do
							{
								verifier = fph[current] as SBXMLSig.TElXMLVerifier;
								verifier.RemoveSignature();
								current--;
							}
							while (current != bound);
						}
					}
					// At nesting levels above 1 the base P() runs again after removal; saveChanges
					// becomes true only if every step succeeded.
					if (elx > 1) ((dGu)this).P();
					saveChanges = true;
				}
				finally
				{
					// W always runs, so the document is closed even on failure, but changes are
					// saved only after a complete removal.
					W(saveChanges);
				}
			}
			catch (Qr) { throw; }
			catch (System.Exception ex)
			{
				zs.u(ex, "Operation failed");
			}
		}

		public override Xe vl()
		{
			return dGm.iu.l;
		}
	}

	/// <summary>
	/// Represents an XML signature
	/// </summary>
	[ap("XMLSignature", 1803, "")]
	public class dGC : vr
	{
		/// <summary>
		/// Signature type, 4 by default, converted to and from the public int through dsK.gn and
		/// dsK.gU.
		/// </summary>
		protected internal short C;

		protected internal short J;

		protected internal string fpe;

		/// <summary>
		/// Holds extra named values for names accepted by dsK.gz.
		/// </summary>
		protected internal dsv l;

		/// <summary>
		/// When set, reads of extra values come from this list through dsK.W instead of l.
		/// </summary>
		protected internal SBXMLSig.TElXMLObjectList fpf;

		/// <summary>
		/// A name is known if the base class knows it or if dsK.gz accepts it.
		/// </summary>
		protected internal override bool Yq(string name)
		{
			return !base.Yq(name) ? dsK.gz(name) : true;
		}

		protected internal override string Yw(string name)
		{
			if (dsK.gz(name))
				if (zs.dB(fpf))
					return dsK.W(fpf, name);
				else return l.gK(name);
			else return base.Yw(name);
		}

		/// <summary>
		/// Writes of extra values always go to l, even when fpf is set, so a later read may return
		/// fpf's value instead.
		/// </summary>
		protected internal override void r(string name, string value)
		{
			if (dsK.gz(name))
				l.d(name, value);
			else base.r(name, value);
		}

		/// <summary>
		/// Resets to the same defaults as the constructor and clears l in place.
		/// </summary>
		public override void vH()
		{
			base.vH();
			C = 4;
			J = 0;
			fpe = "";
			l.d();
			fpf = null;
		}

		public override Qm vS()
		{
			return new dGs();
		}

		/// <summary>
		/// Any source that is not a dGC is passed to Qe.Q. Only C, J and fpe are copied here, not l
		/// or fpf.
		/// </summary>
		public override void YB(Qm source)
		{
			if (!(source is dGC)) Qe.Q();
			C = ((dGC)source).C;
			J = ((dGC)source).J;
			fpe = ((dGC)source).fpe;
			base.YB(source);
		}

		/// <summary>
		/// Specifies the type of the signature that the passed object contains
		/// </summary>
		[az("XMLSignatureType")]
		public int Y
		{
			get
			{
				return E();
			}
			set
			{
				X(value);
			}
		}

		public int E()
		{
			return dsK.gn(C);
		}

		public void X([az("XMLSignatureType")] int value)
		{
			C = dsK.gU(value);
		}

		public string V()
		{
			return fpe;
		}

		public void y(string value)
		{
			fpe = value;
		}

		/// <summary>
		/// Initializes a new instance of TElXMLSignature
		/// </summary>
		public dGC()
		{
			C = 4;
			J = 0;
			fpe = "";
			l = new dsv();
			fpf = null;
		}

		/// <summary>
		/// l goes through Qe.G and is then set to null; fpf is only set to null.
		/// </summary>
		public override void vo()
		{
			object instance = l;
			Qe.G(ref instance);
			l = (dsv)instance;
			l = null;
			fpf = null;
			base.vo();
		}

		/// <summary>
		/// Represents the ID of this signature
		/// </summary>
		[SpecialName]
		public string O()
		{
			return V();
		}

		[SpecialName]
		public void M(string value)
		{
			y(value);
		}
	}
}
