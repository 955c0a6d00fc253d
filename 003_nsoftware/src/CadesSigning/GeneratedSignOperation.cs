/*
 * Holds the settings and components for making, extending and checking XML and SOAP signatures,
 * including XAdES ones. The settings classes (XmlSignatureSettings, SoapSignature and the
 * reference, namespace and signature lists) keep per-signature options behind Get/Set pairs and
 * also read and write them by setting name as encoded strings. SoapSigner's signature actions
 * share one sequence: new operation context, BeginOperation, pick the signature handler by index,
 * check it has a XAdES processor, run the step, then always EndOperation and restore
 * ActiveSettings. SoapVerifier loads the message when not already processing, validates every
 * signature and can remove one or all of them. Each component and settings class returns a static
 * factory from GetDescriptor, and three small event-args classes carry an error code and
 * description.
 */
using System;

namespace CadesSigning
{

	/// <summary>
	/// Each list is kept in a pair: the Store field is the owned object, created in the constructor
	/// and freed in ReleaseHandles, while the Current field is what the getters return and is
	/// either that same store or null after a null assignment.
	/// </summary>
	public class XmlSignatureSettings : ComponentBase
	{
		protected internal SBXMLCore.TElXMLDOMDocument FXMLDocument;
		protected internal int ProcessingDepth;
		protected internal string Identifier;
		protected internal bool WriteBom;
		protected internal bool NormalizeNewLines;
		protected internal bool StripWhitespace;
		protected internal NamespaceList NamespaceStore;
		protected internal NamespaceList CurrentNamespaces;
		protected internal ReferenceList ReferenceStore;
		protected internal ReferenceList CurrentReferences;
		protected internal bool IncludeKeyInfo;
		protected internal bool IncludeKeyValueInfo;
		protected internal short KeyInfoDetailLevel;
		protected internal string KeyInfoCustomXml;
		protected internal XmlFormatSettings XmlFormatting;

