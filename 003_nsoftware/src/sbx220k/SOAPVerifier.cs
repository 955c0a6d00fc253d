/*
 * Provides several components that share one shape. A SOAP verifier forwards its events to an
 * owner implementing ISOAPVerifierEvents and runs verification over each signature handler. An OTP
 * client generates HOTP and TOTP passwords through SBOTPClient. An Office verifier opens a
 * TElOfficeDocument from a file name, a stream or a byte buffer. There is also a typed list of bfd
 * items. Each component has a nested descriptor with a static instance, which DS returns and whose
 * i(owner, parameter) constructs the component. Settings addressed by name go through the aF/m
 * overrides, which handle a few names themselves and pass every other name to the base class.
 */
using System;
using System.Collections;
using System.IO;

#pragma warning disable 1591
#pragma warning disable 1573
#pragma warning disable 0419

#region Source

namespace sbx220k
{
#region SOAPVerifier Implementation


/// <summary>
/// Verifier whose protected event hooks each forward their arguments unchanged to the matching Fire
/// method on t, with one exception: aU rebuilds its arguments before forwarding.
/// </summary>
[II("SOAPVerifier", 924, "")]
public class bfY : bfq
{
	#region Events dispatch methods


	override protected void w(int index, string name, string id, string details, bool valid)
	{
		// Every dispatch is a no-op when the owner was not an ISOAPVerifierEvents, since t is then left null.
		if (t != null)
			t.FireReferenceValidated(index, name, id, details, valid);
	}

	override protected void P(int kind, byte[] data, string[] uri)
	{
		if (t != null)
			t.FireChainElementStore(kind, data, uri);
	}

	/// <summary>
	/// Forwards to FireChainElementDownload, the same handler G uses, but passes empty certificate
	/// and CA names.
	/// </summary>
	override protected void aU(int kind, string location)
	{
		if (t != null)
		{
			// The action array passed on comes from jV.jG(0) rather than from the caller.
			int[] reason = jV.jG(0);
			t.FireChainElementDownload(kind, "", "", location, reason);
			
		}
	}

	override protected void aG(string address, string host)
	{
		if (t != null)
			t.FireTLSCertNeeded(address, host);
	}

	override protected void F(string address, string host, bool[] accept)
	{
		if (t != null)
			t.FireTLSCertValidate(address, host, accept);
	}

	override protected void U(string address, string host, string cipherSuite, byte[] data, bool[] abort)
	{
		if (t != null)
			t.FireTLSEstablished(address, host, cipherSuite, data, abort);
	}

	override protected void aS(string address, bool[] abort)
	{
		if (t != null)
			t.FireTLSHandshake(address, abort);
	}

	override protected void DR(string address)
	{
		if (t != null)
			t.FireTLSShutdown(address);
	}

	override protected void K(int kind, string certificateName, string caName)
	{
		if (t != null)
			t.FireChainElementNeeded(kind, certificateName, caName);
	}

	override protected void G(int kind, string certificateName, string caName, string location, int[] action)
	{
		if (t != null)
			t.FireChainElementDownload(kind, certificateName, caName, location, action);
	}

	override protected void F(int kind, string name, int validationResult, int validationDetails)
	{
		if (t != null)
			t.FireChainValidated(kind, name, validationResult, validationDetails);
	}

	override protected void K(string eventKind, string certificateName, string caName, int[] action)
	{
		if (t != null)
			t.FireChainValidationProgress(eventKind, certificateName, caName, action);
	}

	override protected void D(int index, string label, byte[] issuer, byte[] serialNumber, bool certificateFound, bool[] validateSignature, bool[] validateChain)
	{
		if (t != null)
			t.FireSignatureFound(index, label, issuer, serialNumber, certificateFound, validateSignature, validateChain);
	}

	override protected void S(int index, string label, byte[] issuer, byte[] serialNumber, int validationResult)
	{
		if (t != null)
			t.FireSignatureValidated(index, label, issuer, serialNumber, validationResult);
	}

	override protected void o(int index, string label, byte[] issuer, byte[] serialNumber, bool certificateFound, bool[] validateTimestamp, bool[] validateChain)
	{
		if (t != null)
			t.FireTimestampFound(index, label, issuer, serialNumber, certificateFound, validateTimestamp, validateChain);
	}

