/*
 * Builds a MIME message from the model in H and writes it to a stream. g validates the inputs,
 * then runs a fixed sequence on a fresh TElMessage: c assembles the part tree from the text bodies
 * and attachments, k installs an S/MIME handler when dem asks for signing or encryption, n copies
 * header fields, and AssembleMessage writes the result, with P raised under a named event around
 * each stage. Afterwards s copies the generated Date, Message-ID and X-Mailer back into H.
 * Certificate stores dep and b live for a single g call, and the TestMode setting switches part
 * boundaries to a counter-based form.
 */
namespace sbx200d
{
	using System ;
	public partial class TNK : sbx200d.Cd
	{
		/// <summary>
		/// Set only when the owner passed to the constructor is a TNe; otherwise it stays null.
		/// </summary>
		protected sbx200d.TNe K ;
		protected int del ;
		protected string M ;
		protected sbx200d.iF v ;
		protected int x ;
		/// <summary>
		/// IncludeSigningCertificate, default true; k applies it unless den holds extra
		/// certificates.
		/// </summary>
		protected bool e ;
		protected sbx200d.TNP H ;
		protected string N ;
		protected sbx200d.TNi dem ;
		protected sbx200d.dM S ;
		protected sbx200d.iF den ;
		/// <summary>
		/// TempPath setting, stored and reported through Cv and G.
		/// </summary>
		protected string deo ;
		protected int C ;
		protected string u ;
		/// <summary>
		/// Per-call certificate stores: k fills dep for encryption from v and b for signing from S
		/// and den, and g releases both in its finally block.
		/// </summary>
		protected SBCustomCertStorage.TElMemoryCertStorage dep ;
		protected SBCustomCertStorage.TElMemoryCertStorage b ;
		protected sbx200d.MZ i ;
		/// <summary>
		/// Boundary counter for TestMode; only the constructor resets it, so numbering continues
		/// across successive writes.
		/// </summary>
		protected int B ;
		protected bool O ;
		/// <summary>
		/// With TestMode on, B is incremented before use, so a fresh object's first boundary ends
		/// with OL(1) and its second with OL(2); with it off, ga.j() supplies the value.
		/// </summary>
		protected string s ()
		{
			if ( O )
			{
				B ++ ;
				return "---=_Test_Boundary_" + sbx200d.ga.OL ( B ) ;
			}
			else
				return sbx200d.ga.j () ;
		}
		/// <summary>
		/// Lazily creates the message model; load calls and non-null setters depend on it, while g
		/// instead reports an error when H is missing.
		/// </summary>
		protected void V ()
		{
			if ( H == null )
				H = new sbx200d.TNP () ;
		}
		/// <summary>
		/// A nonzero dem.y() is returned as given; otherwise the factory's default key length for
		/// the configured algorithm is converted from bytes to bits, so a default of 16 bytes
		/// yields 128.
		/// </summary>
		protected int o ()
		{
			int keyLength = 0 ;
			int blockLength = 0 ;
			int bits ;
			if ( dem.y () != 0 )
			{
				bits = dem.y () ;
				return bits ;
			}
			int algorithm = sbx200d.ZR.bm ( dem.MM () ) ;
			SBSymmetricCrypto.TElSymmetricCryptoFactory factory = new SBSymmetricCrypto.TElSymmetricCryptoFactory () ;
			try
			{
				factory.GetDefaultKeyAndBlockLengths ( algorithm , ref keyLength , ref blockLength ) ;
				bits = keyLength * 8 ;
			}
			finally
			{
				object obj = factory ;
				sbx200d.ga.L ( ref obj ) ;
				factory = (SBSymmetricCrypto.TElSymmetricCryptoFactory) obj ;
			}
			return bits ;
		}
		/// <summary>
		/// Copies H's header data onto message: the Sender only when H.rr() exists and its n() is
		/// false, the address lists through E, each optional text header only when set, Priority
		/// always, and the custom fields in list order.
		/// </summary>
		protected void n ( SBMIME.TElMessage message )
		{
			sbx200d.TNK self = this ;
			if ( H.rr () != null && ! H.rr ().n () )
				message.Sender.AddAddress ( H.rr ().u () , H.rr ().d () ) ;
			self.E ( H.JS () , message.From ) ;
			self.E ( H.rt () , message.To_ ) ;
			self.E ( H.Jm () , message.CC ) ;
			self.E ( H.Jo () , message.BCC ) ;
			self.E ( H.rL () , message.ReplyTo ) ;
			if ( ! sbx200d.ga.f ( H.JQ () ) )
				message.SetComments ( H.JQ () ) ;
			string dateText = H.Ji () ;
			if ( ! sbx200d.ga.f ( dateText ) )
				message.SetDate ( sbx200d.ga.y ( dateText ) ) ;
			if ( H.JA () )
				message.RequestDeliveryReceipt = true ;
			if ( ! sbx200d.ga.f ( H.JP () ) )
				message.MessageID = H.JP () ;
			if ( ! sbx200d.ga.f ( H.Jw () ) )
				message.SetInReplyTo ( H.Jw () ) ;
			if ( ! sbx200d.ga.f ( H.Jd () ) )
				message.SetKeywords ( H.Jd () ) ;
			if ( ! sbx200d.ga.f ( N ) )
				message.MainPart.SetFieldValue ( "X-Mailer" , N , true ) ;
			message.Priority = sbx200d.TaC.b ( H.JH () ) ;
			if ( H.Jb () )
				message.RequestReadReceipt = true ;
			if ( ! sbx200d.ga.f ( H.JZ () ) )
				message.SetReferences ( H.JZ () ) ;
			if ( ! sbx200d.ga.f ( H.rJ () ) )
				message.SetReturnPath ( H.rJ () ) ;
			if ( ! sbx200d.ga.f ( H.rN () ) )
				message.SetSubject ( H.rN () ) ;
			if ( H.JV () != null )
			{
				// The do-while with last raised by one visits indexes 0 through Count - 1; an
				// empty list skips the loop because 0 <= -1 fails.
				int last = H.JV ().get_Count () - 1 ;
				int index = 0 ;
				if ( index <= last )
				{
					last ++ ;
					do
					{
						sbx200d.CY field = H.JV ().t ( index ) ;
						message.MainPart.Header.AddField ( field.n () , field.u () , false ) ;
						index ++ ;
					}
					while ( index != last ) ;
				}
			}
		}
		/// <summary>
		/// Rebuilds target from addresses: either argument null leaves target untouched, while an
		/// empty list still clears it.
		/// </summary>
		protected void E ( sbx200d.TNW addresses , SBMIME.TElMailAddressList target )
		{
			if ( addresses != null ? target == null : true )
				return ;
			target.Clear () ;
			if ( addresses.get_Count () == 0 )
				return ;
			SBStringList.TElStringList groups = new SBStringList.TElStringList () ;
			try
			{
				groups.CaseSensitive = false ;
				int last = addresses.get_Count () - 1 ;
				int index = 0 ;
				if ( index <= last )
				{
					last ++ ;
					do
					{
						sbx200d.TNo address = addresses.E ( index ) ;
						// Addresses with no group name go straight into target; the rest are
						// gathered per group name, matched case-insensitively, so "Team" and
						// "team" share one group created at its first appearance and placed in
						// target in that order.
						if ( sbx200d.ga.f ( address.y () ) )
							target.AddAddress ( address.u () , address.d () ) ;
						else
						{
							int groupIndex = groups.IndexOf ( address.y () ) ;
							SBMIME.TElMailAddressGroup group ;
							if ( ! ( groupIndex < 0 ) )
								group = groups.get_Objects ( groupIndex ) as SBMIME.TElMailAddressGroup ;
							else
							{
								group = new SBMIME.TElMailAddressGroup () ;
								group.Name = address.y () ;
								target.AddGroup ( group , false ) ;
								groups.AddObject ( group.Name , group ) ;
							}
							group.AddAddress ( address.u () , address.d () ) ;
						}
						index ++ ;
					}
					while ( index != last ) ;
				}
			}
			finally
			{
				object obj = groups ;
				sbx200d.ga.L ( ref obj ) ;
				groups = (SBStringList.TElStringList) obj ;
			}
		}
		/// <summary>
		/// Fills part as a standalone attachment: null data yields a zero-length body, Content-ID
		/// and description are set only when present, and the disposition comes from J with inline
		/// off.
		/// </summary>
		protected void I ( sbx200d.TNY attachment , SBMIME.TElMessagePart part )
		{
			sbx200d.TNK self = this ;
			SBMIME.TElMessagePart target = part ;
			byte [] data = attachment.h () ;
			int offset = 0 ;
			byte [] dataForLength = attachment.h () ;
			int length ;
			if ( dataForLength != null )
				length = dataForLength.Length ;
			else
			{
				length = 0 ;
			}
			target.SetData ( data , offset , length ) ;
			if ( ! sbx200d.ga.f ( attachment.ik () ) )
				part.SetContentID ( attachment.ik () , false ) ;
			if ( ! sbx200d.ga.f ( attachment.n () ) )
				part.SetContentDescription ( attachment.n () , false ) ;
			// When no content type is given, "application" is set on the part, and the subtype
			// falls back to "octet-stream".
			if ( sbx200d.ga.f ( attachment.m () ) )
			{
				part.SetContentType ( "application" , false ) ;
				if ( sbx200d.ga.f ( attachment.u () ) )
					part.SetContentSubtype ( "octet-stream" , false ) ;
				else
					part.SetContentSubtype ( attachment.u () , false ) ;
			}
			else
			{
				part.SetContentType ( attachment.m () , false ) ;
				part.SetContentSubtype ( attachment.u () , false ) ;
			}
			self.J ( attachment , false , part ) ;
		}
		/// <summary>
		/// The disposition type is set first, then its parameters are cleared and rebuilt, so
		/// earlier parameters never survive; if no Content-Disposition field is found afterwards,
		/// no parameters are added.
		/// </summary>
		protected void J ( sbx200d.TNY attachment , bool inline , SBMIME.TElMessagePart part )
		{
			if ( inline )
				part.SetContentDisposition ( "inline" , true ) ;
			else
				part.SetContentDisposition ( "attachment" , true ) ;
			SBMIME.TElMessageHeaderField field = part.Header.GetField ( "Content-Disposition" , 0 ) ;
			if ( field == null )
				return ;
			field.ClearParams () ;
			if ( ! sbx200d.ga.f ( attachment.Z () ) )
				field.AddParam ( "filename" , attachment.Z () ) ;
			// Each date is written only when ga.b reports false for it, formatted by
			// UniversalDateTimeToRFC822DateTimeString.
			if ( ! sbx200d.ga.b ( attachment.c () ) )
				field.AddParam ( "creation-date" , SBUtils.__Global.UniversalDateTimeToRFC822DateTimeString ( attachment.c () ) ) ;
			if ( ! sbx200d.ga.b ( attachment.ii () ) )
				field.AddParam ( "modification-date" , SBUtils.__Global.UniversalDateTimeToRFC822DateTimeString ( attachment.ii () ) ) ;
			if ( ! sbx200d.ga.b ( attachment.ia () ) )
				field.AddParam ( "read-date" , SBUtils.__Global.UniversalDateTimeToRFC822DateTimeString ( attachment.ia () ) ) ;
			// A size of 0 is still written; only negative sizes are omitted.
			if ( attachment.@if () >= 0 )
				field.AddParam ( "size" , sbx200d.ga.Oh ( attachment.@if () ) ) ;
		}
		/// <summary>
		/// Installs an S/MIME handler on the main part only when dem asks for signing, encryption
		/// or both; with neither, the message is left without a handler.
		/// </summary>
		protected void k ( SBMIME.TElMessage message )
		{
			sbx200d.TNK self = this ;
			if ( ! dem.MW () && ! dem.MQ () )
				return ;
			SBSMIMECore.TElMessagePartHandlerSMime handler = new SBSMIMECore.TElMessagePartHandlerSMime ( null ) ;
			if ( dem.MW () )
			{
				handler.EncoderSigned = true ;
				// Clear-format signing is used only when dem.MX() is 0.
				handler.EncoderSignOnlyClearFormat = dem.MX () == 0 ;
				handler.EncoderMicalg = dem.Mi () ;
				handler.EncoderSignBeforeCrypt = dem.MT () ;
				handler.EncoderSignTime = SBUtils.__Global.DateTimeClone ( dem.Z () ) ;
				handler.EncoderSignRootHeader = dem.Mj () ;
				handler.EncoderIgnoreCertAddress = true ;
				b = new SBCustomCertStorage.TElMemoryCertStorage ( (System.ComponentModel.Component) null ) ;
				b.Add ( (SBX509.TElX509Certificate) S.ai_ , true ) ;
				handler.EncoderIncludeCertificate = e ;
				// Extra certificates in den are added to b and force both certificate-inclusion
				// flags on, overriding e.
				if ( den != null && ! ( den.get_Count () == 0 ) )
				{
					sbx200d.id.T ( den , b , false ) ;
					handler.EncoderIncludeCertificate = true ;
					handler.EncoderIncludeIssuerCertificates = true ;
				}
				handler.EncoderSignCertStorage = b ;
			}
			if ( dem.MQ () )
			{
				handler.EncoderCrypted = true ;
				handler.EncoderCryptBitsInKey = self.o () ;
				handler.EncoderCryptAlgorithm = sbx200d.ZR.bm ( dem.MM () ) ;
				handler.EncoderAlignEncryptedKey = true ;
				dep = new SBCustomCertStorage.TElMemoryCertStorage ( (System.ComponentModel.Component) null ) ;
				// dep is filled from v via id.T; g has already required v to be non-empty when
				// encrypting.
				sbx200d.id.T ( v , dep , true ) ;
				handler.EncoderCryptCertStorage = dep ;
			}
			message.MainPart.MessagePartHandler = handler ;
		}
		/// <summary>
		/// Chooses the MIME tree from the HTML text JC, the plain text Jx and the attachments. HTML
		/// with Jy set becomes multipart/related holding the HTML and each attachment whose a() is
		/// true; plain and HTML together become multipart/alternative. With no body, 0 attachments
		/// give an empty text part, 1 gives the attachment itself, more give multipart/mixed. With
		/// a body and JU set, multipart/mixed holds the body then each attachment whose a() is
		/// false; with JU clear, the remaining attachments are left out.
		/// </summary>
		protected void c ( SBMIME.TElMessage message )
		{
			sbx200d.TNK self = this ;
			SBMIME.TElMessagePart plainPart = null ;
			SBMIME.TElMessagePart htmlPart = null ;
			SBMIME.TElMessagePart bodyPart = null ;
			SBMIME.TElMessagePart tempPart = null ;
			SBMIME.TElMessagePart mainPart = null ;
			int count = H.Jf () . get_Count () ;
			try
			{
				int last , index ;
				sbx200d.TNY attachment ;
				if ( sbx200d.ga.f ( H.JC () ) )
					htmlPart = null ;
				else
					if ( H.Jy () )
					{
						htmlPart = new SBMIME.TElMultiPartList () ;
						( htmlPart as SBMIME.TElMultiPartList ).Boundary = self.s () ;
						htmlPart.SetContentSubtype ( "related" , false ) ;
						tempPart = new SBMIME.TElPlainTextPart () ;
						tempPart.SetContentSubtype ( "html" , false ) ;
						tempPart.SetText ( H.JC () ) ;
						htmlPart.AddPart ( tempPart ) ;
						// Each part is nulled right after AddPart so the finally block releases
						// only parts not yet attached to a parent.
						tempPart = null ;
						last = count - 1 ;
						index = 0 ;
						if ( index <= last )
						{
							last ++ ;
							do
							{
								attachment = H.Jf ().b ( index ) ;
								if ( attachment.a () )
								{
									tempPart = new SBMIME.TElMessagePart ( message , (SBMIME.TElMessagePart) null ) ;
									tempPart.SetContentID ( attachment.ik () , false ) ;
									SBMIME.TElMessagePart dataPart = tempPart ;
									byte [] data = attachment.h () ;
									int offset = 0 ;
									byte [] dataForLength = attachment.h () ;
									int length ;
									if ( dataForLength != null )
										length = dataForLength.Length ;
									else
									{
										length = 0 ;
									}
									dataPart.SetData ( data , offset , length ) ;
									if ( ! sbx200d.ga.f ( attachment.n () ) )
										tempPart.SetContentDescription ( attachment.n () , false ) ;
									sbx200d.TaC.d ( attachment , tempPart ) ;
									self.J ( attachment , true , tempPart ) ;
									htmlPart.AddPart ( tempPart ) ;
									tempPart = null ;
								}
								index ++ ;
							}
							while ( index != last ) ;
						}
					}
					else
					{
						htmlPart = new SBMIME.TElPlainTextPart ( message , (SBMIME.TElMessagePart) null ) ;
						htmlPart.SetContentSubtype ( "html" , false ) ;
						htmlPart.SetText ( H.JC () ) ;
					}
				// Without plain text the HTML part, possibly null, becomes the body; without HTML
				// the plain part alone does.
				if ( sbx200d.ga.f ( H.Jx () ) )
				{
					plainPart = null ;
					bodyPart = htmlPart ;
					htmlPart = null ;
				}
				else
				{
					plainPart = new SBMIME.TElPlainTextPart ( message , (SBMIME.TElMessagePart) null ) ;
					plainPart.SetText ( H.Jx () ) ;
					if ( htmlPart == null )
					{
						bodyPart = plainPart ;
						plainPart = null ;
					}
					else
					{
						bodyPart = new SBMIME.TElMultiPartList ( message , (SBMIME.TElMessagePart) null ) ;
						( bodyPart as SBMIME.TElMultiPartList ).Boundary = self.s () ;
						bodyPart.SetContentSubtype ( "alternative" , false ) ;
						bodyPart.AddPart ( plainPart ) ;
						plainPart = null ;
						bodyPart.AddPart ( htmlPart ) ;
						htmlPart = null ;
					}
				}
				if ( bodyPart == null )
					if ( count == 0 )
						mainPart = new SBMIME.TElPlainTextPart ( message , (SBMIME.TElMessagePart) null ) ;
					else
						if ( count == 1 )
						{
							attachment = H.Jf ().b ( 0 ) ;
							mainPart = new SBMIME.TElMessagePart () ;
							self.I ( attachment , mainPart ) ;
						}
						else
						{
							mainPart = new SBMIME.TElMultiPartList ( message , (SBMIME.TElMessagePart) null ) ;
							( mainPart as SBMIME.TElMultiPartList ).Boundary = self.s () ;
							mainPart.SetContentSubtype ( "mixed" , false ) ;
							last = count - 1 ;
							index = 0 ;
							if ( index <= last )
							{
								last ++ ;
								do
								{
									attachment = H.Jf ().b ( index ) ;
									tempPart = new SBMIME.TElMessagePart ( message , (SBMIME.TElMessagePart) null ) ;
									self.I ( attachment , tempPart ) ;
									mainPart.AddPart ( tempPart ) ;
									tempPart = null ;
									index ++ ;
								}
								while ( index != last ) ;
							}
						}
				else
					if ( ! H.JU () )
					{
						mainPart = bodyPart ;
						bodyPart = null ;
					}
					else
					{
						// For plain text, HTML with Jy and JU set, one inline and one regular
						// attachment, the result is mixed[alternative[plain, related[html,
						// inline]], regular].
						mainPart = new SBMIME.TElMultiPartList ( message , (SBMIME.TElMessagePart) null ) ;
						( mainPart as SBMIME.TElMultiPartList ).Boundary = self.s () ;
						mainPart.SetContentSubtype ( "mixed" , false ) ;
						mainPart.AddPart ( bodyPart ) ;
						bodyPart = null ;
						last = count - 1 ;
						index = 0 ;
						if ( index <= last )
						{
							last ++ ;
							do
							{
								attachment = H.Jf ().b ( index ) ;
								if ( ! attachment.a () )
								{
									tempPart = new SBMIME.TElMessagePart ( message , (SBMIME.TElMessagePart) null ) ;
									self.I ( attachment , tempPart ) ;
									mainPart.AddPart ( tempPart ) ;
									tempPart = null ;
								}
								index ++ ;
							}
							while ( index != last ) ;
						}
					}
				message.SetMainPart ( mainPart , false ) ;
				mainPart = null ;
			}
			finally
			{
				object obj = tempPart ;
				sbx200d.ga.L ( ref obj ) ;
				tempPart = (SBMIME.TElMessagePart) obj ;
				obj = plainPart ;
				sbx200d.ga.L ( ref obj ) ;
				plainPart = (SBMIME.TElMessagePart) obj ;
				obj = htmlPart ;
				sbx200d.ga.L ( ref obj ) ;
				htmlPart = (SBMIME.TElMessagePart) obj ;
				obj = bodyPart ;
				sbx200d.ga.L ( ref obj ) ;
				bodyPart = (SBMIME.TElMessagePart) obj ;
				obj = mainPart ;
				sbx200d.ga.L ( ref obj ) ;
				mainPart = (SBMIME.TElMessagePart) obj ;
			}
		}
		/// <summary>
		/// Checks run in order: stream, H, at least one From address, a non-empty Sender when From
		/// has several, a signing certificate with private key when signing, and encryption
		/// certificates when encrypting. Then c, k and n build the message, with P raised before c,
		/// after each step and after assembly, and s copies generated values back into H.
		/// </summary>
		protected void g ( System.IO.Stream stream )
		{
			sbx200d.TNK self = this ;
			if ( stream == null )
				sbx200d.ga.I ( 1048577 , "No output stream provided" ) ;
			if ( H == null )
				sbx200d.ga.I ( 1048578 , "No mail message has been provided" ) ;
			sbx200d.TNW from = self.VC () ;
			if ( from != null ? from.get_Count () == 0 : true )
				sbx200d.ga.I ( 1048578 , "The From address is empty; at least one address is required" ) ;
			if ( from.get_Count () > 1 && ( self.VP () == null || sbx200d.ga.f ( self.VP () . d () ) ) )
				sbx200d.ga.I ( 1048578 , "A non-empty Sender address is required in case of several From addresses" ) ;
			if ( dem.MW () )
			{
				if ( S != null ? S.ai_ == null : true )
					sbx200d.ga.I ( 1048578 , "No signing certificate is provided" ) ;
				if ( ! S.ai_.PrivateKeyExists )
					sbx200d.ga.I ( 1048581 , "The certificate does not have an associated private key" ) ;
			}
			if ( dem.MQ () && ( v == null || v.get_Count () == 0 ) )
				sbx200d.ga.I ( 1048578 , "No encryption certificate(s) provided" ) ;
			SBMIME.TElMessage message = new SBMIME.TElMessage ( false , H.Je () ) ;
			try
			{
				self.P ( 0 , "MailWriter.BeforeSetupStructure.Message" , message ) ;
				self.c ( message ) ;
				self.P ( 0 , "MailWriter.AfterSetupStructure.Message" , message ) ;
				self.k ( message ) ;
				self.P ( 0 , "MailWriter.AfterSetupSecurity.Message" , message ) ;
				self.n ( message ) ;
				self.P ( 0 , "MailWriter.AfterSetupHeader.Message" , message ) ;
				int result = 0 ;
				try
				{
					// Charset M and the converted x, C and del encodings drive the output; an
					// exception here goes to Cj.R with code 22020097.
					result = message.AssembleMessage ( stream , M , sbx200d.TaC.c ( this.x ) , sbx200d.TaC.y ( C ) , sbx200d.TaC.y ( del ) , false ) ;
					self.P ( 0 , "MailWriter.Assembled.Message" , message ) ;
				}
				catch ( System.Exception ex )
				{
					sbx200d.Cj.R ( ex , 22020097 , "Failed to assemble the mail message" ) ;
				}
				// Results 0 and 1 count as success; any other, such as 2, goes to ga.w with code
				// 22020097 and the number in {0}.
				if ( result != 0 && result != 1 )
					sbx200d.ga.w ( 22020097 , "Failed to assemble a message with error code {0}" , new object [] { result } ) ;
				self.s ( message ) ;
			}
			finally
			{
				// Runs even on failure, so the message and both per-call certificate stores are
				// released whatever the outcome.
				object obj = message ;
				sbx200d.ga.L ( ref obj ) ;
				message = (SBMIME.TElMessage) obj ;
				obj = dep ;
				sbx200d.ga.L ( ref obj ) ;
				dep = (SBCustomCertStorage.TElMemoryCertStorage) obj ;
				obj = b ;
				sbx200d.ga.L ( ref obj ) ;
				b = (SBCustomCertStorage.TElMemoryCertStorage) obj ;
			}
		}
		/// <summary>
		/// Writes generated values back into H, each only where H had none: the Date header when it
		/// parses as an RFC 822 time, the Message-ID, and the X-Mailer value into H.s when H.Je()
		/// is empty.
		/// </summary>
		protected void s ( SBMIME.TElMessage message )
		{
			SBMIME.TElMessageHeaderField field ;
			if ( sbx200d.ga.f ( H.Ji () ) )
			{
				field = message.MainPart.Header.GetField ( "Date" , 0 ) ;
				if ( field != null )
				{
					System.DateTime date = sbx200d.ga.L () ;
					if ( SBUtils.__Global.RFC822TimeStringToUniversalTime ( field.Value , ref date ) )
						H.qB ( sbx200d.ga.w ( date ) ) ;
				}
			}
			if ( sbx200d.ga.f ( H.JP () ) )
				H.qI ( message.MessageID ) ;
			if ( sbx200d.ga.f ( H.Je () ) )
			{
				field = message.MainPart.Header.GetField ( "X-Mailer" , 0 ) ;
				if ( field != null )
					H.s = field.Value ;
			}
		}
		/// <summary>
		/// Four named settings are matched case-insensitively and formatted through Sl().CH; any
		/// other name goes to the base class.
		/// </summary>
		protected override string Cv ( string name )
		{
			if ( SBStrUtils.__Global.StringEqualsIgnoreCase ( name , "BitsInKey" ) )
				return Sl () . CH ( (long) dem.y () ) ;
			else
				if ( SBStrUtils.__Global.StringEqualsIgnoreCase ( name , "IncludeSigningCertificate" ) )
					return Sl () . CH ( e ) ;
				else
					if ( SBStrUtils.__Global.StringEqualsIgnoreCase ( name , "TempPath" ) )
						return Sl () . CH ( deo ) ;
					else
						if ( SBStrUtils.__Global.StringEqualsIgnoreCase ( name , "TestMode" ) )
							return Sl () . CH ( O ) ;
						else
							return base.Cv ( name ) ;
		}
		/// <summary>
		/// Mirror of Cv: BitsInKey is parsed into dem, IncludeSigningCertificate and TestMode into
		/// e and O, TempPath into deo; any other name goes to the base class.
		/// </summary>
		protected override void G ( string name , string value )
		{
			if ( SBStrUtils.__Global.StringEqualsIgnoreCase ( name , "BitsInKey" ) )
				dem.r ( Sl () . CN ( value , dem.P ) ) ;
			else
				if ( SBStrUtils.__Global.StringEqualsIgnoreCase ( name , "IncludeSigningCertificate" ) )
					e = Sl () . c ( value , e ) ;
				else
					if ( SBStrUtils.__Global.StringEqualsIgnoreCase ( name , "TempPath" ) )
						deo = Sl () . n ( value ) ;
					else
						if ( SBStrUtils.__Global.StringEqualsIgnoreCase ( name , "TestMode" ) )
							O = Sl () . c ( value , O ) ;
						else
							base.G ( name , value ) ;
		}
		/// <summary>
		/// Defaults: all three encodings 0, charset utf-8, signing certificate included, empty
		/// certificate lists and model, no signing certificate, no per-call stores, counter 0 and
		/// TestMode off.
		/// </summary>
		public TNK ( object owner , object parameter ) : base ( owner , parameter )
		{
			sbx200d.TNe ownerComponent = owner as sbx200d.TNe ;
			if ( ownerComponent != null )
				K = ownerComponent ;
			sbx200d.TaC.y () ;
			del = 0 ;
			M = "utf-8" ;
			v = new sbx200d.iF () ;
			x = 0 ;
			e = true ;
			N = sbx200d.ga.j () ;
			H = new sbx200d.TNP () ;
			dem = new sbx200d.TNi () ;
			S = null ;
			den = new sbx200d.iF () ;
			i = new sbx200d.MZ () ;
			deo = sbx200d.ga.j () ;
			C = 0 ;
			dep = null ;
			b = null ;
			B = 0 ;
			O = false ;
			sbx200d.MM.L ().j () ;
		}
		/// <summary>
		/// Releases the model, both certificate lists, the signing certificate and i before the
		/// base teardown.
		/// </summary>
		public override void SU ()
		{
			object obj = H ;
			sbx200d.ga.L ( ref obj ) ;
			H = (sbx200d.TNP) obj ;
			obj = v ;
			sbx200d.ga.L ( ref obj ) ;
			v = (sbx200d.iF) obj ;
			obj = S ;
			sbx200d.ga.L ( ref obj ) ;
			S = (sbx200d.dM) obj ;
			obj = den ;
			sbx200d.ga.L ( ref obj ) ;
			den = (sbx200d.iF) obj ;
			obj = i ;
			sbx200d.ga.L ( ref obj ) ;
			i = (sbx200d.MZ) obj ;
			base.SU () ;
		}
	}
}
