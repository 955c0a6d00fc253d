/*
 * Encrypts chosen elements of an XML stream, or the whole document when no entries are given, into
 * XML Encryption EncryptedData markup. WriteEncryptedDataAsync stores its inputs, resets the
 * per-run state, and joins every entry's path with commas into the output text before driving the
 * base processing. The base processing then calls WriteElement once per event. On the first
 * flagged start event, BeginEncryptedElement chooses or generates a key, may wrap it with RSA into
 * an EncryptedKey, writes the EncryptedData header and initialises the encryptor. Events inside
 * the element go to the encryptor until IsElementComplete holds, and FinishElement then writes the
 * footer. FinishWriting and FinishAsync throw if any entry was never matched.
 */
using System;
using System.Text;
using System.Threading.Tasks;
namespace XmlEncryption {
	internal sealed class EncryptedDataWriter:EncryptionSettings {
		private EncryptionSettings settings;
		private EntryList elements;
		private ByteBuffer2 symmetricKey;
		private CertificateRef recipientCert;
		private StringList encryptedKeys;
		private StringList keyInfoNames;

		/// <summary>
		/// One flag per entry in elements. A value of 1 means that entry's element was fully
		/// encrypted, and the finish methods check these flags.
		/// </summary>
		private StringList elementFound = new StringList();
		private int currentIndex;
		private bool inElement;
		private int encryptionType;
		/// <summary>
		/// Comma-separated paths of flagged end events seen since the current encrypted element
		/// began.
		/// </summary>
		private ByteBuffer3 closedPaths = new ByteBuffer3();
		private Encryptor encryptor = new Encryptor();
		private EncryptedDataBuilder builder = new EncryptedDataBuilder();
		private ByteBuffer3 loggedXml = new ByteBuffer3();
		private ByteBuffer3 digestMethod = new ByteBuffer3();
		private ByteBuffer3 mgfAlgorithm = new ByteBuffer3();
		private ByteBuffer3 oaepParams = new ByteBuffer3();