	override protected void N(int index, string label, byte[] issuer, byte[] serialNumber, string time, int validationResult, int chainValidationResult, int chainValidationDetails)
	{
		if (t != null)
			t.FireTimestampValidated(index, label, issuer, serialNumber, time, validationResult, chainValidationResult, chainValidationDetails);
	}

	override protected void Da(int index, string uri)
	{
		if (t != null)
			t.FireResolveReference(index, uri);
	}

	override protected void av(string eventId, string eventParam)
	{
		if (t != null)
			t.FireNotification(eventId, eventParam);
	}

	override protected void aP(int errorCode, string description)
	{
		if (t != null)
			t.FireError(errorCode, description);
	}


	#endregion

	#region Maintenance methods

	override protected string aF(string name)
	{
		return base.aF(name);
	}


	override protected void m(string name, string value)
	{
		base.m(name, value);
	}




	#endregion

	public bfY(object owner, object parameter) : base(owner, parameter)
	{
		// Only an ISOAPVerifierEvents owner receives events; any other owner leaves t null and silences all
		// dispatch methods.
		if (owner is ISOAPVerifierEvents)
			t = (ISOAPVerifierEvents)owner;
		dsw = "SOAPVerifier";
		dvf = true;
	}

	public override void DG()
	{
		base.DG();
	}

	/// <summary>
	/// Set only by the constructor, so it stays fixed for the object's lifetime.
	/// </summary>
	protected ISOAPVerifierEvents t;
	
	#region Methods

	//The following code is responsible for method execution, event firing 
	//and the properties functionality

	//based on method Open
	[IZ("Open")]
	public void h()
	{
		jV.p();
	}

	//based on method Close
	[IZ("Close")]
	public void q(bool save)
	{
		jV.p();
	}

	//based on method Verify
	[IZ("Verify")]
	public void c()
	{
		bfY verifier = this;
		// Cleared first so that a failure during input checks or loading leaves it false.
		dve = false;
		
		// Input counts as missing only when jV.V(dsx) holds, no stream is set and dsz is null or
		// zero-length, so a non-empty dsz alone is enough input.
		bool noInput = false;
		
		if (jV.V(dsx) && (dsy == null))
		{
			byte[] data = dsz;
			int length;
			if (data != null)
				length = data.Length; else
				length = 0;

			noInput = (length == 0);
		}
		
		if (noInput)
			jV.n(1048578, "Neither input filename nor an input stream have been provided");
		
		// Rejects setting both a file name and a stream, with the same code 1048578 as the
		// missing-input case.
		if ((!jV.V(dsx)) && (dsy != null))
			jV.n(1048578, "Either input filename or input stream should be specified, but not both");
		
		// The file-existence check applies only when a file name is set; it uses code 33554433.
		if ((!jV.V(dsx)) && (!File.Exists(dsx)))
			jV.n(33554433, "The input file does not exist");
		
			// A() runs before the try block and oj() runs in its finally, so oj() is reached
			// whether loading or any handler step fails.
			verifier.A(); 
			try
			{
		
				base.h();
				// dve becomes true only if at least one signature handler exists after base.h()
				// runs.
				dve = (fhl.SignatureHandlerCount > 0);
				// f is called once per handler index from 0 upward. With 3 handlers, lastIndex
				// starts at 2 and becomes 3, so f(0), f(1) and f(2) run. With 0 handlers,
				// lastIndex is -1, the check 0 <= -1 fails and dve stays false.
				int lastIndex = fhl.SignatureHandlerCount - 1;
				int index = 0;
				if (index <= lastIndex)
				{
					lastIndex++;
					do
					{
						verifier.f(index);
						index++;
					}
					while (index != lastIndex);
				}
		
			}
			finally
			{
				verifier.oj();
			}
		
	}

	//based on method Unsign
	[IZ("Unsign")]
	public void b(int index)
	{
		jV.p();
	}

	#endregion

	#region Property Access methods

	/// <summary>
	/// Always returns the one descriptor instance created in nM's static constructor.
	/// </summary>
	public override jW.CJ DS()
	{
		return bfY.nM.K;
	}

	/// <summary>
	/// Descriptor for bfY: a static constructor builds the single instance K, i(owner, parameter)
	/// creates a new verifier, and Dv reports the component type.
	/// </summary>
	public new class nM : bfq.nG
	{
		internal static readonly bfY.nM K;
		
		static nM()
		{
			bfY.nM.K = new bfY.nM();
		}

		public override object i(object owner, object parameter)
		{
			return new bfY(owner, parameter);
		}

		public nM() : base()
		{}

		public override Type Dv()
		{
			return typeof(bfY);
		}

	}

