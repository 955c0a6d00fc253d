/*
 * Runs XML encryption and decryption jobs on top of EncryptionSettings, holding the key, algorithm
 * and OAEP options that helper objects receive. IsOverwrite encrypts: the input is read into
 * outputXml, EncryptDataAsync runs the encryption helper, and ComputeKeysAsync then works on that
 * result with the same two replacement lists. GetOutputText decrypts: stream input is buffered as
 * a string, FindEncryptedDataAsync turns the located paths into builders, and DecryptData hands
 * those builders to the decryptor. Named settings are read and written through
 * ProcessRequestAsync, and both reset methods restore the defaults.
 */
using System;
using System.Threading.Tasks;

namespace XmlEncryption
{
	sealed class XmlEncryptionJob:EncryptionSettings,ZZ,Zo
	{
		/// <summary>
		/// Each event is forwarded only when the constructor found a ZZ target; otherwise it is
		/// dropped.
		/// </summary>
		override public void FireError(int item0, string item1){if (eventTarget != null) eventTarget.FireError(item0, item1);}
		override public void FireEncryptedDataInfo(string item0, int item1, string item2){if (eventTarget != null) eventTarget.FireEncryptedDataInfo(item0, item1, item2);}
		override public void FireStatus(string item0){if (eventTarget != null) eventTarget.FireStatus(item0);}
		override public void FireProgress(long item0, int item1, int item2, bool[] item3){if (eventTarget != null) eventTarget.FireProgress(item0, item1, item2, item3);}
		private bool requireKeyInfo;
		private bool disposed;
		private CertificateRef signingKey;
		private CertificateRef encryptionKey;
		
		private StringList elementPaths = new StringList();
		private StringList contentPaths = new StringList();
		private ByteBuffer2 keyData = new ByteBuffer2();
		
		private ByteBuffer3 keyName = new ByteBuffer3();
		private ByteBuffer3 encryptedKeyXPath = new ByteBuffer3();
		
		private StringList encKeyNameToReplace = new StringList();
		private StringList encKeyXPathToReplace = new StringList();
		private ByteBuffer3 outputXml = new ByteBuffer3();
		private ByteBuffer3 algorithm = new ByteBuffer3();
		private ByteBuffer3 rsaHashAlg = new ByteBuffer3();
		private ByteBuffer3 mgf1HashAlg = new ByteBuffer3();
		private ByteBuffer3 oaepParams = new ByteBuffer3();
		
		private EntryList encryptedData = new EntryList();
		private EntryList keyInfoList = new EntryList();
		private EntryList elementTargets = new EntryList();
		private EntryList contentTargets = new EntryList();
		
		private ZZ eventTarget = null;
		
		public XmlEncryptionJob(object forwardEventsTo, object syncObject) : base(forwardEventsTo, syncObject)
		{
			if (forwardEventsTo is ZZ) eventTarget = (ZZ)forwardEventsTo;
			// An ArchiveException from Reset is swallowed, so construction still succeeds with
			// whatever defaults were applied before the failure.
			try
			{
				disposed = false;
				Reset();
				
			}
			catch(ArchiveException) 
			{
			}
		}
		
		//#region Public Properties
		public CertificateRef GetEncryptionKey()
		{
		    return encryptionKey;
		}
		public void SetEncryptionKey(CertificateRef value)
		{
		    encryptionKey = value;
		}
		public CertificateRef GetSigningKey()
		{
		    return signingKey;
		}
		public void SetSigningKey(CertificateRef value)
		{
		    signingKey = value;
		}
		/// <summary>
		/// Returns the stored key bytes synchronously despite the name; SetBuffer fills the same
		/// buffer.
		/// </summary>
		public byte[] FlushAsync()
		{
		    return keyData.m();
		}
		public EntryList GetKeyInfoList()
		{
		    return this.keyInfoList;
		}
		public void SetBuffer(byte[] value)
		{
		    keyData.o(value);
		}
		public override string Algorithm()
		{
		    return algorithm.xw();
		}
		/// <summary>
		/// Stores into the algorithm buffer, the one Algorithm() reads; SetAlgorithm in turn writes
		/// keyName, which KeyName() reads and the "KeyName" request sets.
		/// </summary>
		public override void SetKeyName(string value)
		{
		    algorithm.v(value);
		}
		public override void SetRequireKeyInfo(bool value)
		{
		    requireKeyInfo = value;
		}
		public override bool IsKeyInfoRequired()
		{
		    return requireKeyInfo;
		}
		public override void SetAlgorithm(string value)
		{
		    keyName.v(value);
		}
		public override string KeyName()
		{
		    return keyName.xw();
		}
		public override void SetKeyInfoName(string value)
		{
		    encryptedKeyXPath.v(value);
		}
		public override string KeyInfoName()
		{
		    return encryptedKeyXPath.xw();
		}
		public void SetKeyWrapHash(string value)
		{
		    rsaHashAlg.v(value);
		}
		public string GetKeyWrapHash()
		{
		    return rsaHashAlg.xw();
		}
		public string GetMgf1Hash()
		{
		    return mgf1HashAlg.xw();
		}
		public void SetMgf1Hash(string value)
		{
		    mgf1HashAlg.v(value);
		}
		/// <summary>
		/// Returns the OAEP parameters string set by SetOaepParams and by the "OAEPParams" request.
		/// </summary>
		public string GetCurrentElement()
		{
		    return oaepParams.xw();
		}
		public void SetOaepParams(string value)
		{
		    oaepParams.v(value);
		}
		//#endregion
		
