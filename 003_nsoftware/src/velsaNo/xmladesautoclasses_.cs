/*
 * Builds a MIME mail message from the message model in feg, optionally signs and/or encrypts it
 * through an S/MIME part handler, and writes the result to a stream, a file or a byte array. The
 * public writers c, L and P all funnel into a(stream), which validates the settings and creates a
 * TElMessage. It then runs P (body and attachment structure), e (security handler) and s (headers)
 * in that order, firing named U hooks around each step, before assembling. After assembly,
 * U(message) copies the generated Date, Message-ID and X-Mailer back into the model. When external
 * signing is selected, the CAdES OnSign and OnRemoteSign callbacks route the hash through
 * f(processor, hash) to the owner's FireExternalSign event. JeU and Jee are list types whose xg
 * returns new Jdz and Jed items respectively, and Jed holds a small set of copyable settings.
 */
using System;
using System.Collections;
using System.IO;
using System.Security;
using System.Security.Cryptography.X509Certificates;

using aT = nsoftware.async.InternalUtils;
using zq = nsoftware.async.StreamUtils;

#pragma warning disable 0168
#pragma warning disable 0219
#pragma warning disable 0067
#pragma warning disable 3021

namespace velsaNo
{
using velsaNo;


public class JeU : ac,IList
  {
    public override ac xy()
    {
      return new JeU();
    }

    /// <summary>
    /// Returns a fresh Jdz, the item type paired with this list.
    /// </summary>
    public override aw xg()
    {
      return new Jdz();
    }

	public JeU() 
	{
	}

    public override void xC()
    {
      base.xC();
    }

  }


/// <summary>
/// Mail writer: holds the message model, the security settings and the certificates, and turns them
/// into an assembled MIME message on each write.
/// </summary>
public class Jef : za
  {
    /// <summary>
    /// Set only when the owner passed to the constructor is a JeJ; while null, f(processor, hash)
    /// returns without firing any external-sign event.
    /// </summary>
    protected JeJ K = null;
    /// <summary>
    /// Encoding value limited to 0..3 by X(int); passed through JTa.v as the last encoding argument
    /// of AssembleMessage.
    /// </summary>
    protected int I = 0;
    /// <summary>
    /// Charset passed to AssembleMessage; defaults to "utf-8", and kk falls back to that value for
    /// input where aT.a holds.
    /// </summary>
    protected string fed;
    /// <summary>
    /// Encryption certificates; a(stream) requires at least one when encrypting, and e(message)
    /// copies them into fek.
    /// </summary>
    protected JJN J = null;
    /// <summary>
    /// External-signing settings: Pd() 3 or 4 wraps and unwraps the signed data through JfV, PI()
    /// picks the remote signature type, and fad decides s().
    /// </summary>
    protected Jfe fee = null;
    /// <summary>
    /// Encoding value limited to 0..3 by kN; passed through JTa.h to AssembleMessage.
    /// </summary>
    protected int k = 0;
    /// <summary>
    /// IncludeSigningCertificate setting, true by default; extra certificates in E override it to
    /// true.
    /// </summary>
    protected bool fef = false;
    /// <summary>
    /// Message model that every header, body and attachment comes from; U(message) writes generated
    /// values back into it after assembly.
    /// </summary>
    protected JdX feg = null;
    /// <summary>
    /// X-Mailer header value; written into the main part header only when aT.a does not hold for
    /// it.
    /// </summary>
    protected String V;
    /// <summary>
    /// Set by kO and returned by Ji; reset alongside the other strings.
    /// </summary>
    protected string x;
    /// <summary>
    /// Security settings: c() enables signing, v() encryption, e() names the hash, f() the cipher,
    /// and n() an explicit key size.
    /// </summary>
    protected Jdz feh = null;
    /// <summary>
    /// Signing certificate holder; ka stores a clone rather than the caller's object.
    /// </summary>
    protected JJP fei = null;
    /// <summary>
    /// Extra certificates added to the signing store; when non-empty they force inclusion of the
    /// signing and issuer certificates.
    /// </summary>
    protected JJN E = null;
    protected String R;
    /// <summary>
    /// Encoding value limited to 0..3 by kU; passed through JTa.v as the fourth AssembleMessage
    /// argument.
    /// </summary>
    protected int fej = 0;
    /// <summary>
    /// Encryption certificate store created in e(message) for one write and handed to aT.j at the
    /// end of a(stream).
    /// </summary>
    protected SBCustomCertStorage.TElMemoryCertStorage fek = null;
    /// <summary>
    /// Signing certificate store, with the same per-write lifetime as fek.
    /// </summary>
    protected SBCustomCertStorage.TElMemoryCertStorage fel = null;
    /// <summary>
    /// Counter behind TestMode boundaries; reset to 0 by U and M, so each reset restarts the
    /// numbering.
    /// </summary>
    protected int fem = 0;
    /// <summary>
    /// TestMode flag; when true, f() produces numbered boundaries instead of aT.e().
    /// </summary>
    protected bool fen = false;
    /// <summary>
    /// Restores every setting to its default; called by the constructor and by xN. J and E are
    /// cleared in place, so references already returned by Y and Js keep pointing at the live
    /// lists. ka(null) drops the signing certificate.
    /// </summary>
    private void U()
	{
		Jef _ = this;
		_.J.Clear();
		_.fee.I();
		_.feg.kZ();
		_.feh.L();
		_.E.Clear();
		_.ka(null);
		object __tmp_i;
		if (_.fek != null)
		  {
			__tmp_i = _.fek;
			aT.j(ref __tmp_i);
			_.fek = (SBCustomCertStorage.TElMemoryCertStorage)__tmp_i;
		  }
		if (_.fel != null)
		  {
			__tmp_i = _.fel;
			aT.j(ref __tmp_i);
			_.fel = (SBCustomCertStorage.TElMemoryCertStorage)__tmp_i;
		  }
		_.I = 0;
		_.fed = "utf-8";
		_.k = 0;
		_.fef = true;
		_.V = aT.e();
		_.x = aT.e();
		_.R = aT.e();
		_.fej = 0;
		_.fem = 0;
		_.fen = false;
	}