	#endregion
}


#endregion
}

namespace sbx220k
{
#region OTPClient Implementation


/// <summary>
/// OTP client holding a secret in q, a password length in K (default 8) and an optional base time
/// in fhp.
/// </summary>
[II("OTPClient", 4611, "")]
public class bfW : Hu
{
	#region Maintenance methods

	override protected string aF(string name)
	{
		// BaseTime is matched case-insensitively; on read, fhp is converted with jV.E and then
		// DS().Dx.
		if (SBStrUtils.__Global.StringEquals(name, "BaseTime", true))
			return DS().Dx(jV.E(fhp)); else
			return base.aF(name);
	}


	override protected void m(string name, string value)
	{
		// On write, the text goes through DS().Dj and then jV.W before being stored in fhp; any
		// other name goes to the base class.
		if (SBStrUtils.__Global.StringEquals(name, "BaseTime", true))
			fhp = jV.W(DS().Dj(value)); else
			base.m(name, value);
	}




	#endregion

	public bfW(object owner, object parameter) : base(owner, parameter)
	{
		if (owner is IOTPClientEvents)
			y = (IOTPClientEvents)owner;
		this.q = SBUtils.__Global.EmptyArray();
		K = 8;
		// The empty date value means no base time; the TOTP method then calls GetPassword without
		// a time.
		fhp = SBDateUtils.__Global.EmptyDateTime();

		Zd.d().W();
	}

	public override void DG()
	{
		base.DG();
	}

	protected IOTPClientEvents y;
	protected byte[] q;
	protected int K;
	protected DateTime fhp;
	
	#region Methods

	//The following code is responsible for method execution, event firing 
	//and the properties functionality

	//based on method GenerateHOTPPassword
	[IZ("GenerateHOTPPassword")]
	public string W(int counter)
	{
		byte[] secret = this.q;
		int length;
		if (secret != null)
			length = secret.Length; else
			length = 0;

		// Both checks use code 1048578: the secret must be non-null and non-empty, and the length
		// must be above zero.
		if (length == 0)
			jV.n(1048578, "Key secret is empty");
		if (K <= 0)
			jV.n(1048578, "The password length is not set or is negative");

		// A fresh client is built for each call from the current secret and length.
		SBOTPClient.TElHOTPClient client = new SBOTPClient.TElHOTPClient(this.q, K);

		string password = default;
		try
		{
			try
			{
				password = client.GetPassword(counter);

			}
			catch (Exception e)
			{
				// Exceptions from password generation are handed to Hf.dK instead of propagating
				// directly.
				Hf.dK(e);
			}

		}
		finally
		{

			// The client goes through jV.p by reference in the finally block, whether or not
			// generation failed.
			object temp = client;
			jV.p(ref temp);
			client = (SBOTPClient.TElHOTPClient)temp;
		}
		return password;
	}

	//based on method GenerateTOTPPassword
	[IZ("GenerateTOTPPassword")]
	public string t(int interval, string hashAlgorithm)
	{
		byte[] secret = this.q;
		int length;
		if (secret != null)
			length = secret.Length; else
			length = 0;

		if (length == 0)
			jV.n(1048578, "Key secret is empty");
		if (K <= 0)
			jV.n(1048578, "The password length is not set or is negative");

		SBOTPClient.TElTOTPClient client = new SBOTPClient.TElTOTPClient(this.q, K);

		string password = default;
		try
		{
			// The hash name is resolved by bfV.A before the interval is set, so an unsupported
			// name is handled before any password is computed.
			client.HashAlgorithm = bfV.A(hashAlgorithm);
			client.TimeInterval = interval;
			try
			{
				// With fhp empty, GetPassword() is called without a time; otherwise the stored
				// base time is passed in.
				if (SBDateUtils.__Global.IsEmptyDateTime(fhp))
					password = client.GetPassword(); else
					password = client.GetPassword(fhp);

			}
			catch (Exception e)
			{
				Hf.dK(e);
			}

		}
		finally
		{

			object temp = client;
			jV.p(ref temp);
			client = (SBOTPClient.TElTOTPClient)temp;
		}
		return password;
	}

	#endregion

	#region Property Access methods

	public byte[] A()
	{
		// Returns the stored array itself, not the result of a clone.
		return this.q;
	}