		//#region Public Methods
		async public System.Threading.Tasks.Task IsOverwrite()
		{
			e("Starting to encrypt XML.");
			GetOutputFile();
			try
			{
				// outputXml is filled here, and its text goes to both helpers; the two awaits
				// below must stay in this order because ComputeKeysAsync reads the result and both
				// share encKeyXPathToReplace and encKeyNameToReplace.
				Ac(outputXml);
				a(0, 100, 0, 0);
				await EncryptDataAsync();
				await ComputeKeysAsync();
				a(0, 100, 100, 0);
			}
			finally
			{
				e("Finished encrypting XML.");
				
				// Runs even on failure: whatever outputXml holds is passed to AN, and the buffer
				// is then emptied so no text carries into the next job.
				AN(outputXml.xw());
				outputXml.xF();
			}
		}
		async public System.Threading.Tasks.Task GetOutputText()
		{
			e("Starting to decrypt XML.");
			GetOutputFile();
			try
			{
				// Stream or progress-event input is read into a string first and stored as the
				// input file, so the later steps all work on one in-memory document.
				if (this.inputStream != null || this.ReadFromProgressEvent)
				{
					ByteBuffer3 document = new ByteBuffer3();
					Ac(document);
					SetInputFile(document.xw());
					document = null;
				}
				a(0, 100, 0, 0);
				await FindEncryptedDataAsync();
				DecryptData();
				a(0, 100, 100, 0);
			}
			finally
			{
				e("Finished decrypting XML.");
				
				// The input-file text is handed to AN and then cleared even if decryption threw.
				AN(GetInputFile());
				SetInputFile("");
			}
		}
		
		/// <summary>
		/// Same body as Reset apart from awaiting base.ResetAsync; a change to the defaults in one
		/// needs the same change in the other.
		/// </summary>
		public override async System.Threading.Tasks.Task ResetAsync()
		{
		    await base.ResetAsync();
		    // Any null list or buffer is created before the clears below, so none of those calls
		    // can hit null.
		    if (contentPaths == null)
		        contentPaths = new StringList();
		    if (elementPaths == null)
		        elementPaths = new StringList();
		    if (encryptedData == null)
		        encryptedData = new EntryList();
		    if (keyInfoList == null)
		        keyInfoList = new EntryList();
		    if (elementTargets == null)
		        elementTargets = new EntryList();
		    if (contentTargets == null)
		        contentTargets = new EntryList();
		    if (keyData == null)
		        keyData = new ByteBuffer2();
		    if (keyName == null)
		        keyName = new ByteBuffer3();
		    if (encKeyNameToReplace == null)
		        encKeyNameToReplace = new StringList();
		    if (encKeyXPathToReplace == null)
		        encKeyXPathToReplace = new StringList();
		    if (encryptedKeyXPath == null)
		        encryptedKeyXPath = new ByteBuffer3();
		    if (outputXml == null)
		        outputXml = new ByteBuffer3();
		    if (algorithm == null)
		        algorithm = new ByteBuffer3();
		    if (rsaHashAlg == null)
		        rsaHashAlg = new ByteBuffer3();
		    if (mgf1HashAlg == null)
		        mgf1HashAlg = new ByteBuffer3();
		    if (oaepParams == null)
		        oaepParams = new ByteBuffer3();
		    // Only signingKey is cleared; encryptionKey keeps its value across resets.
		    signingKey = null;
		    
		    requireKeyInfo = false;
		    // The default algorithm is "3DES" when Argon2Engine.nx() is true and "AES256"
		    // otherwise; the RSA and MGF1 hashes default to SHA1.
		    algorithm.v(Argon2Engine.nx() ? "3DES" : "AES256");
		    contentPaths.U();
		    elementPaths.U();
		    encKeyNameToReplace.U();
		    encKeyXPathToReplace.U();
		    rsaHashAlg.v("SHA1");
		    mgf1HashAlg.v("SHA1");
		    oaepParams.xF();
		    encryptedData.Clear();
		    keyInfoList.Clear();
		    elementTargets.Clear();
		    contentTargets.Clear();
		    keyData.U();
		    keyName.xF();
		    encryptedKeyXPath.xF();
		    outputXml.xF();
		    SetMode(2);
		}
		