		public EncryptedDataWriter():base(null, new object()) {
		}
		public async Task WriteEncryptedDataAsync(EncryptionSettings settings, EntryList elements, ByteBuffer2 symmetricKey, CertificateRef recipientCert, StringList encryptedKeys, StringList keyInfoNames){
			NotifyClose("Starting to generate EncryptedData content.");
			NotifyClose(FormatSingle("Output file path: {0}.", GetOutputFile()));
			this.settings = settings;
			this.elements = elements;
			this.symmetricKey = symmetricKey;
			this.recipientCert = recipientCert;
			this.keyInfoNames = keyInfoNames;
			this.encryptedKeys = encryptedKeys;
			// A value of -1 in currentIndex and encryptionType means no encrypted element is open.
			currentIndex = -1;
			inElement = false;
			encryptionType = -1;
			int count = this.elements.Count;
			elementFound.Clear();
			keyInfoNames.Clear();
			encryptedKeys.Clear();
			// Sizes the flags to one per entry and zeroes them, so every entry starts out
			// unmatched.
			elementFound.SetCount(count);
			closedPaths.Clear();
			loggedXml.Clear();
			int index;
			for (index = 0; index < elementFound.GetCount(); index++) {
				elementFound.SetInt(index, 0);
			}
			ByteBuffer3 paths = new ByteBuffer3();
			index = 0;
			for (; index < this.elements.Count; index++) {
				NodePath element = (NodePath)this.elements[index];
				if (paths.GetLength() > 0) {
					paths.Append(",");
				}
				paths.Append(element.GetPath());
			}
			// With no entries, the root path "/" is the only target. IsElementComplete treats a
			// closed path of "/" as complete.
			if (this.elements.Count == 0) {
				paths.Append("/");
			}
			SetOutputText(paths.GetText());
			SetMode(2);
			ProcessRange(0, 0);
			await FlushAsync();
			ProcessRange(100,0);
			NotifyClose("EncryptedData content generated.");
			LogEncryptedXml();
		}
		private void LogEncryptedXml(){
			NotifyText("EncryptedData XML:");
			NotifyText(loggedXml.GetText());
			loggedXml.Clear();
		}
		private int FindElementIndex(string path){
			for (int index = 0; index < elements.Count; index++) {
				NodePath element = (NodePath)elements[index];
				StringList paths = new StringList();
				this.WriteTokens(element.GetPath(), ",", paths);
				for (int token = 0; token < paths.GetCount(); token++) {
					if (CompareText(paths.Get(token), path) == 0) {
						return index;
					}
				}
			}
			return -1;
		}
		protected internal override void WriteElement(int eventType,string text,string arg1,string arg2,string arg3){
			// The offset advances by the UTF byte length of the event text, whether that text is
			// encrypted or passed through.
			AdvanceOffset(StringUtils.GetBytes(text).Length, 0);
			NamespaceScope scope = GetCurrentElement();
			int index = -1;
			int type = 0;
			string path = null;
			if (scope != null && scope.IsFlagged()) {
				path = GetOutputText();
				index = FindElementIndex(path);
			}
			// If the path matches no entry, type stays 0, so the whole element, tags included, is
			// encrypted.
			if (!(index == -1)) {
				NodePath element = (NodePath)elements[index];
				type = element.GetIndex();
			}
			bool passedThrough = false;
			if (eventType == 1) {
				if (scope != null && scope.IsFlagged()) {
					if (!inElement) {
						inElement = true;
						currentIndex = index;
						encryptionType = type;
						// For type 1 the flagged start tag is written in plain text before the
						// EncryptedData header, so only the content is encrypted.
						if (encryptionType == 1) {
							base.WriteElement(eventType, text, arg1, arg2, arg3);
							passedThrough = true;
						}
						NotifyClose(FormatSingle("Current XML element matches encrypted data, XML element: {0}.", path));
						BeginEncryptedElement();
					}
					else {
						// A flagged start for a different entry while one is already open would
						// nest encrypted elements, and this is rejected with code 610.
						if (!(currentIndex == index)) {
							throw new ArchiveException(610, "Invalid encrypted data.");
						}
					}
				}
			}
			// For type 0, every event from the flagged start tag to its end tag is encrypted. For
			// type 1, flagged start and end events stay plain and everything between them is
			// encrypted.
			bool encrypt = false;
			if (inElement) {
				if (encryptionType == 0) {
					encrypt = true;
				}
				else if (encryptionType == 1) {
					encrypt = !(scope != null && scope.IsFlagged()) || (eventType != 1 && eventType != 2);
				}
				if (encrypt) {
					EncryptContent(text);
				}
			}
			if (eventType == 2) {
				if (scope != null && scope.IsFlagged()) {
					if (closedPaths.GetLength() > 0) {
						closedPaths.Append(",");
					}
					closedPaths.Append(path);
					// An entry whose path lists "a,b" is complete only after both "a" and "b" have
					// closed, in either order. The footer is then written and the state resets for
					// the next element.
					if (IsElementComplete()) {
						closedPaths.Clear();
						if (!(currentIndex == -1)) {
							elementFound.SetInt(currentIndex, 1);
						}
						FinishElement();
						NotifyClose(FormatSingle("XML element \"{0}\" encrypted data generated.", path));
						currentIndex = -1;
						inElement = false;
					}
				}
			}
			// An event goes to the base writer only when it was neither encrypted nor already
			// written above. For type 1, the closing tag therefore lands after the footer.
			if (!encrypt && !passedThrough) {
				base.WriteElement(eventType, text, arg1, arg2, arg3);
			}
		}
		private void GenerateSymmetricKey(string algorithm, ByteBuffer2 key){
			// Sizes are in bits and then turned into bytes. AES128 gives 16 bytes, DES
			// gives 8, 3DES and AES192 give 24, and any other name gives 32.
			int size = 0;
			if (SignatureUtilities.MatchesValue(algorithm, "3DES")) {
				size = 192;
			}
			else if (SignatureUtilities.MatchesValue(algorithm, "AES128")) {
				size = 128;
			}
			else if (SignatureUtilities.MatchesValue(algorithm, "DES")) {
				size = 64;
			}
			else if (SignatureUtilities.MatchesValue(algorithm, "AES192")) {
				size = 192;
			}
			else {
				size = 256;
			}
			size /= 8;
			byte[] bytes = new byte[size];
			using (System.Security.Cryptography.RandomNumberGenerator rng = System.Security.Cryptography.RandomNumberGenerator.Create()) {
				rng.GetBytes(bytes);
			}
			key.Clear();
			key.Append(bytes, bytes.Length);
		}
		/// <summary>
		/// Builds and writes the EncryptedData opening markup for the current element, and prepares
		/// the encryptor with the key that will encrypt its content.
		/// </summary>
		private void BeginEncryptedElement(){
			NodePath element = null;
			if (!(currentIndex == -1)) {
				element = (NodePath)elements[currentIndex];
			}
			string algorithm = settings.Algorithm();
			ByteBuffer3 keyXml = new ByteBuffer3();
			builder.Reset();
			// When no entry matched, Id is set empty and MimeType is left as Reset set it.
			if (currentIndex == -1) {
				builder.Id.SetText("");
			}
			else {
				builder.Id.SetText(element.GetName());
				builder.MimeType.SetText(element.GetValue());
			}
			ByteBuffer2 key = null;
			ByteBuffer2 generatedKey = new ByteBuffer2();
			// A supplied SymmetricKey always wins. A random key is generated only when a recipient
			// certificate can carry it.
			if (symmetricKey.GetLength() > 0) {
				key = symmetricKey;
			}
			else if (recipientCert != null) {
				NotifyClose("SymmetricKey is empty, generating SymmetricKey using random bytes.");
				GenerateSymmetricKey(algorithm, generatedKey);
				key = generatedKey;
			}
			ByteBuffer3 header;
			if (recipientCert != null) {
				NotifyClose("Starting to encrypt SymmetricKey using RecipientCert.");
				NotifyClose(FormatSingle("Algorithm: RSA. Using OAEP: {0}", settings.IsKeyInfoRequired() ?"True" : "False"));
				ByteBuffer3 cipherValue = new ByteBuffer3();
				CryptoProcessor processor = new CryptoProcessor(null, new object());
				processor.SetRecipientCertificate(recipientCert);
				processor.SetUseOaep(settings.IsKeyInfoRequired());
				processor.SetDataBuffer(key.ToArray());
				// MGF1 hash and digest both fall back to SHA1 when not set.
				if (this.mgfAlgorithm.GetLength() > 0) {
					processor.SetMgf1HashAlgorithm(this.mgfAlgorithm.GetText());
				}
				else {
					processor.SetMgf1HashAlgorithm("SHA1");
				}
				if (digestMethod.GetLength() > 0) {
					processor.SetHashAlgorithmId(base.DigestIndex(digestMethod.GetText()));
				}
				else {
					processor.SetHashAlgorithmId(base.DigestIndex("SHA1"));
				}
				if (oaepParams.GetLength() > 0) {
					processor.SetOaepParams(oaepParams.GetText());
				}
				processor.EncryptForRecipient();
				ByteBuffer2 encrypted = new ByteBuffer2();
				encrypted.Assign(processor.GetOutputBuffer());
				// The RSA output is stored Base64-encoded as the cipher value.
				cipherValue.SetText(StringUtils.FromAscii(StringUtils.Base64Encode(encrypted.ToArray(), false)));
				NotifyClose("SymmetricKey encrypted.");
				NotifyText(FormatSingle("Cipher value: {0}", cipherValue.GetText()));
				EncryptedDataBuilder keyBuilder = new EncryptedDataBuilder();
				keyBuilder.IsEncryptedKey = true;
				if (((Constants)this).TextLength(settings.KeyName()) > 0) {
					keyBuilder.KeyInfo.KeyName.SetText(settings.KeyName());
				}
				// A matched entry with a name gets that name added to the EncryptedKey's
				// ReferenceUris.
				if (currentIndex != -1 && ((Constants)this).TextLength(element.GetName()) > 0) {
					keyBuilder.ReferenceUris.Add(element.GetName());
				}
				// The flag that enables OAEP on the processor also selects between the
				// rsa-oaep-mgf1p and rsa-1_5 algorithm URIs.
				keyBuilder.EncryptionAlgorithm.SetText(settings.IsKeyInfoRequired() ?"http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p" : "http://www.w3.org/2001/04/xmlenc#rsa-1_5");
				if (digestMethod.GetLength() > 0) {
					ByteBuffer3 digest = new ByteBuffer3();
					ExpandDigestName(digestMethod.GetText(), digest);
					keyBuilder.DigestMethod.SetText(digest.GetText());
				}
				if (this.mgfAlgorithm.GetLength() > 0) {
					ByteBuffer3 mgf = new ByteBuffer3();
					SignatureUtilities.WriteShaVariant(this.mgfAlgorithm.GetText(), mgf);
					keyBuilder.MgfAlgorithm.SetText(mgf.GetText());
				}
				if (oaepParams.GetLength() > 0) {
					ByteBuffer3 oaep = new ByteBuffer3();
					BufferCipher.WriteHexBytes(oaepParams.GetText(), oaep);
					keyBuilder.OaepParams.Clear();
					keyBuilder.OaepParams.AppendBytes(oaep.GetBytes(), oaep.GetLength());
				}
				keyBuilder.CipherValue.SetText(cipherValue.GetText());
				keyBuilder.WriteTo(keyXml);
				NotifyClose("EncryptedKey element generated.");
				NotifyText(FormatSingle("EncryptedKey element: {0}", keyXml.GetText()));
				// With no KeyInfoName, the EncryptedKey is embedded in this EncryptedData's
				// KeyInfo. Otherwise the EncryptedKey and its name are appended to the caller's
				// lists instead.
				if (((Constants)this).TextLength(settings.KeyInfoName()) == 0) {
					builder.KeyInfo.Xml.SetText(keyXml.GetText());
				}
				else {
					encryptedKeys.Add(keyXml.GetText());
					keyInfoNames.Add(settings.KeyInfoName());
				}
			}
			else {
				// Without a certificate, a SymmetricKey is required, and only a KeyName can be
				// written in KeyInfo.
				if (symmetricKey.GetLength() == 0) {
					throw new ArchiveException(612, "SymmetricKey or RecipientCert must be set.");
				}
				key = symmetricKey;
				if (((Constants)this).TextLength(settings.KeyName()) > 0) {
					builder.KeyInfo.KeyName.SetText(settings.KeyName());
				}
			}
			WriteCipherUri(algorithm, builder.EncryptionAlgorithm);
			WriteReferenceType(encryptionType, builder.EncryptionType);
			builder.IsEncryptedKey = false;
			header = new ByteBuffer3();
			// The header is written before the encryptor is initialised, so the ciphertext follows
			// it in the output.
			builder.WriteHeader(header);
			WriteRaw(0, header.GetText());
			encryptor.Initialize((NamespaceScopeWriter)this, key, algorithm);
		}
		private void EncryptContent(string text){
			encryptor.EncryptText(text);
		}
		private void FinishElement(){
			ByteBuffer3 footer = new ByteBuffer3();
			// Finish runs before the footer, so the encryptor's last output precedes the closing
			// markup.
			encryptor.Finish();
			builder.WriteFooter(footer);
			WriteRaw(0, footer.GetText());
		}
		/// <summary>
		/// Returns true when the closed paths cover every comma-separated path of the current
		/// entry, compared as sets of equal size. For example, with expected "a,b": closed "b,a"
		/// gives true, closed "a" fails the count check, and closed "a,a" leaves "b" unmatched and
		/// gives false.
		/// </summary>
		private bool IsElementComplete(){
			StringList closed;
			StringList expected;
			StringList matched;
			if (closedPaths.EqualsText("/") || currentIndex == -1) {
				return true;
			}
			closed = new StringList();
			expected = new StringList();
			matched = new StringList();
			this.WriteTokens(closedPaths.GetText(), ",", closed);
			this.WriteTokens(((NodePath)elements[currentIndex]).GetPath(), ",", expected);
			if (!(expected.GetCount() == closed.GetCount())) {
				return false;
			}
			matched.SetCount(expected.GetCount());
			for (int index = 0; index < matched.GetCount(); index++) {
				matched.SetInt(index, 0);
			}
			for (int index = 0; index < closed.GetCount(); index++) {
				int position = expected.IndexOf(closed.Get(index));
				if (!(position == -1)) {
					matched.SetInt(position, 1);
				}
			}
			for (int index = 0; index < matched.GetCount(); index++) {
				if (matched.GetInt(index) == 0) {
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Throws code 610 naming the first entry whose element never completed, before the base
		/// writer finishes.
		/// </summary>
		protected internal override void FinishWriting(){
			for (int index = 0; index < elementFound.GetCount(); index++) {
				if (elementFound.GetInt(index) == 0) {
					NodePath element = (NodePath)elements[index];
					throw new ArchiveException(610, FormatSingle("Failed to encrypt data: Cannot find XMLElement: \"{0}\".", element.GetPath()));
				}
			}
			base.FinishWriting();
		}
		protected internal override async Task FinishAsync(){
			int index;
			for (index = 0; index < elementFound.GetCount(); index++) {
				if (elementFound.GetInt(index) == 0) {
					NodePath element = (NodePath)elements[index];
					throw new ArchiveException(610, FormatSingle("Failed to encrypt data: Cannot find XMLElement: \"{0}\".", element.GetPath()));
				}
			}
			await BaseFinishAsync();
		}
		/// <summary>
		/// At listener log level 3, raw output is also collected into loggedXml. LogEncryptedXml
		/// reports it after the run and clears it.
		/// </summary>
		protected internal override void WriteRaw(int mode,string text){
			if (GetListener() != null && GetListener().GetLogLevel() == 3) {
				loggedXml.Append(text);
			}
			base.WriteRaw(mode, text);
		}
		public void SetDigestMethod(string value){
			digestMethod.SetText(value);
		}
		/// <summary>
		/// Sets the MGF1 hash name that is passed to the RSA processor and written as the
		/// EncryptedKey's MgfAlgorithm.
		/// </summary>
		public void SetEncryptionAlgorithm(string value){
			this.mgfAlgorithm.SetText(value);
		}
		public void SetOaepParameters(string value){
			oaepParams.SetText(value);
		}
		/// <summary>
		/// Lets the async override call the base FinishAsync.
		/// </summary>
		private Task BaseFinishAsync() { return base.FinishAsync(); }
	}
}