	/// <summary>
	/// Supplies multipart boundaries. In TestMode the first call after a reset appends counter 1
	/// and the next call appends 2, so each boundary in a message is distinct and the same on every
	/// run.
	/// </summary>
	protected string f()
	{
		if (this.fen)
		{
			this.fem++;
			return "---=_Test" + "_Boundary_" + aT.qC(this.fem);
		}
		else
			return aT.e();
	}

	/// <summary>
	/// Performs one external signature. It builds the hash-algorithm and parameter strings, fires
	/// K.FireExternalSign with the encoded data, and decodes whatever the handler put in the
	/// signature array. For example, a PSS processor with external hash calculation yields
	/// "InputIsHash=0;Scheme=PSS" plus the JfV.kz suffix. Any exception leaves the same aT.P()
	/// result returned when K is null.
	/// </summary>
	protected byte[] f(SBCAdES.TElCAdESSignatureProcessor processor, byte[] hash)
	{
		byte[] __function_result = aT.P();
		if (this.K == null)
			return __function_result;
		try
		{
			string signParams = "";
			string hashAlgorithm = "";
			if (processor != null)
			{
				hashAlgorithm = this.feh.e();
				if (processor.RemoteSigningParams.ExternalHashCalculation)
					signParams = "InputIsHash=0";
				else
					signParams = "InputIsHash=1";
				if (processor.Signature.UsePSS)
				{
					signParams = signParams + ";Scheme=PSS";
					signParams = signParams + JfV.kz(this.fei.sT());
				}
				else
					signParams = signParams + ";Scheme=PKCS1";
			}
			string data;
			// Modes 3 and 4 wrap the request through JfV.K before the event and unwrap the answer
			// through JfV.D after it; other modes send and receive the encoded value directly.
			if (((this.fee.Pd() == 3) || (this.fee.Pd() == 4)))
				data = JfV.K(this.fee, "", hashAlgorithm, signParams, aT.W(hash, 0, (hash == null) ? 0 : (hash as System.Array).Length));
			else
				data = aT.W(hash, 0, (hash == null) ? 0 : (hash as System.Array).Length);
			string[] signature;
			// A one-element array lets the event handler hand back the signature; only its
			// contents are read afterwards through aT.qR.
			signature = aT.qF("");
			this.K.FireExternalSign("", hashAlgorithm, signParams, data, signature);
			if (((this.fee.Pd() == 3) || (this.fee.Pd() == 4)))
				__function_result = aT.qs(JfV.D(this.fee, aT.qR(signature)));
			else
				__function_result = aT.qs(aT.qR(signature));
		}
		catch (Exception )
		{
			__function_result = aT.P();
		}
		return __function_result;
	}

	/// <summary>
	/// Returns the key size in bits. An explicit non-zero feh.n() wins. Otherwise the cipher's
	/// default key length, which is in bytes, is multiplied by 8: a 16-byte default gives 128. The
	/// factory reaches aT.j in finally even when the lookup throws.
	/// </summary>
	protected int e()
	{
		int keyLength = 0;
		int blockLength = 0;
		int __function_result;
		if (this.feh.n() != 0)
		{
			__function_result = this.feh.n();
			return __function_result;
		}
		int algorithm = JfV.kQ(this.feh.f());
		SBSymmetricCrypto.TElSymmetricCryptoFactory factory = new SBSymmetricCrypto.TElSymmetricCryptoFactory();
		try
		{
			factory.GetDefaultKeyAndBlockLengths(algorithm, ref keyLength, ref blockLength);
			__function_result = keyLength * 8;
		}
		finally
		{
			object __tmp_i = factory;
			aT.j(ref __tmp_i);
			factory = (SBSymmetricCrypto.TElSymmetricCryptoFactory)__tmp_i;
		}
		return __function_result;
	}

	/// <summary>
	/// Maps the hash id from JfV.kj to the micalg name used in the signed part. The id in case
	/// 28946 gives "sha3-256", and any id not listed returns the input string unchanged.
	/// </summary>
	protected string f(string algorithm)
	{
		switch (JfV.kj(algorithm))
		{
			case 28946:
				return "sha3-256";
			case 28944:
				return "sha3-384";
			case 28945:
				return "sha3-512";
			case 28947:
				return "blake2s-128";
			case 28948:
				return "blake2s-160";
			case 28949:
				return "blake2s-224";
			case 28950:
				return "blake2s-256";
			case 28951:
				return "blake2b-160";
			case 28952:
				return "blake2b-256";
			case 28953:
				return "blake2b-384";
			case 28954:
				return "blake2b-512";

			default:
				return algorithm;

		} /* switch */
	}