		public override void Reset()
		{
		    // Mirrors ResetAsync step for step, including the null checks and the final
		    // SetMode(2).
		    base.Reset();
		    if (contentPaths == null)
		        contentPaths = new StringList();
		    if (elementPaths == null)
		        elementPaths = new StringList();
		    if (encryptedData == null)
		        encryptedData = new EntryList();
		    if (keyInfoList == null)
		        keyInfoList = new EntryList();
		    if (elementTargets == null)
		        elementTargets = new EntryList();
		    if (contentTargets == null)
		        contentTargets = new EntryList();
		    if (keyData == null)
		        keyData = new ByteBuffer2();
		    if (keyName == null)
		        keyName = new ByteBuffer3();
		    if (encKeyNameToReplace == null)
		        encKeyNameToReplace = new StringList();
		    if (encKeyXPathToReplace == null)
		        encKeyXPathToReplace = new StringList();
		    if (encryptedKeyXPath == null)
		        encryptedKeyXPath = new ByteBuffer3();
		    if (outputXml == null)
		        outputXml = new ByteBuffer3();
		    if (algorithm == null)
		        algorithm = new ByteBuffer3();
		    if (rsaHashAlg == null)
		        rsaHashAlg = new ByteBuffer3();
		    if (mgf1HashAlg == null)
		        mgf1HashAlg = new ByteBuffer3();
		    if (oaepParams == null)
		        oaepParams = new ByteBuffer3();
		    signingKey = null;
		    
		    requireKeyInfo = false;
		    algorithm.v(Argon2Engine.nx() ? "3DES" : "AES256");
		    contentPaths.U();
		    elementPaths.U();
		    encKeyNameToReplace.U();
		    encKeyXPathToReplace.U();
		    rsaHashAlg.v("SHA1");
		    mgf1HashAlg.v("SHA1");
		    oaepParams.xF();
		    encryptedData.Clear();
		    keyInfoList.Clear();
		    elementTargets.Clear();
		    contentTargets.Clear();
		    keyData.U();
		    keyName.xF();
		    encryptedKeyXPath.xF();
		    outputXml.xF();
		    SetMode(2);
		}
		
		//#endregion
		
		//#region Private Methods
		async private System.Threading.Tasks.Task FindEncryptedDataAsync()
		{
		    EncryptedElementFinder finder = new EncryptedElementFinder();
		    AS(5);
		    AA(20);
		    ((SignatureUtilities)finder).l(((SignatureUtilities)this).k());
		    await finder.CopySettingsAsync(this);
		    await finder.FindEncryptedElementsAsync(elementPaths, contentPaths);
		    // Zero element paths throws error 609 even when content paths were found.
		    if (elementPaths.X() == 0)
		    {
		        throw new ArchiveException(609, "Required element \"<EncryptedData>\" is missing.");
		    }
		    elementTargets.Clear();
		    contentTargets.Clear();
		    AS(25);
		    AA(40);
		    for (int i = 0; i < elementPaths.X(); i++)
		    {
		        EncryptedDataBuilder builder = new EncryptedDataBuilder();
		        elementTargets.Add(builder);
		        // The builder is read back from the end of the list, so current is the one just
		        // added.
		        EncryptedDataBuilder current = (EncryptedDataBuilder)elementTargets[elementTargets.Count - 1];
		        // Integer division spreads 15 units over the element paths: with 4 paths, i = 1
		        // gives 15*1/4 = 3 before and 15*2/4 = 7 after.
		        int percentBefore = 15 * i / elementPaths.X();
		        int percentAfter = 15 * (i + 1) / elementPaths.X();
		        Bs(percentBefore, 0);
		        // false marks a whole-element target; the content loop below passes true for the
		        // same call.
		        current.SetElement(elementPaths.p(i), false);
		        Bs(percentAfter, 0);
		    }
		    AS(45);
		    AA(55);
		    // With no content paths this loop is skipped and contentTargets stays empty.
		    for (int j = 0; j < contentPaths.X(); j++)
		    {
		        EncryptedDataBuilder builder = new EncryptedDataBuilder();
		        contentTargets.Add(builder);
		        EncryptedDataBuilder current = (EncryptedDataBuilder)contentTargets[contentTargets.Count - 1];
		        // Ten units are spread the same way, e.g. 2 content paths give 0 and 5 for j = 0,
		        // then 5 and 10 for j = 1.
		        int percentBefore = 10 * j / contentPaths.X();
		        int percentAfter = 10 * (j + 1) / contentPaths.X();
		        Bs(percentBefore, 0);
		        current.SetElement(contentPaths.p(j), true);
		        Bs(percentAfter, 0);
		    }
		}
		