	public void b(byte[] value)
	{
		// Stores the result of CloneArray(value) rather than the caller's array reference.
		this.q = SBBufferUtils.__Global.CloneArray(value);
	}

	public int L()
	{
		return K;
	}

	public void r(int value)
	{
		K = value;
	}

	public override jW.CJ DS()
	{
		return bfW.nI.n;
	}

	public new class nI : Hu.Cp
	{
		internal static readonly bfW.nI n;
		
		static nI()
		{
			bfW.nI.n = new bfW.nI();
		}

		public override object i(object owner, object parameter)
		{
			return new bfW(owner, parameter);
		}

		public nI() : base()
		{}

		public override void DC()
		{
			base.DC();
		}

		public override void Dy()
		{
			base.Dy();
		}

		public override Type Dv()
		{
			return typeof(bfW);
		}

	}

	#endregion
}



/// <summary>
/// Maps a hash name to the integer passed to TElTOTPClient.HashAlgorithm.
/// </summary>
public class bfV
{
	public static int A(string name)
	{
		// Matching is case-insensitive: SHA1 gives 29441, SHA256 gives 29443 and SHA512 gives
		// 29445. Any other name goes to jV.n with code 1048577.
		int algorithm = 29441;
		if (SBStrUtils.__Global.StringEquals(name, "SHA1", true))
			algorithm = 29441; else if (SBStrUtils.__Global.StringEquals(name, "SHA256", true))
			algorithm = 29443; else if (SBStrUtils.__Global.StringEquals(name, "SHA512", true))
			algorithm = 29445; else
			jV.n(1048577, "Unsupported hash algorithm");
		return algorithm;
	}

	public bfV()
	{}
}
#endregion
}

namespace sbx220k
{
#region OfficeSigner Classes


/// <summary>
/// Marker classes with no members beyond a constructor, tagged only by their jL attributes.
/// </summary>
[jL("OfficeDocumentFormat")]
public class bfC
{

	public bfC() : base()
	{}
}
#endregion
}

namespace sbx220k
{
#region OfficeVerifier Classes


[jL("OfficeSignatureType")]
public class bfO
{

	public bfO() : base()
	{}
}

[jL("OfficeEncryptionType")]
public class bfP
{

	public bfP() : base()
	{}
}
#endregion
}

namespace sbx220k
{
#region OfficeVerifier Implementation


/// <summary>
/// Office verifier that keeps the opened document in fht and the stream it opened in k, and takes
/// its input from file name fhu, stream fhw or buffer fhv.
/// </summary>
public class bfA : Hu
{
	#region Maintenance methods

	override protected string aF(string name)
	{
		// Any name starting with SignatureLine is resolved from the open document by bkS.Y.
		// TempPath is readable and writable; other names go to the base class.
		if (SBStrUtils.__Global.StringStartsWith(name, "SignatureLine", true))
			return bkS.Y(fht, name); else if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
			return DS().Dx(fhx); else
			return base.aF(name);
	}


	override protected void m(string name, string value)
	{
		if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
			fhx = DS().Dj(value); else
			base.m(name, value);
	}




	#endregion

	public bfA(object owner, object parameter) : base(owner, parameter)
	{
		fht = null;
		this.k = null;
		fhu = "";
		fhw = null;
		fhx = "";
		// SBOfficeSecurity is initialised on every construction, before any document is opened.
		SBOfficeSecurity.__Global.Initialize();
	}

	public override void DG()
	{
		// The document is passed through jV.p before base.DG runs.
		object temp = fht;
		jV.p(ref temp);
		fht = (SBOffice.TElOfficeDocument)temp;

		base.DG();
	}

	protected SBOffice.TElOfficeDocument fht;
	/// <summary>
	/// Holds either the caller's fhw or a stream built by Hf.Y from fhv. Only the second kind is
	/// released by t and r.
	/// </summary>
	protected Stream k;
	protected string fhu;
	protected byte[] fhv;
	protected Stream fhw;
	protected string fhx;
	
	#region Methods

	//The following code is responsible for method execution, event firing 
	//and the properties functionality