	/// <summary>
	/// Copies header data from the model onto the message. When the model has no explicit date
	/// (rx() false or rE() empty), the Date header gets the current local time in RFC 822 form.
	/// Custom fields whose names start with "Content-" (case-insensitive) or equal "MIME-Version"
	/// are skipped, leaving those headers to the parts built by P and the security handler.
	/// </summary>
	protected void s(SBMIME.TElMessage message)
	{
		Jef _ = this;
		if ((this.feg.rp() != null) && !this.feg.rp().X())
			message.Sender.AddAddress(this.feg.rp().c(), this.feg.rp().v());
		_.s(this.feg.ru(), message.From);
		_.s(this.feg.rW(), message.To_);
		_.s(this.feg.uZ(), message.CC);
		_.s(this.feg.uB(), message.BCC);
		_.s(this.feg.rd(), message.ReplyTo);
		if (!aT.a(this.feg.rJ()))
			message.SetComments(this.feg.rJ());
		string date = this.feg.rE();
		if ( this.feg.rx() && !aT.a(date))
			message.SetDate(aT.e(date));
		else
			message.get_HeaderFields("Date").Value = SBDateUtils.__Global.LocalDateTimeToRFC822DateTimeString(SBDateUtils.__Global.DateTimeNow());
			
		if (this.feg.rk())
			message.RequestDeliveryReceipt = true;
		if ( this.feg.rA() && !aT.a(this.feg.rO()))
			message.MessageID = this.feg.rO();
		if (!aT.a(this.feg.rV()))
			message.SetInReplyTo(this.feg.rV());
		if (!aT.a(this.feg.rC()))
			message.SetKeywords(this.feg.rC());
		if (!aT.a(this.V))
			message.MainPart.SetFieldValue("X-Mailer", this.V, true);
		message.Priority = JTa.kf(this.feg.rN());
		if (this.feg.rT())
			message.RequestReadReceipt = true;
		if (!aT.a(this.feg.rH()))
			message.SetReferences(this.feg.rH());
		if (!aT.a(this.feg.rS()))
			message.SetReturnPath(this.feg.rS());
		if (!aT.a(this.feg.rQ()))
			message.SetSubject(this.feg.rQ());
		if (this.feg.rg() != null)
		{
			// Loop idiom used throughout this class: last is raised to the count and the loop runs
			// while index != last, covering 0..count-1; a count of 0 skips the body.
			int last = this.feg.rg().get_Count() - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					zG field = this.feg.rg().e(index);
					if (( !SBStrUtils.__Global.StringStartsWith(field.n(), "Content-", true)) && !SBStrUtils.__Global.StringEqualsIgnoreCase(field.n(), "MIME-Version"))
						message.MainPart.Header.AddField(field.n(), field.X(), false);
					index++;
				}
				while (index != last);
			}
		}
	}

	/// <summary>
	/// Fills one address list from the model. A null on either side returns with the list
	/// untouched. Otherwise the list is cleared first, so an empty source leaves it empty.
	/// Addresses with a group name go into named groups, looked up case-insensitively: "Team" and
	/// "team" share one group, placed where its first member appeared.
	/// </summary>
	protected void s(Jdl addresses, SBMIME.TElMailAddressList list)
	{
		if ((addresses == null) || (list == null))
			return;
		list.Clear();
		if (addresses.get_Count() == 0)
			return;
		SBStringList.TElStringList groups = new SBStringList.TElStringList();
		try
		{
			groups.CaseSensitive = false;
			int last = addresses.get_Count() - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					JdY address = addresses.s(index);
					if (aT.a(address.P()))
						list.AddAddress(address.c(), address.v());
					else
					{
						int groupIndex = groups.IndexOf(address.P());
						SBMIME.TElMailAddressGroup group;
						if ( !(groupIndex < 0))
							group = groups.get_Objects(groupIndex) as SBMIME.TElMailAddressGroup;
						else
						{
							group = new SBMIME.TElMailAddressGroup();
							group.Name = address.P();
							list.AddGroup(group, false);
							groups.AddObject(group.Name, group);
						}
						group.AddAddress(address.c(), address.v());
					}
					index++;
				}
				while (index != last);
			}
		}
		finally
		{
			object __tmp_i = groups;
			aT.j(ref __tmp_i);
			groups = (SBStringList.TElStringList)__tmp_i;
		}
	}

	/// <summary>
	/// Builds a standalone attachment part with data, Content-ID, description and type, then adds
	/// the "attachment" disposition through L.
	/// </summary>
	protected void e(JdG attachment, SBMIME.TElMessagePart part)
	{
		Jef _ = this;
		part.SetData(attachment.Fg(), 0, (attachment.Fg() == null) ? 0 : (attachment.Fg() as System.Array).Length);
		if (!aT.a(attachment.FA()))
			part.SetContentID(attachment.FA(), false);
		if (!aT.a(attachment.Fq()))
			part.SetContentDescription(attachment.Fq(), false);
		// When the type is missing, the part gets "application", and the subtype defaults to
		// "octet-stream". The caller's attachment is left as is.
		if (aT.a(attachment.FK()))
		{
			part.SetContentType("application", false);
			if (aT.a(attachment.P()))
				part.SetContentSubtype("octet-stream", false);
			else
				part.SetContentSubtype(attachment.P(), false);
		}
		else
		{
			// An explicit type takes P() as its subtype as given; the "octet-stream" fallback
			// applies only when the type is missing.
			part.SetContentType(attachment.FK(), false);
			part.SetContentSubtype(attachment.P(), false);
		}
		_.L(attachment, false, part);
	}

	/// <summary>
	/// Sets the disposition and then rebuilds its parameters from scratch with ClearParams, so
	/// calling it twice does not duplicate them. Dates are written as UTC RFC 822 strings. The size
	/// is written for any value of 0 or more, so 0 is kept and -1 is left out. If no
	/// Content-Disposition field exists after the first step, no parameters are added.
	/// </summary>
	protected void L(JdG attachment, bool inline, SBMIME.TElMessagePart part)
	{
		if (inline)
			part.SetContentDisposition("inline", true);
		else
			part.SetContentDisposition("attachment", true);
		SBMIME.TElMessageHeaderField field = part.Header.GetField("Content-Disposition", 0);
		if (field == null)
			return;
		field.ClearParams();
		if (!aT.a(attachment.FR()))
			field.AddParam("filename", attachment.FR());
		if (!aT.q(attachment.FF()))
			field.AddParam("creation-date", SBDateUtils.__Global.UniversalDateTimeToRFC822DateTimeString(attachment.FF()));
		if (!aT.q(attachment.FV()))
			field.AddParam("modification-date", SBDateUtils.__Global.UniversalDateTimeToRFC822DateTimeString(attachment.FV()));
		if (!aT.q(attachment.FM()))
			field.AddParam("read-date", SBDateUtils.__Global.UniversalDateTimeToRFC822DateTimeString(attachment.FM()));
		if (attachment.Fs() >= (long) (0))
			field.AddParam("size", aT.qj(attachment.Fs()));
	}

	/// <summary>
	/// Attaches an S/MIME handler to the main part, so P must already have set that part. With
	/// neither signing nor encryption enabled, no handler is set. The certificate stores go into
	/// fields so that a(stream) can pass them to aT.j after assembly. With external signing (s()),
	/// CAdES is used and OnSign hands the processor to P(sender, processor).
	/// </summary>
	protected void e(SBMIME.TElMessage message)
	{
		Jef _ = this;
		if ( !this.feh.c() && !this.feh.v())
			return;
		SBSMIMECAdES.TElMessagePartHandlerSMimeCAdES handler = new SBSMIMECAdES.TElMessagePartHandlerSMimeCAdES(null);
		if (this.feh.c())
		{
			handler.EncoderSigned = true;
			// A feh.z() value of 0 selects the clear (detached) signed format; any other value
			// turns it off.
			handler.EncoderSignOnlyClearFormat = this.feh.z() == 0;
			handler.EncoderMicalg = _.f(this.feh.e());
			handler.EncoderSignBeforeCrypt = this.feh.JL();
			handler.EncoderSignTime = SBDateUtils.__Global.DateTimeClone(this.feh.R());
			handler.EncoderSignRootHeader = this.feh.JJ();
			handler.EncoderIgnoreCertAddress = true;
			this.fel = new SBCustomCertStorage.TElMemoryCertStorage(null);
			this.fel.Add(this.fei.sT(), true);
			handler.EncoderIncludeCertificate = this.fef;
			if ((this.E != null) && !(this.E.get_Count() == 0))
			{
				JfM.f(this.E, this.fel, false);
				handler.EncoderIncludeCertificate = true;
				handler.EncoderIncludeIssuerCertificates = true;
			}
			handler.EncoderSignCertStorage = this.fel;
			if (_.s())
			{
				handler.UseCAdES = true;
				handler.SigningCertIndex = 0;
				handler.OnSign += new SBSMIMECAdES.TSBSMimeCAdESSign(P);
			}
		}
		if (this.feh.v())
		{
			handler.EncoderCrypted = true;
			handler.EncoderCryptBitsInKey = _.e();
			handler.EncoderCryptAlgorithm = JfV.kQ(this.feh.f());
			handler.EncoderAlignEncryptedKey = true;
			this.fek = new SBCustomCertStorage.TElMemoryCertStorage(null);
			JfM.f(this.J, this.fek, true);
			handler.EncoderCryptCertStorage = this.fek;
		}
		message.MainPart.MessagePartHandler = handler;
	}

	/// <summary>
	/// Builds the body tree. HTML with uF() becomes multipart/related holding the HTML and inline
	/// attachments (q() true); HTML without it becomes a single text/html part. Plain text plus
	/// HTML becomes multipart/alternative with the plain part first. With no body, 0 attachments
	/// give an empty text part, 1 becomes the main part itself, and more become multipart/mixed.
	/// With a body, ul() adds multipart/mixed containing the body and the non-inline attachments.
	/// Example: text, HTML, uF, ul and one inline plus one regular attachment give
	/// mixed[alternative[text, related[html, inline]], regular].
	/// </summary>
	protected void P(SBMIME.TElMessage message)
	{
		Jef _ = this;
		SBMIME.TElMessagePart plainPart = null;
		SBMIME.TElMessagePart htmlPart = null;
		SBMIME.TElMessagePart bodyPart = null;
		SBMIME.TElMessagePart part = null;
		SBMIME.TElMessagePart mainPart = null;
		int count = this.feg.ui().get_Count();
		try
		{
			if (aT.a(this.feg.rr()))
				htmlPart = null;
			else
			if (this.feg.uF())
			{
				htmlPart = new SBMIME.TElMultiPartList();
				(htmlPart as SBMIME.TElMultiPartList).Boundary = _.f();
				htmlPart.SetContentSubtype("related", false);
				part = new SBMIME.TElPlainTextPart();
				part.SetContentSubtype("html", false);
				part.SetText(this.feg.rr());
				htmlPart.AddPart(part);
				part = null;
				int last = count - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						JdG attachment = this.feg.ui().kJ(index);
						if (attachment.q())
						{
							part = new SBMIME.TElMessagePart(message, null);
							part.SetContentID(attachment.FA(), false);
							part.SetData(attachment.Fg(), 0, (attachment.Fg() == null) ? 0 : (attachment.Fg() as System.Array).Length);
							if (!aT.a(attachment.Fq()))
								part.SetContentDescription(attachment.Fq(), false);
							JTa.M(attachment, part);
							_.L(attachment, true, part);
							htmlPart.AddPart(part);
							// Each local is set to null once a parent part or the message owns it,
							// so only parts still held here reach the aT.j calls in finally.
							part = null;
						}
						index++;
					}
					while (index != last);
				}
			}
			else
			{
				htmlPart = new SBMIME.TElPlainTextPart(message, null);
				htmlPart.SetContentSubtype("html", false);
				htmlPart.SetText(this.feg.rr());
			}
			if (aT.a(this.feg.rm()))
			{
				plainPart = null;
				bodyPart = htmlPart;
				htmlPart = null;
			}
			else
			{
				plainPart = new SBMIME.TElPlainTextPart(message, null);
				plainPart.SetText(this.feg.rm());
				if (htmlPart == null)
				{
					bodyPart = plainPart;
					plainPart = null;
				}
				else
				{
					bodyPart = new SBMIME.TElMultiPartList(message, null);
					(bodyPart as SBMIME.TElMultiPartList).Boundary = _.f();
					bodyPart.SetContentSubtype("alternative", false);
					bodyPart.AddPart(plainPart);
					plainPart = null;
					bodyPart.AddPart(htmlPart);
					htmlPart = null;
				}
			}
			if (bodyPart == null)
				if (count == 0)
					mainPart = new SBMIME.TElPlainTextPart(message, null);
				else
				if (count == 1)
				{
					// With no body, the single attachment is used even when q() marks it inline.
					JdG attachment = this.feg.ui().kJ(0);
					mainPart = new SBMIME.TElMessagePart();
					_.e(attachment, mainPart);
				}
				else
				{
					mainPart = new SBMIME.TElMultiPartList(message, null);
					(mainPart as SBMIME.TElMultiPartList).Boundary = _.f();
					mainPart.SetContentSubtype("mixed", false);
					int last = count - 1;
					int index = 0;
					if (index <= last)
					{
						last++;
						do
						{
							JdG attachment = this.feg.ui().kJ(index);
							part = new SBMIME.TElMessagePart(message, null);
							_.e(attachment, part);
							mainPart.AddPart(part);
							part = null;
							index++;
						}
						while (index != last);
					}
				}
			else
			if (!this.feg.ul())
			{
				mainPart = bodyPart;
				bodyPart = null;
			}
			else
			{
				mainPart = new SBMIME.TElMultiPartList(message, null);
				(mainPart as SBMIME.TElMultiPartList).Boundary = _.f();
				mainPart.SetContentSubtype("mixed", false);
				mainPart.AddPart(bodyPart);
				bodyPart = null;
				int last = count - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						JdG attachment = this.feg.ui().kJ(index);
						if (!attachment.q())
						{
							part = new SBMIME.TElMessagePart(message, null);
							_.e(attachment, part);
							mainPart.AddPart(part);
							part = null;
						}
						index++;
					}
					while (index != last);
				}
			}
			message.SetMainPart(mainPart, false);
			mainPart = null;
		}
		finally
		{
			object __tmp_i = part;
			aT.j(ref __tmp_i);
			part = (SBMIME.TElMessagePart)__tmp_i;
			__tmp_i = plainPart;
			aT.j(ref __tmp_i);
			plainPart = (SBMIME.TElMessagePart)__tmp_i;
			__tmp_i = htmlPart;
			aT.j(ref __tmp_i);
			htmlPart = (SBMIME.TElMessagePart)__tmp_i;
			__tmp_i = bodyPart;
			aT.j(ref __tmp_i);
			bodyPart = (SBMIME.TElMessagePart)__tmp_i;
			__tmp_i = mainPart;
			aT.j(ref __tmp_i);
			mainPart = (SBMIME.TElMessagePart)__tmp_i;
		}
	}

	/// <summary>
	/// Writes one message to the stream. The checks run before any message object is created:
	/// stream, model, at least one From, and a non-empty Sender when there are several From
	/// addresses. Signing needs a certificate, and a private key unless external signing applies.
	/// Encryption needs recipients. AssembleMessage results 0 and 1 are accepted; any other code
	/// goes to aT.T, and exceptions go to zq.f with 22020097.
	/// </summary>
	protected void a(Stream stream)
	{
		Jef _ = this;
		if (stream == null)
			aT.Ed(1048577, "No output stream provided");
		if (this.feg == null)
			aT.Ed(1048578, "No mail message has been provided");
		Jdl from = _.Jr();
		if ((from == null) || (from.get_Count() == 0))
			aT.Ed(1048578, "The From address is empty" + "; at least one address is required");
		if ( (from.get_Count() > 1) &&  ((_.JM() != null) ? aT.a(_.JM().v()) : true))
			aT.Ed(1048578, "A non-empty Sender address is required in case of several From addresses");
		if (this.feh.c())
		{
			if ((this.fei == null) || (this.fei.sT() == null))
				aT.Ed(1048578, "No signing certificate is provided");
			if ( !this.fei.sT().PrivateKeyExists && !_.s())
				aT.Ed(1048581, "The certificate does not have an associated private key");
		}
		if (this.feh.v() && ((this.J == null) || (this.J.get_Count() == 0)))
			aT.Ed(1048578, "No encryption certificate(s) provided");
		SBMIME.TElMessage message = new SBMIME.TElMessage(false, this.feg.ry());
		try
		{
			_.U(0, "MailWriter.BeforeSetupStructure.Message", message);
			_.P(message);
			_.U(0, "MailWriter.AfterSetupStructure.Message", message);
			// Security has to follow P because the handler is attached to the main part that P
			// installs.
			_.e(message);
			_.U(0, "MailWriter.AfterSetupSecurity.Message", message);
			_.s(message);
			_.U(0, "MailWriter.AfterSetupHeader.Message", message);
			int result = 0;
			try
			{
				result = message.AssembleMessage(stream, this.fed, JTa.h(this.k), JTa.v(this.fej), JTa.v(this.I), false);
				_.U(0, "MailWriter.Assembled.Message", message);
			}
			catch (Exception ex)
			{
			    zq.f(ex, 22020097, "Failed to assemble the mail message");
			}
			if ( ((result != 0)) && !(result == 1))
				aT.T(22020097, "Failed to assemble a message with error code {0}", result);
			// Runs only after a successful assembly, so the model is never updated from a failed
			// write.
			_.U(message);
		}
		finally
		{
			object __tmp_i = message;
			aT.j(ref __tmp_i);
			message = (SBMIME.TElMessage)__tmp_i;
			__tmp_i = this.fek;
			aT.j(ref __tmp_i);
			this.fek = (SBCustomCertStorage.TElMemoryCertStorage)__tmp_i;
			__tmp_i = this.fel;
			aT.j(ref __tmp_i);
			this.fel = (SBCustomCertStorage.TElMemoryCertStorage)__tmp_i;
		}
	}

	/// <summary>
	/// Copies generated values back into the model. When the model had no explicit date, the
	/// generated Date header is parsed to UTC and stored, and rx is cleared through uy(false). The
	/// Message-ID is handled the same way through uT and uH(false). When aT.a holds for feg.ry(),
	/// the X-Mailer header value is stored in feg.fds.
	/// </summary>
	protected void U(SBMIME.TElMessage message)
	{
		SBMIME.TElMessageHeaderField field;
		if ( (this.feg.rx()) ? aT.a(this.feg.rE()) : true)
		{
			field = message.MainPart.Header.GetField("Date", 0);
			if (field != null)
			{
				DateTime date = aT.a();
				if (SBDateUtils.__Global.RFC822TimeStringToUniversalTime(field.Value, ref date))
				{
					this.feg.uC(aT.U(date));
					this.feg.uy(false);
				}
			}
		}
		if ( (this.feg.rA()) ? aT.a(this.feg.rO()) : true)
		{
			this.feg.uT(message.MessageID);
			this.feg.uH(false);
		}
		if (aT.a(this.feg.ry()))
		{
			field = message.MainPart.Header.GetField("X-Mailer", 0);
			if (field != null)
				this.feg.fds = field.Value;
		}
	}

	/// <summary>
	/// External signing is on for any fee.fad other than 0 and 1; for example, 2 enables it.
	/// </summary>
	protected bool s()
	{
		return ( !( ((this.fee.fad == 0)) || ((this.fee.fad == 1))));
	}

      /// <summary>
      /// Reads the four configuration names handled here as strings; every other name goes to the
      /// base class.
      /// </summary>
      protected override String EQ(String name)
        {
			if (aT.EW(name, "BitsInKey"))
				return xT().xA(this.feh.n());
			if (aT.EW(name, "IncludeSigningCertificate"))
				return xT().xA(this.fef);
			if (aT.EW(name, "TempPath"))
				return xT().xA(this.R);
			if (aT.EW(name, "TestMode"))
				return xT().xA(this.fen);
            return base.EQ(name);
		}
      /// <summary>
      /// Sets those same four names. BitsInKey is stored in feh, where e() reads it back through
      /// feh.n().
      /// </summary>
      protected override void S(string name, string value)
        {
			if (aT.EW(name, "BitsInKey"))
			  this.feh.X(xT().K(value));
			else
			if (aT.EW(name, "IncludeSigningCertificate"))
			  this.fef = xT().q(value);
			else
			if (aT.EW(name, "TempPath"))
			  this.R = xT().L(value);
			else
			if (aT.EW(name, "TestMode"))
			  this.fen = xT().q(value);
			else
			  base.S(name, value);
			
		}

		/// <summary>
		/// Runs the base reset first and then restores this class's defaults through U.
		/// </summary>
		protected override void xN()
		{
		  Jef _ = this;
		  base.xN();
		  _.U();
		}

		/// <summary>
		/// OnRemoteSign callback. A sender that is not a TElCAdESSignatureProcessor gives a null
		/// processor, so f sends empty hash-algorithm and parameter strings.
		/// </summary>
		protected void P(object sender, byte[] hash, ref byte[] signature)
		{
		  Jef _ = this;
		  SBCAdES.TElCAdESSignatureProcessor processor;
		  if (sender is SBCAdES.TElCAdESSignatureProcessor)
			processor =  sender as SBCAdES.TElCAdESSignatureProcessor;
		  else
			processor = null;
		  signature = _.f(processor, hash);
		  
		}

		/// <summary>
		/// OnSign callback that switches the processor to remote signing. fee.PI() 0 picks PKCS#1
		/// and 1 picks CMS; any other value leaves the type unchanged. It then creates a baseline-B
		/// signature with the stored certificate.
		/// </summary>
		protected void P(object sender, SBCAdES.TElCAdESSignatureProcessor processor)
		{
		  if (processor == null)
			return;
		  processor.OnRemoteSign += new SBCAdES.TSBCAdESRemoteSignEvent(P);
		  processor.RemoteSigningMode = true;
		  switch (this.fee.PI())
		  {
			case 0:  processor.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1; break;
			case 1:  processor.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstCMS; break;
		  }
		  processor.RemoteSigningParams.ExternalHashCalculation = this.fee.Pq();
		  processor.CreateBaselineB(this.fei.sT());
		  
		}

		/// <summary>
		/// The owned objects are created before U runs, because U calls Clear and the reset methods
		/// on them.
		/// </summary>
		public Jef(object owner, object context) : base(owner, context)
		{
		  Jef _ = this;
		  if (owner is JeJ)
			_.K =  owner as JeJ;
		  JTa.uN();
		  _.J = new JJN();
		  _.fee = new Jfe();
		  _.feg = new JdX();
		  _.feh = new Jdz();
		  _.E = new JJN();
		  _.fei = null;
		  _.fek = null;
		  _.fel = null;
		  _.U();
		  Jfd.e().X();
		}

		public override void xC()
		{
		  Jef _ = this;
		  object __tmp_i;
		  __tmp_i = _.feg;
		  aT.j(ref __tmp_i);
		  _.feg = (JdX)__tmp_i;
		  __tmp_i = _.J;
		  aT.j(ref __tmp_i);
		  _.J = (JJN)__tmp_i;
		  __tmp_i = _.fee;
		  aT.j(ref __tmp_i);
		  _.fee = (Jfe)__tmp_i;
		  __tmp_i = _.feh;
		  aT.j(ref __tmp_i);
		  _.feh = (Jdz)__tmp_i;
		  __tmp_i = _.fei;
		  aT.j(ref __tmp_i);
		  _.fei = (JJP)__tmp_i;
		  __tmp_i = _.E;
		  aT.j(ref __tmp_i);
		  _.E = (JJN)__tmp_i;
		  __tmp_i = _.fek;
		  aT.j(ref __tmp_i);
		  _.fek = (SBCustomCertStorage.TElMemoryCertStorage)__tmp_i;
		  __tmp_i = _.fel;
		  aT.j(ref __tmp_i);
		  _.fel = (SBCustomCertStorage.TElMemoryCertStorage)__tmp_i;
		  base.xC();
		}

		/// <summary>
		/// Resets the message model, certificates and output settings. Unlike U, it leaves fee and
		/// feh untouched.
		/// </summary>
		public void M()
		{
		  Jef _ = this;
		  _.feg.kZ();
		  _.I = 0;
		  _.fed = "utf-8";
		  _.J.Clear();
		  _.k = 0;
		  _.fef = true;
		  _.V = aT.e();
		  _.x = aT.e();
		  object __tmp_i;
		  __tmp_i = _.fei;
		  aT.j(ref __tmp_i);
		  _.fei = (JJP)__tmp_i;
		  _.E.Clear();
		  _.R = aT.e();
		  _.fej = 0;
		  __tmp_i = _.fek;
		  aT.j(ref __tmp_i);
		  _.fek = (SBCustomCertStorage.TElMemoryCertStorage)__tmp_i;
		  __tmp_i = _.fel;
		  aT.j(ref __tmp_i);
		  _.fel = (SBCustomCertStorage.TElMemoryCertStorage)__tmp_i;
		  _.fem = 0;
		  _.fen = false;
		}

		/// <summary>
		/// Delegates to feg and returns its int result unchanged, as do the next two overloads.
		/// </summary>
		public int j(byte[] data)
		{
		  Jef _ = this;
		  return _.feg.kJ(data);
		}

		public int M(string name)
		{
		  Jef _ = this;
		  return _.feg.kE(name);
		}

		public int a(string name, byte[] data)
		{
		  Jef _ = this;
		  return _.feg.K(name, data);
		}

		/// <summary>
		/// Opens the file through zq.s and writes into it; the stream reaches aT.j in finally
		/// whether or not writing fails.
		/// </summary>
		public void c(string fileName)
		{
		  Jef _ = this;
		  Stream stream = zq.s(fileName);
		  try
		  {
			_.a(stream);
		  }
		  
		  finally
		  {
			object __tmp_i = stream;
			aT.j(ref __tmp_i);
			stream = (Stream)__tmp_i;
		  }
		}

		public void L(Stream stream)
		{
		  Jef _ = this;
		  _.a(stream);
		}

		/// <summary>
		/// Writes into an in-memory stream and returns its contents as read by zq.j.
		/// </summary>
		public byte[] P()
		{
		  Jef _ = this;
		  MemoryStream stream = new MemoryStream();
		  try
		  {
			_.a(stream);
			return zq.j(stream);
		  }
		  
		  finally
		  {
			object __tmp_i = stream;
			aT.j(ref __tmp_i);
			stream = (MemoryStream)__tmp_i;
		  }
		}

		public int w()
		{
		  Jef _ = this;
		  return _.I;
		}

		public Jdo c()
		{
		  Jef _ = this;
		  return _.feg.ui();
		}

		public Jdl q()
		{
		  Jef _ = this;
		  return _.feg.uB();
		}

		public Jdl b()
		{
		  Jef _ = this;
		  return _.feg.uZ();
		}

		public override string kg()
		{
		  Jef _ = this;
		  return _.fed;
		}

		public JJN Y()
		{
		  Jef _ = this;
		  return _.J;
		}

		public Jdl G()
		{
		  Jef _ = this;
		  return _.feg.ru();
		}

		public int o()
		{
		  Jef _ = this;
		  return _.k;
		}

		public string X()
		{
		  Jef _ = this;
		  return _.V;
		}

		public JdX a()
		{
		  Jef _ = this;
		  return _.feg;
		}


		public zo z()
		{
		  Jef _ = this;
		  return _.feg.rg();
		}

		public Jdl JU()
		{
		  Jef _ = this;
		  return _.feg.rd();
		}

		public Jdz JJ()
		{
		  Jef _ = this;
		  return _.feh;
		}

		public JdY Jf()
		{
		  Jef _ = this;
		  return _.feg.rp();
		}

		public Jdl Jd()
		{
		  Jef _ = this;
		  return _.feg.rW();
		}

		public JJP Je()
		{
		  Jef _ = this;
		  return _.fei;
		}

		public JJN Js()
		{
		  Jef _ = this;
		  return _.E;
		}

		public int JH()
		{
		  Jef _ = this;
		  return _.fej;
		}

		public Jfe JV()
		{
		  Jef _ = this;
		  return _.fee;
		}

		public string Ji()
		{
		  Jef _ = this;
		  return _.x;
		}

		/// <summary>
		/// Accepts only 0..3: -1 and 4 both go to aT.Ed with 1048580. kN and kU apply the same
		/// range.
		/// </summary>
		public void X(int value)
		{
		  Jef _ = this;
		  if ( (value >= 0) ?  ((value > 3)) : true)
			aT.Ed(1048580, "Invalid mail encoding");
		  _.I = value;
		}

		public void h(Jdo value)
		{
		  Jef _ = this;
		  _.feg.ur(value);
		}

		public void v(Jdl value)
		{
		  Jef _ = this;
		  _.feg.uO(value);
		}

		public void kf(Jdl value)
		{
		  Jef _ = this;
		  _.feg.uA(value);
		}

		public void kk(string value)
		{
		  Jef _ = this;
		  if (aT.a(value))
		  {
			_.fed = "utf-8";
			return;
		  }
		  _.fed = value;
		  
		}

		/// <summary>
		/// Passing J itself does nothing. null clears J, and any other list is copied into the
		/// existing J through Ep, so the instance returned by Y stays valid.
		/// </summary>
		public void ks(JJN value)
		{
		  Jef _ = this;
		  if ((object)value == (object)_.J)
			return;
		  if (value == null)
			_.J.Clear();
		  else
			_.J.Ep(value);
		  
		}

		public void kr(Jdl value)
		{
		  Jef _ = this;
		  _.feg.um(value);
		}

		public void kN(int value)
		{
		  Jef _ = this;
		  if ( (value >= 0) ?  ((value > 3)) : true)
			aT.Ed(1048580, "Invalid mail encoding");
		  _.k = value;
		}

		public void kd(string value)
		{
		  Jef _ = this;
		  _.V = value;
		}

		/// <summary>
		/// Same pattern as ks for the message model: its own instance is ignored, null clears it
		/// through kZ, and any other model is copied in through ES.
		/// </summary>
		public void ke(JdX value)
		{
		  Jef _ = this;
		  if ((object)value == (object)_.feg)
			return;
		  if (value == null)
			_.feg.kZ();
		  else
			_.feg.ES(value);
		  
		}

		public void ky(zo value)
		{
		  Jef _ = this;
		  _.feg.up(value);
		}

		public void kW(Jdl value)
		{
		  Jef _ = this;
		  _.feg.ui(value);
		}

		public void ki(JdY value)
		{
		  Jef _ = this;
		  _.feg.uZ(value);
		}

		public void kP(Jdl value)
		{
		  Jef _ = this;
		  _.feg.rJ(value);
		}

		/// <summary>
		/// Stores a private clone of the certificate. The same instance is ignored, the old holder
		/// goes to aT.j first, and null leaves no certificate.
		/// </summary>
		public void ka(JJP value)
		{
		  Jef _ = this;
		  if ((object)value == (object)_.fei)
			return;
		  object __tmp_i;
		  __tmp_i = _.fei;
		  aT.j(ref __tmp_i);
		  _.fei = (JJP)__tmp_i;
		  if (value == null)
			return;
		  _.fei = new JJP();
		  value.sT().Clone(_.fei.sT(), true);
		}

		/// <summary>
		/// Same copy-in-place rule as ks, applied to the extra certificates in E.
		/// </summary>
		public void kg(JJN value)
		{
		  Jef _ = this;
		  if ((object)value == (object)_.E)
			return;
		  if (value == null)
			_.E.Clear();
		  else
			_.E.Ep(value);
		  
		}

		public void kU(int value)
		{
		  Jef _ = this;
		  if ( (value >= 0) ?  ((value > 3)) : true)
			aT.Ed(1048580, "Invalid mail encoding");
		  _.fej = value;
		}

		public void kO(string value)
		{
		  Jef _ = this;
		  _.x = value;
		}

		/// <summary>
		/// Alias of G, used by a(stream) for the From check.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public Jdl Jr()
		{
		  Jef _ = this;
		  return _.G();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void kj(JdX value)
		{
		  Jef _ = this;
		  _.ke(value);
		}

		/// <summary>
		/// Alias of Jf, used by a(stream) for the Sender check.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public JdY JM()
		{
		  Jef _ = this;
		  return _.Jf();
		}

        /// <summary>
        /// Every instance returns the single shared descriptor held in sq.I.
        /// </summary>
        public override aN.sd xT()
        {
            return Jef.sq.I;
        }

		/// <summary>
		/// Descriptor for Jef: xH reports typeof(Jef) and p constructs a new Jef for a given owner
		/// and context.
		/// </summary>
		public class sq : za.se
		{
          internal static readonly Jef.sq I = new Jef.sq();
			  public sq() { }

          public override Type xH()
          {
            return typeof(Jef);
          }

          public override object p(object owner, object context)
          {
            return new Jef(owner, context);
          }

          public override void xd()
          {
            base.xd();
          }

          public override void xS()
          {
            base.xS();
          }
		}

    }