		async private System.Threading.Tasks.Task EncryptDataAsync()
		{
		    Js js = new Js();
		    // This step uses 5 and 70 while ComputeKeysAsync uses 75 and 95, leaving the ends to
		    // IsOverwrite's own calls with 0 and 100.
		    ProgressMinimum2(5);
		    ProgressMaximum(70);
		    ((SignatureUtilities)js).l(((SignatureUtilities)this).k());
		    await js.CopySettingsAsync(this);
		    js.SetOutputFile(outputXml.xw());
		    js.G(mgf1HashAlg.xw());
		    js.f(rsaHashAlg.xw());
		    js.l(oaepParams.xw());
		    // The settings object, key info list, key bytes, encryption key and both replacement
		    // lists go to the helper in one call.
		    await js.c((EncryptionSettings)this, keyInfoList, keyData, encryptionKey, encKeyXPathToReplace, encKeyNameToReplace);
		}
		
		async private System.Threading.Tasks.Task ComputeKeysAsync()
		{
		    Jf jf = new Jf();
		    ProgressMinimum2(75);
		    ProgressMaximum(95);
		    EmitDebugOutput(true);
		    ((SignatureUtilities)jf).l(((SignatureUtilities)this).k());
		    // The helper is given outputXml's current text, so this must run after
		    // EncryptDataAsync.
		    jf.SetFallbackInputFile(outputXml.xw());
		    await jf.S(this, encKeyXPathToReplace, encKeyNameToReplace);
		}
		
		private void DecryptData()
		{
		    EncryptedDataDecryptor decryptor = new EncryptedDataDecryptor();
		    AS(60);
		    AA(95);
		    EmitDebugOutput(true);
		    ((SignatureUtilities)decryptor).l(((SignatureUtilities)this).k());
		    decryptor.CopySettings(this);
		    // signingKey, not encryptionKey, is the certificate passed in along with the stored
		    // key bytes.
		    decryptor.Decrypt(this, elementTargets, contentTargets, keyData, signingKey);
		}
		
		/// <summary>
		/// For each known name, request.b() selects a read that returns the current value;
		/// otherwise the value is stored and an empty string is returned. Unknown names go to the
		/// base class.
		/// </summary>
		override protected internal async System.Threading.Tasks.Task<string> ProcessRequestAsync(PropertyRequest request)
		{
		    if (request.p("KeyName"))
		    {
		        if (request.b())
		        {
		            return KeyName();
		        }
		        SetAlgorithm(request.H());
		    }
		    else if (request.p("EncryptedKeyXPath"))
		    {
		        if (request.b())
		        {
		            return encryptedKeyXPath.xw();
		        }
		        encryptedKeyXPath.v(request.H());
		    }
		    else if (request.p("RSAHashAlgorithm") ||
		        request.p("OAEPRSAHashAlgorithm"))
		    {
		        // Either of two names reaches this setting, and a read returns "" in place of
		        // null.
		        if (request.b())
		        {
		            return GetKeyWrapHash() ?? "";
		        }
		        SetKeyWrapHash(request.W());
		    }
		    else if (request.p("MGF1HashAlgorithm") ||
		        request.p("OAEPMGF1HashAlgorithm"))
		    {
		        if (request.b())
		        {
		            return GetMgf1Hash() ?? "";
		        }
		        SetMgf1Hash(request.W());
		    }
		    else if (request.p("OAEPParams"))
		    {
		        if (request.b())
		        {
		            return GetCurrentElement() ?? "";
		        }
		        SetOaepParams(request.W());
		    }
		    else if (request.p("UseFIPSCompliantAPI"))
		    {
		        if (request.b())
		        {
		            return await base.ProcessRequestAsync(request);
		        }
		        // The base handles the change only when the requested value differs from
		        // Constants.x; afterwards, if Constants.x is true, the algorithm is "3DES" and
		        // Argon2Engine.nx() is false, the algorithm is switched to "AES256".
		        if (Constants.x != request.c())
		        {
		            await base.ProcessRequestAsync(request);
		            if (Constants.x && algorithm.Q("3DES") && !Argon2Engine.nx())
		            {
		                algorithm.v("AES256");
		            }
		        }
		    }
		    else
		    {
		        return await base.ProcessRequestAsync(request);
		    }
		    return "";
		}
		//#endregion
	}
}