		/// <summary>
		/// Drops every reference whose SignatureIndex is zero or more, which is how
		/// ExtractReferences tags the items it adds. Items with a negative index stay. For indices
		/// [-1, 0, -1, 1] the two middle-and-last entries go and two entries remain.
		/// </summary>
		protected internal void RemoveMarkedReferences()
		{
			int i = 0;
			// The walk runs from the last index down so that RemoveAt never shifts an entry that
			// has not been checked yet.
			for (i = ReferenceStore.Count - 1; i >= 0; i--)
			{
				if (ReferenceStore.GetReference(i).SignatureIndex >= 0)
				{
					ReferenceStore.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Copies each reference of a loaded signature into a new ReferenceItem, tags it with
		/// SigIndex and appends it to ReferenceStore. A null list adds nothing. Items added before
		/// a failure stay in the store; only the item being built when the failure happens is
		/// freed.
		/// </summary>
		protected internal void ExtractReferences(int SigIndex, SBXMLSec.TElXMLReferenceList AReferences)
		{
			if (AReferences == null)
			{
				return ;
			}
			SBXMLSec.TElXMLReference AReference = null;
			ReferenceItem xmlReference = null;
			int i = 0;
			for (i = 0; i <= AReferences.Count - 1; i++)
			{
				AReference = AReferences[i];
				xmlReference = new ReferenceItem();
				try
				{
					xmlReference.AssignReference(AReference);
					xmlReference.SetSignatureIndex(SigIndex);
					ReferenceStore.AddItem(xmlReference);
				}
				catch (Exception)
				{
					// FreeAndNil takes its target by ref as object, so the item goes through a
					// temporary and is cast back before the exception is rethrown unchanged.
					object temp = xmlReference;
					ErrorUtils.FreeAndNil(ref temp);
					xmlReference = (ReferenceItem)temp;
					throw;
				}
			}
		}

		public string GetIdentifier()
		{
			string _Result = Identifier;
			return _Result;
		}

		public void SetIdentifier(string value)
		{
			Identifier = value;
		}

		public NamespaceList GetNamespaces()
		{
			NamespaceList _Result = CurrentNamespaces;
			return _Result;
		}

		/// <summary>
		/// A non-null value is passed to the store's AppendList, and the store, not the argument,
		/// becomes the current list, so later changes to the caller's list are not seen here. Null
		/// clears the store and makes the getter return null.
		/// </summary>
		public void SetNamespaces(NamespaceList value)
		{
			// Assigning the current list again does nothing, which also keeps the store from being
			// appended to itself.
			if (!object.ReferenceEquals(value, CurrentNamespaces))
			{
				if (value != null)
				{
					NamespaceStore.AppendList(value);
					CurrentNamespaces = NamespaceStore;
				}
				else
				{
					NamespaceStore.Clear();
					CurrentNamespaces = null;
				}
			}
		}

		public ReferenceList GetReferences()
		{
			ReferenceList _Result = CurrentReferences;
			return _Result;
		}

		/// <summary>
		/// Works like SetNamespaces: a non-null list goes into ReferenceStore through AppendList
		/// and the store becomes current; null clears the store and the getter then returns null.
		/// </summary>
		public void SetReferences(ReferenceList value)
		{
			if (!object.ReferenceEquals(value, CurrentReferences))
			{
				if (value != null)
				{
					ReferenceStore.AppendList(value);
					CurrentReferences = ReferenceStore;
				}
				else
				{
					ReferenceStore.Clear();
					CurrentReferences = null;
				}
			}
		}

		/// <summary>
		/// Maps each known setting name, compared with SameText, to a field and turns it into text
		/// with the converters of the factory returned by GetDescriptor: flags through
		/// BoolToString, text through EncodeString. Any other name goes to the base class.
		/// </summary>
		protected internal override string ReadSetting(string PropName)
		{
			string _Result;
			if (ErrorUtils.SameText(PropName, "IncludeKey"))
			{
				_Result = GetDescriptor().BoolToString(IncludeKeyInfo);
			}
			else if (ErrorUtils.SameText(PropName, "IncludeKeyValue"))
			{
				_Result = GetDescriptor().BoolToString(IncludeKeyValueInfo);
			}
			else if (ErrorUtils.SameText(PropName, "KeyInfoDetails"))
			{
				// The numeric detail level is first turned into its text form by XmlElementLocator
				// and only then encoded.
				_Result = GetDescriptor().EncodeString(XmlElementLocator.KeyInfoDetailsToString(KeyInfoDetailLevel));
			}
			else if (ErrorUtils.SameText(PropName, "KeyInfoCustomXML"))
			{
				_Result = GetDescriptor().EncodeString(KeyInfoCustomXml);
			}
			else if (ErrorUtils.SameText(PropName, "XMLFormatting"))
			{
				// The formatting object is written out as one settings string, which WriteSetting
				// reads back with LoadFromString.
				_Result = GetDescriptor().EncodeString(XmlFormatting.ToSettingsString());
			}
			else if (ErrorUtils.SameText(PropName, "WriteBOM"))
			{
				_Result = GetDescriptor().BoolToString(WriteBom);
			}
			else if (ErrorUtils.SameText(PropName, "NormalizeNewLine"))
			{
				_Result = GetDescriptor().BoolToString(NormalizeNewLines);
			}
			else if (ErrorUtils.SameText(PropName, "StripWhitespace"))
			{
				_Result = GetDescriptor().BoolToString(StripWhitespace);
			}
			else
			{
				_Result = base.ReadSetting(PropName);
			}
			return _Result;
		}

		/// <summary>
		/// Reverse of ReadSetting for the same names; each value is decoded with the descriptor's
		/// StringToBool or DecodeString before it is stored. The name NormalizeNewLine, without the
		/// final s, sets the NormalizeNewLines field.
		/// </summary>
		protected internal override void WriteSetting(string PropName, string PropVal)
		{
			if (ErrorUtils.SameText(PropName, "IncludeKey"))
			{
				IncludeKeyInfo = GetDescriptor().StringToBool(PropVal);
			}
			else if (ErrorUtils.SameText(PropName, "IncludeKeyValue"))
			{
				IncludeKeyValueInfo = GetDescriptor().StringToBool(PropVal);
			}
			else if (ErrorUtils.SameText(PropName, "KeyInfoDetails"))
			{
				// ParseKeyInfoDetails also receives the current level along with the decoded text.
				KeyInfoDetailLevel = XmlElementLocator.ParseKeyInfoDetails(GetDescriptor().DecodeString(PropVal), KeyInfoDetailLevel);
			}
			else if (ErrorUtils.SameText(PropName, "KeyInfoCustomXML"))
			{
				KeyInfoCustomXml = GetDescriptor().DecodeString(PropVal);
			}
			else if (ErrorUtils.SameText(PropName, "XMLFormatting"))
			{
				// The text is loaded into the existing XmlFormatting object; the object itself is
				// not replaced.
				XmlFormatting.LoadFromString(GetDescriptor().DecodeString(PropVal));
			}
			else if (ErrorUtils.SameText(PropName, "WriteBOM"))
			{
				WriteBom = GetDescriptor().StringToBool(PropVal);
			}
			else if (ErrorUtils.SameText(PropName, "NormalizeNewLine"))
			{
				NormalizeNewLines = GetDescriptor().StringToBool(PropVal);
			}
			else if (ErrorUtils.SameText(PropName, "StripWhitespace"))
			{
				StripWhitespace = GetDescriptor().StringToBool(PropVal);
			}
			else
			{
				base.WriteSetting(PropName, PropVal);
			}
		}

		/// <summary>
		/// Both Current list fields start pointing at their stores, so the getters return empty,
		/// non-null lists until null is assigned.
		/// </summary>
		public XmlSignatureSettings(object Owner, object Port) : base(Owner, Port)
		{
			FXMLDocument = new SBXMLCore.TElXMLDOMDocument();
			ProcessingDepth = 0;
			Identifier = "";
			WriteBom = true;
			NormalizeNewLines = true;
			StripWhitespace = false;
			NamespaceStore = new NamespaceList();
			CurrentNamespaces = NamespaceStore;
			ReferenceStore = new ReferenceList();
			CurrentReferences = ReferenceStore;
			IncludeKeyInfo = true;
			IncludeKeyValueInfo = true;
			KeyInfoDetailLevel = 8;
			KeyInfoCustomXml = "";
			XmlFormatting = new XmlFormatSettings();
		}

		/// <summary>
		/// Frees the two stores, the formatting object and the DOM document, in that order, before
		/// the base class releases its own handles.
		/// </summary>
		public override void ReleaseHandles()
		{
			object temp = ReferenceStore;
			ErrorUtils.FreeAndNil(ref temp);
			ReferenceStore = (ReferenceList)temp;
			temp = NamespaceStore;
			ErrorUtils.FreeAndNil(ref temp);
			NamespaceStore = (NamespaceList)temp;
			temp = XmlFormatting;
			ErrorUtils.FreeAndNil(ref temp);
			XmlFormatting = (XmlFormatSettings)temp;
			temp = FXMLDocument;
			ErrorUtils.FreeAndNil(ref temp);
			FXMLDocument = (SBXMLCore.TElXMLDOMDocument)temp;
			base.ReleaseHandles();
		}

		public string Identifier2
		{
			get
			{
				XmlSignatureSettings p = this;
				return p.GetIdentifier();
			}
			set
			{
				XmlSignatureSettings p = this;
				p.SetIdentifier(value);
			}
		}

		public NamespaceList Namespaces
		{
			get
			{
				XmlSignatureSettings p = this;
				return p.GetNamespaces();
			}
			set
			{
				XmlSignatureSettings p = this;
				p.SetNamespaces(value);
			}
		}

		public ReferenceList References
		{
			get
			{
				XmlSignatureSettings p = this;
				return p.GetReferences();
			}
			set
			{
				XmlSignatureSettings p = this;
				p.SetReferences(value);
			}
		}

		/// <summary>
		/// Returns the shared factory, whose converters ReadSetting and WriteSetting use for
		/// encoding and decoding.
		/// </summary>
		public override ComponentHost.ValueConverter GetDescriptor()
		{
			return XmlSignatureSettings.XmlSignatureSettingsFactory.Instance;
		}

		/// <summary>
		/// A single instance is built in the static constructor; the constructor is protected, so
		/// other code uses Instance. CreateComponent builds a new XmlSignatureSettings for the
		/// given owner and port.
		/// </summary>
		public class XmlSignatureSettingsFactory : ComponentBase.ComponentRegistry
		{
			public static readonly XmlSignatureSettings.XmlSignatureSettingsFactory Instance;

			protected internal XmlSignatureSettingsFactory()
			{
			}

			static XmlSignatureSettingsFactory()
			{
				Instance = new XmlSignatureSettings.XmlSignatureSettingsFactory();
			}

			public override System.Type GetComponentType()
			{
				return typeof(XmlSignatureSettings);
			}

			public override object CreateComponent(object Owner, object Port)
			{
				return new XmlSignatureSettings(Owner, Port);
			}
		}

	}


	/// <summary>
	/// CreateEmpty and CreateItem let the base list build new lists and new entries of the right
	/// types; GetReference and the indexer cast the stored item to ReferenceItem.
	/// </summary>
	[AttributeNamesAttribute("XMLReferenceList", "XMLReference")]
	public class ReferenceList : KeyListBase, System.Collections.IList
	{
		public override KeyListBase CreateEmpty()
		{
			KeyListBase _Result = new ReferenceList();
			return _Result;
		}

		public override SettingsItem CreateItem()
		{
			SettingsItem _Result = new ReferenceItem();
			return _Result;
		}

		public ReferenceItem GetReference(int Index)
		{
			ReferenceList p = this;
			ReferenceItem _Result = (ReferenceItem)p.GetItem(Index);
			return _Result;
		}

		public ReferenceList() : base()
		{
		}

		public override void ReleaseHandles()
		{
			base.ReleaseHandles();
		}

		/// <summary>
		/// Any source that is not a ReferenceList raises the invalid-type error before the base
		/// append runs.
		/// </summary>
		public override void AppendList(KeyListBase Source)
		{
			if (!(Source is ReferenceList))
			{
				ErrorUtils.RaiseInvalidTypeError();
			}
			base.AppendList(Source);
		}

		/// <summary>
		/// Returns the index of the first entry whose Id matches ID under StringEquals with its
		/// third argument set to true, or -1 when nothing matches, including on an empty list.
		/// </summary>
		public int FindReferenceIndex(string ID)
		{
			ReferenceList p = this;
			int _Result = -1;
			int i = 0;
			for (i = 0; i <= p.Count - 1; i++)
			{
				if (SBStrUtils.__Global.StringEquals(p.GetReference(i).Id, ID, true))
				{
					_Result = i;
					break;
				}
			}
			return _Result;
		}

		/// <summary>
		/// IndexerName sets the name the indexer carries in compiled metadata to ReferenceItems.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("ReferenceItems")]
		public ReferenceItem this[int Index]
		{
			get
			{
				ReferenceList p = this;
				return p.GetReference(Index);
			}
		}

	}


	/// <summary>
	/// Same structure as ReferenceList for NamespaceItem entries: typed creation through
	/// CreateEmpty and CreateItem, typed access through GetNamespace and the indexer, and
	/// AppendList accepts only another NamespaceList.
	/// </summary>
	[AttributeNamesAttribute("XMLNamespaceList", "XMLNamespace")]
	public class NamespaceList : KeyListBase, System.Collections.IList
	{
		public override KeyListBase CreateEmpty()
		{
			KeyListBase _Result = new NamespaceList();
			return _Result;
		}

		public override SettingsItem CreateItem()
		{
			SettingsItem _Result = new NamespaceItem();
			return _Result;
		}

		public NamespaceItem GetNamespace(int Index)
		{
			NamespaceList p = this;
			NamespaceItem _Result = (NamespaceItem)p.GetItem(Index);
			return _Result;
		}

		public NamespaceList() : base()
		{
		}

		public override void ReleaseHandles()
		{
			base.ReleaseHandles();
		}

		public override void AppendList(KeyListBase Source)
		{
			if (!(Source is NamespaceList))
			{
				ErrorUtils.RaiseInvalidTypeError();
			}
			base.AppendList(Source);
		}

		[System.Runtime.CompilerServices.IndexerName("NamespaceItems")]
		public NamespaceItem this[int Index]
		{
			get
			{
				NamespaceList p = this;
				return p.GetNamespace(Index);
			}
		}

	}


	/// <summary>
	/// SignerSettings holds the options for a new signature and is always a SoapSignature here. The
	/// signature actions switch ActiveSettings to the loaded signature's settings for the duration
	/// of one call and then restore it.
	/// </summary>
	[ComponentAttribute("SOAPSigner", 923, "")]
	public class SoapSigner : SoapSignerBase
	{
		/// <summary>
		/// Clears any previous result and takes the event sink for the signature chain from the
		/// sender when it implements the XML signing events.
		/// </summary>
		protected internal override void SetTarget(object Sender)
		{
			FResult = null;
			if (Sender is IXmlSigningEvents)
			{
				FXAdESEvents = ((IXmlSigningEvents)Sender) as ISignatureChainEvents;
			}
		}

		/// <summary>
		/// Returns null, and so builds no XAdES signer, when SigningTimeIncluded is false on the
		/// signer settings. Otherwise it validates parameters, prepares XML events and configures a
		/// new XAdES signer against the settings' document.
		/// </summary>
		protected internal override SBXMLAdESIntf.TElXAdESSigner PrepareXAdESSigner()
		{
			SoapSigner signer = this;
			SoapSignature signature = (SoapSignature)SignerSettings;
			SBXMLAdESIntf.TElXAdESSigner _Result;
			if (!signature.SigningTimeIncluded)
			{
				_Result = null;
				return _Result;
			}
			signer.ValidateParameters();
			signer.PrepareXMLEvents();
			_Result = new SBXMLAdESIntf.TElXAdESSigner((SBBaseClasses.Component)null);
			try
			{
				signer.SetupXAdESSigner(_Result, signature.FDocument);
			}
			catch (Exception)
			{
				// If setup fails, the half-built signer is freed before the exception is rethrown,
				// so the caller never receives it.
				object temp = _Result;
				ErrorUtils.FreeAndNil(ref temp);
				_Result = (SBXMLAdESIntf.TElXAdESSigner)temp;
				throw;
			}
			// The progress event carries the prepared signer so a handler can adjust it before it
			// is used.
			signer.FireProgressCustom(0, ProductName + ".AfterPrepareSigner.XAdESSigner", _Result);
			return _Result;
		}

		protected internal override void AfterGenerateSignature(SBXMLSig.TElXMLSigner Signer)
		{
			base.AfterGenerateSignature(Signer);
		}

		/// <summary>
		/// The base preparation runs before the profile step, so the profile step sees the signer
		/// as the base class left it.
		/// </summary>
		protected internal override void DoPrepareSignature(SBXMLSig.TElXMLSigner Signer)
		{
			SoapSigner signer = this;
			base.DoPrepareSignature(Signer);
			signer.ApplyProfilePrepareSignature(Signer);
		}

		/// <summary>
		/// After the base step, the signed-properties reference is set up, then the profile is
		/// applied using the handler's XAdES processor cast to a XAdES signer.
		/// </summary>
		protected internal override void DoBeforeSign(SBXMLSig.TElXMLSigner Signer)
		{
			SoapSigner signer = this;
			base.DoBeforeSign(Signer);
			signer.SetupSignedPropsRef(Signer);
			signer.ApplyProfileBeforeSign(Signer, (SBXMLAdESIntf.TElXAdESSigner)FSignatureHandler.XAdESProcessor);
		}

		protected internal override void DoAfterSign(SBXMLSig.TElXMLSigner Signer)
		{
			SoapSigner signer = this;
			base.DoAfterSign(Signer);
			signer.ApplyProfileAfterSign(Signer);
		}

		/// <summary>
		/// Nothing is raised when no event sink was set.
		/// </summary>
		protected internal override void RaiseTimestampRequest(string Server, string Transport, string[] HashAlgorithms, bool[] RequireCert)
		{
			if (FXAdESEvents != null)
			{
				(FXAdESEvents as IXmlSigningEvents).FireTimestampRequest(Server, Transport, HashAlgorithms, RequireCert);
			}
		}

		/// <summary>
		/// Returns the live SignerSettings object, so changes to it affect the next signature.
		/// </summary>
		public SoapSignature GetSignature()
		{
			SoapSignature _Result = (SoapSignature)SignerSettings;
			return _Result;
		}

		/// <summary>
		/// Copies the given values into the existing SignerSettings; the passed object is not kept.
		/// A value that is not a SoapSignature raises the invalid-type error inside CopyFrom.
		/// </summary>
		public void SetSignature(SoapSignature value)
		{
			SignerSettings.CopyFrom(value);
		}

		/// <summary>
		/// Turns SigningTimeIncluded on for new signatures, so PrepareXAdESSigner builds a XAdES
		/// signer unless a caller turns it off.
		/// </summary>
		public SoapSigner(object Owner, object Port) : base(Owner, Port)
		{
			((SoapSignature)SignerSettings).SigningTimeIncluded = true;
		}

		public override void ReleaseHandles()
		{
			base.ReleaseHandles();
		}

		/// <summary>
		/// Thin wrapper over BeginOperation; pair with Close, whose flag is passed to EndOperation.
		/// </summary>
		[ActionAttribute("Open")]
		public void Open()
		{
			SoapSigner signer = this;
			signer.BeginOperation();
		}

		[ActionAttribute("Close")]
		public void Close(bool SaveMessage)
		{
			SoapSigner signer = this;
			signer.EndOperation(SaveMessage);
		}

		/// <summary>
		/// Adds a timestamp to the existing signature at SigIndex. RefersTo is passed on to
		/// AddTimestamp as it is.
		/// </summary>
		[ActionAttribute("Timestamp")]
		public void Timestamp(int SigIndex, int RefersTo)
		{
			SoapSigner signer = this;
			// This check is outside the try block, so its error reaches the caller directly and no
			// operation is begun.
			if (ErrorUtils.IsEmpty(FTimestampingServer))
			{
				ErrorUtils.RaiseError(1048578, "No timestamp server specified");
			}
			OperationContext = ErrorUtils.CreateOperationContext();
			try
			{
				// FSaveChanges starts false on every call, so EndOperation receives false unless a
				// step in between sets it.
				FSaveChanges = false;
				signer.BeginOperation();
				try
				{
					// Valid indices run from 0 to SignatureHandlerCount - 1; with 2 signatures, 2
					// or -1 both raise the load error.
					if (SigIndex < 0 || SigIndex >= FSOAPMessage.SignatureHandlerCount)
					{
						ErrorUtils.RaiseLoadError("Failed to load signature data");
					}
					// While the action runs, ActiveSettings points at the settings of the chosen
					// signature; the finally block puts SignerSettings back.
					ActiveSettings = SignatureList.GetSignature(SigIndex);
					SoapSignature signature = (SoapSignature)ActiveSettings;
					SBXMLAdESIntf.TElXAdESVerifier _XAdESVerifier;
					SBXMLSOAP.TElXMLSOAPCustomSignatureHandler handler = FSOAPMessage[SigIndex];
					// Only base signature handlers are accepted, and among those only ones with a
					// XAdES processor attached.
					if (!(handler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler))
					{
						ErrorUtils.RaiseError(33554436, "Unsupported signature type");
					}
					FSignatureHandler = handler as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler;
					_XAdESVerifier = (SBXMLAdESIntf.TElXAdESVerifier)FSignatureHandler.XAdESProcessor;
					if (_XAdESVerifier == null)
					{
						ErrorUtils.RaiseLoadError("Unsupported signature type");
					}
					// The SigningTimeIncluded flag of the loaded signature is what decides here
					// whether it is treated as XAdES.
					if (!signature.SigningTimeIncluded)
					{
						ErrorUtils.RaiseError(1048579, "The signature is not a XAdES signature");
					}
					signer.SetupXAdESVerifier(_XAdESVerifier);
					signer.AddTimestamp(_XAdESVerifier, signature, RefersTo);
					// RefreshXAdESInfo runs only when ProcessingDepth is above 1; at depth 1 or
					// below the refresh is skipped.
					if (ProcessingDepth > 1)
					{
						signer.RefreshXAdESInfo(SigIndex);
					}
				}
				finally
				{
					// Runs on success and on failure, so the operation is always ended and the
					// handler reference is never left behind for the next action.
					signer.EndOperation(FSaveChanges);
					ActiveSettings = SignerSettings;
					FSignatureHandler = null;
				}
			}
			catch (BlackboxException)
			{
				// Exceptions of the library's own type pass through unchanged; any other exception
				// is handed to ErrorLogger.ReportException.
				throw;
			}
			catch (Exception E)
			{
				ErrorLogger.ReportException(E, "Operation failed");
			}
		}

		/// <summary>
		/// Same sequence as Timestamp without the timestamp-server check; the upgrade itself runs
		/// between PrepareXMLEvents and CleanupXMLEvents.
		/// </summary>
		[ActionAttribute("Upgrade")]
		public void UpgradeSignature(int SigIndex, int RefersTo)
		{
			SoapSigner signer = this;
			OperationContext = ErrorUtils.CreateOperationContext();
			try
			{
				FSaveChanges = false;
				signer.BeginOperation();
				try
				{
					if (SigIndex < 0 || SigIndex >= FSOAPMessage.SignatureHandlerCount)
					{
						ErrorUtils.RaiseLoadError("Failed to load signature data");
					}
					ActiveSettings = SignatureList.GetSignature(SigIndex);
					SoapSignature signature = (SoapSignature)ActiveSettings;
					SBXMLAdESIntf.TElXAdESVerifier _XAdESVerifier;
					SBXMLSOAP.TElXMLSOAPCustomSignatureHandler handler = FSOAPMessage[SigIndex];
					if (!(handler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler))
					{
						ErrorUtils.RaiseError(33554436, "Unsupported signature type");
					}
					FSignatureHandler = handler as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler;
					_XAdESVerifier = (SBXMLAdESIntf.TElXAdESVerifier)FSignatureHandler.XAdESProcessor;
					if (_XAdESVerifier == null)
					{
						ErrorUtils.RaiseLoadError("Unsupported signature type");
					}
					if (!signature.SigningTimeIncluded)
					{
						ErrorUtils.RaiseError(1048579, "The signature is not a XAdES signature");
					}
					signer.SetupXAdESVerifier(_XAdESVerifier);
					signer.PrepareXMLEvents();
					try
					{
						signer.Upgrade(_XAdESVerifier, signature, RefersTo);
					}
					finally
					{
						// Cleanup sits in its own finally so XML events are cleaned up even when
						// the upgrade throws, before the outer finally ends the operation.
						signer.CleanupXMLEvents();
					}
					if (ProcessingDepth > 1)
					{
						signer.RefreshXAdESInfo(SigIndex);
					}
				}
				finally
				{
					signer.EndOperation(FSaveChanges);
					ActiveSettings = SignerSettings;
					FSignatureHandler = null;
				}
			}
			catch (BlackboxException)
			{
				throw;
			}
			catch (Exception E)
			{
				ErrorLogger.ReportException(E, "Operation failed");
			}
		}

		/// <summary>
		/// Same sequence as UpgradeSignature, running AddValidationDataRefs on the loaded signature
		/// instead of Upgrade.
		/// </summary>
		[ActionAttribute("AddValidationDataRefs")]
		public void AddValidationDataRefs(int SigIndex)
		{
			SoapSigner signer = this;
			OperationContext = ErrorUtils.CreateOperationContext();
			try
			{
				FSaveChanges = false;
				signer.BeginOperation();
				try
				{
					if (SigIndex < 0 || SigIndex >= FSOAPMessage.SignatureHandlerCount)
					{
						ErrorUtils.RaiseLoadError("Failed to load signature data");
					}
					ActiveSettings = SignatureList.GetSignature(SigIndex);
					SoapSignature signature = (SoapSignature)ActiveSettings;
					SBXMLAdESIntf.TElXAdESVerifier _XAdESVerifier;
					SBXMLSOAP.TElXMLSOAPCustomSignatureHandler handler = FSOAPMessage[SigIndex];
					if (!(handler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler))
					{
						ErrorUtils.RaiseError(33554436, "Unsupported signature type");
					}
					FSignatureHandler = handler as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler;
					_XAdESVerifier = (SBXMLAdESIntf.TElXAdESVerifier)FSignatureHandler.XAdESProcessor;
					if (_XAdESVerifier == null)
					{
						ErrorUtils.RaiseLoadError("Unsupported signature type");
					}
					if (!signature.SigningTimeIncluded)
					{
						ErrorUtils.RaiseError(1048579, "The signature is not a XAdES signature");
					}
					signer.SetupXAdESVerifier(_XAdESVerifier);
					signer.PrepareXMLEvents();
					try
					{
						signer.AddValidationDataRefs(_XAdESVerifier, signature);
					}
					finally
					{
						signer.CleanupXMLEvents();
					}
					if (ProcessingDepth > 1)
					{
						signer.RefreshXAdESInfo(SigIndex);
					}
				}
				finally
				{
					signer.EndOperation(FSaveChanges);
					ActiveSettings = SignerSettings;
					FSignatureHandler = null;
				}
			}
			catch (BlackboxException)
			{
				throw;
			}
			catch (Exception E)
			{
				ErrorLogger.ReportException(E, "Operation failed");
			}
		}

		/// <summary>
		/// Same sequence as UpgradeSignature, running AddValidationDataValues on the loaded
		/// signature.
		/// </summary>
		[ActionAttribute("AddValidationDataValues")]
		public void AddValidationDataValues(int SigIndex)
		{
			SoapSigner signer = this;
			OperationContext = ErrorUtils.CreateOperationContext();
			try
			{
				FSaveChanges = false;
				signer.BeginOperation();
				try
				{
					if (SigIndex < 0 || SigIndex >= FSOAPMessage.SignatureHandlerCount)
					{
						ErrorUtils.RaiseLoadError("Failed to load signature data");
					}
					ActiveSettings = SignatureList.GetSignature(SigIndex);
					SoapSignature signature = (SoapSignature)ActiveSettings;
					SBXMLAdESIntf.TElXAdESVerifier _XAdESVerifier;
					SBXMLSOAP.TElXMLSOAPCustomSignatureHandler handler = FSOAPMessage[SigIndex];
					if (!(handler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler))
					{
						ErrorUtils.RaiseError(33554436, "Unsupported signature type");
					}
					FSignatureHandler = handler as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler;
					_XAdESVerifier = (SBXMLAdESIntf.TElXAdESVerifier)FSignatureHandler.XAdESProcessor;
					if (_XAdESVerifier == null)
					{
						ErrorUtils.RaiseLoadError("Unsupported signature type");
					}
					if (!signature.SigningTimeIncluded)
					{
						ErrorUtils.RaiseError(1048579, "The signature is not a XAdES signature");
					}
					signer.SetupXAdESVerifier(_XAdESVerifier);
					signer.PrepareXMLEvents();
					try
					{
						signer.AddValidationDataValues(_XAdESVerifier, signature);
					}
					finally
					{
						signer.CleanupXMLEvents();
					}
					if (ProcessingDepth > 1)
					{
						signer.RefreshXAdESInfo(SigIndex);
					}
				}
				finally
				{
					signer.EndOperation(FSaveChanges);
					ActiveSettings = SignerSettings;
					FSignatureHandler = null;
				}
			}
			catch (BlackboxException)
			{
				throw;
			}
			catch (Exception E)
			{
				ErrorLogger.ReportException(E, "Operation failed");
			}
		}

		/// <summary>
		/// Same sequence as UpgradeSignature, running AddTimestampValidationData on the loaded
		/// signature.
		/// </summary>
		[ActionAttribute("AddTimestampValidationData")]
		public void AddTimestampValidationData(int SigIndex)
		{
			SoapSigner signer = this;
			OperationContext = ErrorUtils.CreateOperationContext();
			try
			{
				FSaveChanges = false;
				signer.BeginOperation();
				try
				{
					if (SigIndex < 0 || SigIndex >= FSOAPMessage.SignatureHandlerCount)
					{
						ErrorUtils.RaiseLoadError("Failed to load signature data");
					}
					ActiveSettings = SignatureList.GetSignature(SigIndex);
					SoapSignature signature = (SoapSignature)ActiveSettings;
					SBXMLAdESIntf.TElXAdESVerifier _XAdESVerifier;
					SBXMLSOAP.TElXMLSOAPCustomSignatureHandler handler = FSOAPMessage[SigIndex];
					if (!(handler is SBXMLSOAP.TElXMLSOAPBaseSignatureHandler))
					{
						ErrorUtils.RaiseError(33554436, "Unsupported signature type");
					}
					FSignatureHandler = handler as SBXMLSOAP.TElXMLSOAPBaseSignatureHandler;
					_XAdESVerifier = (SBXMLAdESIntf.TElXAdESVerifier)FSignatureHandler.XAdESProcessor;
					if (_XAdESVerifier == null)
					{
						ErrorUtils.RaiseLoadError("Unsupported signature type");
					}
					if (!signature.SigningTimeIncluded)
					{
						ErrorUtils.RaiseError(1048579, "The signature is not a XAdES signature");
					}
					signer.SetupXAdESVerifier(_XAdESVerifier);
					signer.PrepareXMLEvents();
					try
					{
						signer.AddTimestampValidationData(_XAdESVerifier, signature);
					}
					finally
					{
						signer.CleanupXMLEvents();
					}
					if (ProcessingDepth > 1)
					{
						signer.RefreshXAdESInfo(SigIndex);
					}
				}
				finally
				{
					signer.EndOperation(FSaveChanges);
					ActiveSettings = SignerSettings;
					FSignatureHandler = null;
				}
			}
			catch (BlackboxException)
			{
				throw;
			}
			catch (Exception E)
			{
				ErrorLogger.ReportException(E, "Operation failed");
			}
		}

		/// <summary>
		/// Returns the shared signer factory used by the settings conversions.
		/// </summary>
		public override ComponentHost.ValueConverter GetDescriptor()
		{
			return SoapSigner.SoapSignerFactory.Instance;
		}

		/// <summary>
		/// Static single instance built in the static constructor; CreateComponent builds a new
		/// SoapSigner for the given owner and port.
		/// </summary>
		public class SoapSignerFactory : SoapSignerBase.SoapSignerKind
		{
			public static readonly SoapSigner.SoapSignerFactory Instance;

			protected internal SoapSignerFactory()
			{
			}

			static SoapSignerFactory()
			{
				Instance = new SoapSigner.SoapSignerFactory();
			}

			public override System.Type GetComponentType()
			{
				return typeof(SoapSigner);
			}

			public override object CreateComponent(object Owner, object Port)
			{
				return new SoapSigner(Owner, Port);
			}
		}

	}


	/// <summary>
	/// Adds SOAP-specific fields to the XAdES settings; two of them, the token IDs, are reachable
	/// only by setting name through GetConfig and SetConfig, with no Get/Set pair.
	/// </summary>
	[ElementInfoAttribute("SOAPSignature", 926, "")]
	public class SoapSignature : XadesSignatureSettings
	{
		protected internal int SignatureType;
		protected internal string SignatureName;
		protected internal string BinarySecurityTokenId;
		protected internal string SecurityTokenReferenceId;

		/// <summary>
		/// The two token-ID names are reported in addition to whatever the base class reports.
		/// </summary>
		protected internal override bool IsUnknownProperty(string PropName)
		{
			return base.IsUnknownProperty(PropName) || ErrorUtils.SameText(PropName, "BinarySecurityTokenID") || ErrorUtils.SameText(PropName, "SecurityTokenReferenceID");
		}

		/// <summary>
		/// Unlike XmlSignatureSettings, these two values are encoded with the default converter
		/// rather than the class descriptor.
		/// </summary>
		protected internal override string GetConfig(string PropName)
		{
			string TempRetVal;
			if (ErrorUtils.SameText(PropName, "BinarySecurityTokenID"))
			{
				TempRetVal = ComponentHost.ValueConverter.Default.EncodeString(BinarySecurityTokenId);
			}
			else if (ErrorUtils.SameText(PropName, "SecurityTokenReferenceID"))
			{
				TempRetVal = ComponentHost.ValueConverter.Default.EncodeString(SecurityTokenReferenceId);
			}
			else
			{
				TempRetVal = base.GetConfig(PropName);
			}
			return TempRetVal;
		}

		protected internal override void SetConfig(string PropName, string PropVal)
		{
			if (ErrorUtils.SameText(PropName, "BinarySecurityTokenID"))
			{
				BinarySecurityTokenId = ComponentHost.ValueConverter.Default.DecodeString(PropVal);
			}
			else if (ErrorUtils.SameText(PropName, "SecurityTokenReferenceID"))
			{
				SecurityTokenReferenceId = ComponentHost.ValueConverter.Default.DecodeString(PropVal);
			}
			else
			{
				base.SetConfig(PropName, PropVal);
			}
		}

		/// <summary>
		/// The base reset runs first, so the defaults set here replace whatever it sets for
		/// CanonicalizationMethodCode; they match the constructor's defaults.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			CanonicalizationMethodCode = 3;
			SignatureType = 0;
			SignatureName = "";
			BinarySecurityTokenId = "";
			SecurityTokenReferenceId = "";
		}

		public override SettingsItem CreateEmpty()
		{
			SettingsItem _Result = new SoapSignature();
			return _Result;
		}

		/// <summary>
		/// The four SOAP fields are copied directly, then the base copy runs. SignatureType is
		/// assigned without going through SetSignatureType, so no canonicalization change is made
		/// at this point.
		/// </summary>
		public override void CopyFrom(SettingsItem Source)
		{
			if (!(Source is SoapSignature))
			{
				ErrorUtils.RaiseInvalidTypeError();
			}
			SignatureType = (Source as SoapSignature).SignatureType;
			SignatureName = (Source as SoapSignature).SignatureName;
			BinarySecurityTokenId = (Source as SoapSignature).BinarySecurityTokenId;
			SecurityTokenReferenceId = (Source as SoapSignature).SecurityTokenReferenceId;
			base.CopyFrom(Source);
		}

		public int GetSignatureType()
		{
			int _Result = SignatureType;
			return _Result;
		}

		/// <summary>
		/// Changing the type also sets CanonicalizationMethodCode: 1 sets it to 3, 2 sets it to 1.
		/// Any other value stores 0 and leaves the code unchanged. For example, setting 2 on a type
		/// of 0 gives type 2 and code 1, while setting 5 gives type 0 with the code as it was.
		/// </summary>
		public void SetSignatureType([ElementNameAttribute("SOAPSignatureType")] int value)
		{
			// Setting the current value again does nothing, so a canonicalization code chosen
			// separately is not overwritten.
			if (SignatureType == value)
			{
				return ;
			}
			if (value == 1)
			{
				CanonicalizationMethodCode = 3;
				SignatureType = value;
			}
			else if (value == 2)
			{
				CanonicalizationMethodCode = 1;
				SignatureType = value;
			}
			else
			{
				SignatureType = 0;
			}
		}

		public string GetSignatureName()
		{
			string _Result = SignatureName;
			return _Result;
		}

		public void SetSignatureName(string value)
		{
			SignatureName = value;
		}

		/// <summary>
		/// New settings start with type 0, empty name and token IDs, and canonicalization code 3,
		/// the same as after Reset.
		/// </summary>
		public SoapSignature() : base()
		{
			CanonicalizationMethodCode = 3;
			SignatureType = 0;
			SignatureName = "";
			BinarySecurityTokenId = "";
			SecurityTokenReferenceId = "";
		}

		public override void Initialize()
		{
			base.Initialize();
		}

		/// <summary>
		/// The property uses the same element name as the value parameter of SetSignatureType.
		/// </summary>
		[ElementNameAttribute("SOAPSignatureType")]
		public int SignatureType2
		{
			get
			{
				SoapSignature p = this;
				return p.GetSignatureType();
			}
			set
			{
				SoapSignature p = this;
				p.SetSignatureType(value);
			}
		}

		public string SignatureName2
		{
			get
			{
				SoapSignature p = this;
				return p.GetSignatureName();
			}
			set
			{
				SoapSignature p = this;
				p.SetSignatureName(value);
			}
		}

	}


	/// <summary>
	/// Typed list of SoapSignature entries: CreateItem builds new SoapSignature items, GetSignature
	/// and the indexer cast to that type, and AppendList accepts only another SoapSignatureList.
	/// </summary>
	[AttributeNamesAttribute("SOAPSignatureList", "SOAPSignature")]
	public class SoapSignatureList : CollectionBase, System.Collections.IList
	{
		public override KeyListBase CreateEmpty()
		{
			KeyListBase _Result = new SoapSignatureList();
			return _Result;
		}

		public override SettingsItem CreateItem()
		{
			SettingsItem _Result = new SoapSignature();
			return _Result;
		}

		public SoapSignature GetSignature(int Index)
		{
			SoapSignatureList p = this;
			SoapSignature _Result = (SoapSignature)p.GetItem(Index);
			return _Result;
		}

		public SoapSignatureList() : base()
		{
		}

		public override void ReleaseHandles()
		{
			base.ReleaseHandles();
		}

		public override void AppendList(KeyListBase Source)
		{
			if (!(Source is SoapSignatureList))
			{
				ErrorUtils.RaiseInvalidTypeError();
			}
			base.AppendList(Source);
		}

		[System.Runtime.CompilerServices.IndexerName("SignatureItems")]
		public SoapSignature this[int Index]
		{
			get
			{
				SoapSignatureList p = this;
				return p.GetSignature(Index);
			}
		}

	}
}
namespace nsoftware.SecureBlackbox
{
	using System;