	protected void t()
	{
		// Uses the same input rules as the SOAP verifier's Verify, except that a missing file
		// gives code 24117249. Must run before r, which uses fht.
		bool noInput = false;
		
		if (jV.V(fhu) && (fhw == null))
		{
			byte[] buffer = fhv;
			int length;
			if (buffer != null)
				length = buffer.Length; else
				length = 0;

			noInput = (length == 0);
		}
		
		if (noInput)
			jV.n(1048578, "Neither input filename nor an input stream have been provided");
		
		if ((!jV.V(fhu)) && (fhw != null))
			jV.n(1048578, "Either input filename or input stream should be specified, but not both");
		
		if ((!jV.V(fhu)) && (!File.Exists(fhu)))
			jV.n(24117249, "The input file does not exist");
		
		// A new document is assigned even if fht already holds one.
		fht = new SBOffice.TElOfficeDocument();
		try
		{
		
			// A file name takes precedence. Otherwise fhw is used, or, when fhw is null, a stream
			// built from the fhv bytes.
			if (!jV.V(fhu))
				fht.Open(fhu, true); else
			{
				if (fhw == null)
					k = Hf.Y(fhv); else
					k = fhw;

				fht.Open(k, false, true);
			}
		
		}
		catch (Exception e)
		{
			// On a load failure, fht and any stream built here are passed to jV.p, and k is
			// cleared, before Hf.b reports the error. A stream supplied by the caller in fhw is
			// left untouched.
			object temp = fht;
			jV.p(ref temp);
			fht = (SBOffice.TElOfficeDocument)temp;
			if ((this.k != null) && (this.k != fhw))
			{
				temp = this.k;
				jV.p(ref temp);
				this.k = (Stream)temp;
				this.k = null;
			}
			Hf.b(e, "Failed to load the Office file");
		}
	}

	/// <summary>
	/// Closes the document and then releases it in the finally block, so the release happens even
	/// if Close throws. k is released and cleared only if it was not the caller's stream.
	/// </summary>
	protected void r()
	{
		try
		{
			fht.Close();
		}
		finally
		{
		
			object temp = fht;
			jV.p(ref temp);
			fht = (SBOffice.TElOfficeDocument)temp;
			if ((k != null) && (k != fhw))
			{
				temp = k;
				jV.p(ref temp);
				k = (Stream)temp;
				k = null;
			}
		}
		
	}

	#endregion

	#region Property Access methods

	public string g()
	{
		return fhu;
	}

	public void J(string value)
	{
		fhu = value;
	}

	public Stream A()
	{
		return fhw;
	}

	public void h(Stream value)
	{
		fhw = value;
	}

	public byte[] X()
	{
		return fhv;
	}

	public void A(byte[] value)
	{
		// Stores jV.jB(value) rather than value itself.
		fhv = jV.jB(value);
	}

	/// <summary>
	/// Reads from fht through bkS.L, so the result depends on a document currently opened by t.
	/// </summary>
	public int E()
	{
		return bkS.L(fht);
	}

	public string p()
	{
		return bkS.b(fht);
	}

	public override jW.CJ DS()
	{
		return bfA.nJ.J;
	}

	public new class nJ : Hu.Cp
	{
		internal static readonly bfA.nJ J;
		
		static nJ()
		{
			bfA.nJ.J = new bfA.nJ();
		}

		public override object i(object owner, object parameter)
		{
			return new bfA(owner, parameter);
		}

		public nJ() : base()
		{}

		public override void DC()
		{
			base.DC();
		}

		public override void Dy()
		{
			base.Dy();
		}

		public override Type Dv()
		{
			return typeof(bfA);
		}

	}

	/// <summary>
	/// Returns the same value as E(), exposed under the OfficeDocumentFormat attribute.
	/// </summary>
	[jX("OfficeDocumentFormat")]
	public int G
	{
		get
		{
			bfA self = this;
			return self.E();
		}
	}
	#endregion
}


#endregion
}

namespace sbx220k
{
#region OfficeVerifier Collections


/// <summary>
/// Typed list whose elements are bfd objects: DK creates new elements, and DF creates an empty list
/// of the same type.
/// </summary>
[Im("OfficeSignedPartList", "OfficeSignedPart")]
public class bfG : jk, IList
{

	public override jk DF()
	{
		return new bfG();
	}

	public bfd A(int index)
	{
		bfG list = this;
		// The cast assumes every element is a bfd, which holds for elements created through DK.
		return (bfd)(list.E(index));
	}

	public override jf DK()
	{
		return new bfd();
	}

	public override void DG()
	{
		base.DG();
	}

	public override void aC(jk source)
	{
		// A source that is not a bfG goes to jV.M() before base.aC is called.
		if (!(source is bfG))
			jV.M();
		base.aC(source);
	}


	public bfG() : base()
	{}
}
#endregion
}

#endregion