/// <summary>
/// Settings item copied by ES. L sets the defaults, including O = 3 and P = 1.
/// </summary>
public class Jed : aw
  {
    protected internal int feo = 0;
    protected internal int O = 0;
    protected internal System.DateTime fep;
    protected internal bool feq = false;
    protected internal String fer;
    protected internal string k;
    protected internal int P = 0;
    protected internal bool fes = false;
    protected internal String s;
    protected internal void L()
	{
		Jed _ = this;
		_.feo = 0;
		_.O = 3;
		_.fep = aT.a();
		_.feq = false;
		_.fer = aT.e();
		_.k = aT.e();
		_.P = 1;
		_.fes = false;
		_.s = aT.e();
	}

	/// <summary>
	/// A null source restores the defaults. A source that is not a Jed goes to aT.c() before
	/// base.ES. Otherwise every field is copied, and the date is cloned through DateTimeClone.
	/// </summary>
	public override void ES(aw source)
	{
		Jed _ = this;
		if (source == null)
		{
			_.L();
			return;
		}
		if (!(source is Jed))
			aT.c();
		base.ES(source);
		_.feo = (source as Jed).feo;
		_.O = (source as Jed).O;
		_.fep = SBDateUtils.__Global.DateTimeClone((source as Jed).fep);
		_.feq = (source as Jed).feq;
		_.fer = (source as Jed).fer;
		_.k = (source as Jed).k;
		_.P = (source as Jed).P;
		_.fes = (source as Jed).fes;
		_.s = (source as Jed).s;
	}


      public override aw xV()
      {
			return new Jed();
		}
		public Jed() 
		{
		  Jed _ = this;
		  _.L();
		}

      public override void xC()
      {
			  base.xC();
      }

    public int q()
	{
		Jed _ = this;
		return _.feo;
	}

	public int I()
	{
		Jed _ = this;
		return _.O;
	}

	/// <summary>
	/// Returns fep converted through aT.U rather than the raw DateTime.
	/// </summary>
	public string Y()
	{
		Jed _ = this;
		return aT.U(_.fep);
	}

	public bool b()
	{
		Jed _ = this;
		return _.feq;
	}

	public string K()
	{
		Jed _ = this;
		return _.fer;
	}

	public string a()
	{
		Jed _ = this;
		return _.k;
	}

	public int w()
	{
		Jed _ = this;
		return _.P;
	}

	public bool G()
	{
		Jed _ = this;
		return _.fes;
	}

	public string n()
	{
		Jed _ = this;
		return _.s;
	}

	[System.Runtime.CompilerServices.SpecialName]
	public int R()
	{
		Jed _ = this;
		return _.q();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public int v()
	{
		Jed _ = this;
		return _.I();
	}

	[System.Runtime.CompilerServices.SpecialName]
	public int f()
	{
		Jed _ = this;
		return _.w();
	}

  }


public class Jee : ac,IList
  {
    public override ac xy()
    {
      return new Jee();
    }

    /// <summary>
    /// Returns a fresh Jed, the item type paired with this list.
    /// </summary>
    public override aw xg()
    {
      return new Jed();
    }

	public Jee() 
	{
	}

    public override void xC()
    {
      base.xC();
    }

  }


}