	/// <summary>
	/// Read-only error code and description; the internal fields are filled within the assembly.
	/// </summary>
	public class SoapsignerAsyncCompletedEventArgs : System.EventArgs
	{
		internal int _ErrorCode;
		public int ErrorCode
		{
			get
			{ return _ErrorCode; }
		}

		internal string _Description;
		public string Description
		{
			get
			{ return _Description; }
		}
	}
}

namespace CadesSigning
{

	/// <summary>
	/// Verifies signatures in a loaded SOAP message and can remove them. IsVerifier is set to true
	/// in the constructor.
	/// </summary>
	[ComponentAttribute("SOAPVerifier", 924, "")]
	public class SoapVerifier : SoapSignatureComponent
	{
		/// <summary>
		/// Events reach the verifier only when the owner implements the verifier events interface;
		/// otherwise FXAdESEvents is not set here.
		/// </summary>
		public SoapVerifier(object Owner, object Port) : base(Owner, Port)
		{
			if (Owner is ISoapVerifierEvents)
			{
				FXAdESEvents = ((ISoapVerifierEvents)Owner) as ISignatureChainEvents;
			}
			ProductName = "SOAPVerifier";
			IsVerifier = true;
		}

		public override void ReleaseHandles()
		{
			base.ReleaseHandles();
		}

		[ActionAttribute("Open")]
		public void Open()
		{
			SoapVerifier verifier = this;
			verifier.BeginOperation();
		}

		[ActionAttribute("Close")]
		public void Close(bool SaveMessage)
		{
			SoapVerifier verifier = this;
			verifier.EndOperation(SaveMessage);
		}

		/// <summary>
		/// At ProcessingDepth 0 the message and its signatures are loaded first and MessageLoaded
		/// is raised; at a higher depth the already loaded message is used. The depth is raised
		/// around the validation loop and lowered in finally, together with CleanupXMLEvents.
		/// </summary>
		[ActionAttribute("Verify")]
		public void Verify()
		{
			SoapVerifier verifier = this;
			// Reset before loading, so a failed load leaves HasSignatures false.
			HasSignatures = false;
			if (ProcessingDepth == 0)
			{
				verifier.LoadMessage();
				try
				{
					verifier.LoadSignatures();
					verifier.RaiseMessageLoaded();
				}
				catch (BlackboxException)
				{
					throw;
				}
				catch (Exception E)
				{
					// Load failures other than the library's own exception type are passed to
					// ReportException instead of being rethrown here.
					ErrorLogger.ReportException(E, "Failed to load the file");
				}
			}
			ProcessingDepth = ProcessingDepth + 1;
			try
			{
				HasSignatures = FSOAPMessage.SignatureHandlerCount > 0;
				int i = 0;
				// Each handler index from 0 to count - 1 is validated in order; an empty message
				// runs no iterations and leaves HasSignatures false.
				for (i = 0; i <= FSOAPMessage.SignatureHandlerCount - 1; i++)
				{
					verifier.ValidateSignature(i);
				}
			}
			finally
			{
				ProcessingDepth = ProcessingDepth - 1;
				verifier.CleanupXMLEvents();
			}
		}

		/// <summary>
		/// SigIndex 0 or more removes that one signature; -1 removes all of them.
		/// </summary>
		[ActionAttribute("Unsign")]
		public void Unsign(int SigIndex)
		{
			SoapVerifier verifier = this;
			OperationContext = ErrorUtils.CreateOperationContext();
			try
			{
				// Becomes true only after every step succeeds, so EndOperation receives false when
				// removal or reloading fails.
				bool _StorePerformed = false;
				verifier.BeginOperation();
				try
				{
					// -1 is allowed here as the remove-all value; anything below it, or at or
					// above the count, raises the load error.
					if (SigIndex < -1 || SigIndex >= FSOAPMessage.SignatureHandlerCount)
					{
						ErrorUtils.RaiseLoadError("Failed to load signature data");
					}
					if (SigIndex >= 0)
					{
						FSOAPMessage.RemoveSignature(SigIndex);
					}
					else
					{
						// Removes from the last index each time: with 3 signatures, indices 2, 1
						// and 0 are removed and the loop stops at count 0.
						while (FSOAPMessage.SignatureHandlerCount > 0)
						{
							FSOAPMessage.RemoveSignature(FSOAPMessage.SignatureHandlerCount - 1);
						}
					}
					// The signature list is reloaded only when ProcessingDepth is above 1.
					if (ProcessingDepth > 1)
					{
						verifier.LoadSignatures();
					}
					_StorePerformed = true;
				}
				finally
				{
					verifier.EndOperation(_StorePerformed);
				}
			}
			catch (BlackboxException)
			{
				throw;
			}
			catch (Exception E)
			{
				ErrorLogger.ReportException(E, "Operation failed");
			}
		}

		/// <summary>
		/// Returns the shared verifier factory, Instance19.
		/// </summary>
		public override ComponentHost.ValueConverter GetDescriptor()
		{
			return SoapVerifier.SoapVerifierFactory.Instance19;
		}

		/// <summary>
		/// Single instance built in the static constructor; CreateComponent builds a new
		/// SoapVerifier for the given owner and port.
		/// </summary>
		public class SoapVerifierFactory : SoapSignatureComponent.ComponentKind
		{
			public static readonly SoapVerifier.SoapVerifierFactory Instance19;

			protected internal SoapVerifierFactory()
			{
			}

			static SoapVerifierFactory()
			{
				Instance19 = new SoapVerifier.SoapVerifierFactory();
			}

			public override System.Type GetComponentType()
			{
				return typeof(SoapVerifier);
			}

			public override object CreateComponent(object Owner, object Port)
			{
				return new SoapVerifier(Owner, Port);
			}
		}

	}
}
namespace nsoftware.SecureBlackbox
{
	using System;

	/// <summary>
	/// Same shape as the signer's event args: a read-only error code and description filled through
	/// internal fields.
	/// </summary>
	public class SoapverifierAsyncCompletedEventArgs : System.EventArgs
	{
		internal int _ErrorCode;
		public int ErrorCode
		{
			get
			{ return _ErrorCode; }
		}

		internal string _Description;
		public string Description
		{
			get
			{ return _Description; }
		}
	}
}

namespace nsoftware.SecureBlackbox
{
	using System;

	/// <summary>
	/// Same shape as the other event-args classes: a read-only error code and description filled
	/// through internal fields.
	/// </summary>
	public class SshclientAsyncCompletedEventArgs : System.EventArgs
	{
		internal int _ErrorCode;
		public int ErrorCode
		{
			get
			{ return _ErrorCode; }
		}

		internal string _Description;
		public string Description
		{
			get
			{ return _Description; }
		}
	}
}
