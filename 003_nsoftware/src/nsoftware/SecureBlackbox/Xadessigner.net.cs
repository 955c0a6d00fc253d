/*
 * Adds XAdES handling to an XML signing component. The constructor marks the new signature as
 * XAdES. PrepareSigner then attaches a XAdES signer processor and begins chain validation, which
 * ReleaseXadesProcessor later ends, while PrepareVerifier always attaches a XAdES verifier. When
 * the signature location is XAdES.CounterSignature, the new signature goes into a
 * counter-signature container of an existing signature and references that signature's
 * SignatureValue element. The public actions all follow one pattern: open the document, pick a
 * signature by index, check that it is XAdES, run a timestamp, upgrade or validation-data step,
 * reload the signature when there are several, then close and restore ActiveSignature.
 */
using nsoftware.SecureBlackbox;
using System;

namespace nsoftware.SecureBlackbox
{
	public class XadessignerAsyncCompletedEventArgs : EventArgs
   {
     internal int _ErrorCode;
     public int ErrorCode { get { return _ErrorCode; } }
     internal string _Description;
     public string Description { get { return _Description; } }
   }
}
namespace CadesSigning
{	[Component("XAdESSigner", 1795, "")]
	public class XadesSignerAdapter : SignerComponentBase
	{
		/// <summary>
		/// Each On handler forwards to the sink, cast to IFormatEvents2, only when SignerEvents is
		/// set.
		/// </summary>
		protected internal override void OnFormatText(string[] a, int b, int c, string d)
		{
			if (SignerEvents != null)
				(SignerEvents as IFormatEvents2).FireFormatText(a, b, c, d);
		}

		protected internal override void OnFormatElement(string[] a, string[] b, int c, string d, bool e)
		{
			if (SignerEvents != null)
				(SignerEvents as IFormatEvents2).FireFormatElement(a, b, c, d, e);
		}

		protected internal override void OnExternalSign(string a, string b, string c, string d, string[] e)
		{
			if (SignerEvents != null)
				(SignerEvents as IFormatEvents2).FireExternalSign(a, b, c, d, e);
		}

		protected internal override void OnTimestampRequest(string a, string b, string[] c, bool[] d)
		{
			if (SignerEvents != null)
				(SignerEvents as IFormatEvents2).FireTimestampRequest(a, b, c, d);
		}

		protected internal override void AttachEventSink(object a)
		{
			// ChainEvents is cleared first, so only SignerEvents carries events. SignerEvents
			// becomes null if the sink implements IFormatEvents2 but not ISignatureChainEvents,
			// and it is left unchanged for any other sink.
			ChainEvents = null;
			if (a is IFormatEvents2)
				SignerEvents = (IFormatEvents2)a as ISignatureChainEvents;
		}

		protected internal override SBXMLSig.TElXMLSigner PrepareSigner()
		{
			XadesSignerAdapter c;
			c = this;;
			XAdESSignature a;
			SBXMLSig.TElXMLSigner b;
			b = base.PrepareSigner();
			a = (XAdESSignature)NewSignature;
			// If IsXAdES is false, a plain XML signer is returned, with no XAdES processor and no
			// chain validation begun.
			if (a.IsXAdES)
			{
				c.CheckSigningCertificate();
				c.BeginChainValidation();
				b.XAdESProcessor = new SBXMLAdESIntf.TElXAdESSigner(null);
				c.SetupXAdESSigner(b.XAdESProcessor, a.XAdESOptions);
				// The hook name is built from ComponentName, for example
				// XAdESSigner.AfterPrepareSigner.XAdESSigner, and the hook runs after the options
				// are applied, so it sees the configured processor.
				c.InvokeHook(0, ComponentName + ".AfterPrepareSigner.XAdESSigner", b.XAdESProcessor);
			};
			return b;
		}

		protected internal override void PrepareVerifier(SBXMLSig.TElXMLVerifier AVerifier)
		{
			XadesSignerAdapter a;
			a = this;;
			base.PrepareVerifier(AVerifier);
			// Unlike the signer, the verifier gets a XAdES processor regardless of IsXAdES; the
			// action methods report an unsupported type for any verifier that has none.
			AVerifier.XAdESProcessor = new SBXMLAdESIntf.TElXAdESVerifier(null);
			a.SetupXAdESVerifier(AVerifier.XAdESProcessor);
			a.InvokeHook(0, ComponentName + ".AfterPrepareVerifier.XAdESVerifier", AVerifier.XAdESProcessor);
		}

		protected internal override void ResetState()
		{
			base.ResetState();
		}

		protected internal override SBXMLCore.TElXMLDOMElement DoPrepareEnvelopedSignatureLocation(SBXMLCore.TElXMLDOMDocument XMLDocument, string XMLElement, NamespaceList XPathNamespaces)
		{
			XAdESSignature a;
			a = (XAdESSignature)NewSignature;
			SBXMLCore.TElXMLNodeSet b;
			SBXMLCore.TElXMLDOMNode c;
			SBXMLSig.TElXMLVerifier d;
			SBXMLAdESIntf.TElXAdESVerifier e;
			SBXMLSec.TElXMLReference f;
			string g;
			int h;
			SBXMLCore.TElXMLDOMElement i;
			// Counter-signing searches FXMLDocument, not the XMLDocument argument; every other
			// location uses the base placement.
			if (SBStrUtils.__Global.StringEquals(SignatureLocation, "XAdES.CounterSignature", true))
			{
				i = null;
				b = null;
				d = null;
				e = null;;
				try
				{
					// With no XPath, every signature in the document is a candidate; otherwise the
					// XPath is resolved with NamespaceMap.
					if (ErrorUtils.IsEmpty(a.CounterSignatureXPath))
					{
						b = XmlElementLocator.FindAllSignatures(FXMLDocument);
					}
					else
					{
						b = XmlElementLocator.FindXMLNodeSet(FXMLDocument, a.CounterSignatureXPath, NamespaceMap);
					}
					;
					if (b != null)
					{
						int j;
						// Runs h from 0 to Count - 1; for example, Count 3 makes j 2, then 3 as
						// the stop value, visiting 0, 1 and 2, while an empty set skips the loop.
						j = b.Count - 1;
						h = 0;
						if (h <= j)
						{
							j += 1;;
							do
							{
								c = b[h];
								// Only the first element node is used: break follows whether
								// loading succeeded or not, so later candidates are never
								// counter-signed.
								if (c is SBXMLCore.TElXMLDOMElement)
								{
									d = new SBXMLSig.TElXMLVerifier(null);
									e = new SBXMLAdESIntf.TElXAdESVerifier(null);
									d.XAdESProcessor = e;
									try
									{
										d.Load((SBXMLCore.TElXMLDOMElement)c);
										if (!e.IsEnabled)
											throw new SBXMLDefs.EElXMLAdESError("Signature doesn't contain XAdES info");
										// The returned container becomes the placement for the new
										// signature; the result stays null if no element node was
										// found or if loading failed before this line.
										i = e.AddCounterSignatureContainer(null);
										// The SignatureValue reference is added only when no
										// reference entries are pending and the signer has no
										// references yet.
										if ((CountPendingSignatures() == 0) && (FSigner.References.Count == 0))
										{
											g = XmlElementLocator.GetElementId(d.Signature.SignatureValue.XMLElement, IdAttribute, IdAttributeNamespace);
											// A null or empty id needs a new one. SignatureValueId
											// is used once and then cleared; otherwise a random id
											// such as SignatureValue-12345 is generated.
											if ((g == null ? 0 : g.Length) <= 0)
											{
												if (!ErrorUtils.IsEmpty(a.SignatureValueId))
												{
													g = a.SignatureValueId;
													a.SignatureValueId = "";
												}
												else
												{
													g = "SignatureValue-" + ErrorUtils.IntToStr((long)(ulong)SBRandom.__Global.SBRndGenerate(2147483647));
												};
												XmlElementLocator.SetElementId(d.Signature.SignatureValue.XMLElement, g, IdAttribute, IdAttributeNamespace);
											};
											f = new SBXMLSec.TElXMLReference();
											// A reference with URI #SignatureValue-12345 points at
											// the counter-signed element, and URINode gives the
											// signer that node directly.
											FSigner.References.Add(f);
											f.URI = "#" + g;
											f.URINode = d.Signature.SignatureValue.XMLElement;
										};
									}
									catch (Exception k)
									{
										ErrorLogger.ReportException(k, "Failed to load signature data");
									};
									break;
								}
								h += 1;;
							}
							while (h != j);
						}
					};
				}
				finally
				{
					// The node set, verifier and XAdES verifier are freed on every path;
					// FreeAndNil takes a ref object, so each goes through l.
					object l;
					l = b;
					ErrorUtils.FreeAndNil(ref l);
					b = (SBXMLCore.TElXMLNodeSet)l;
					l = d;
					ErrorUtils.FreeAndNil(ref l);
					d = (SBXMLSig.TElXMLVerifier)l;
					l = e;
					ErrorUtils.FreeAndNil(ref l);
					e = (SBXMLAdESIntf.TElXAdESVerifier)l;;
				}
			}
			else
			{
				i = base.DoPrepareEnvelopedSignatureLocation(XMLDocument, XMLElement, XPathNamespaces);
			};
			return i;
		}

		protected internal override void ApplyPrepareProfile()
		{
			XadesSignerAdapter a;
			a = this;;
			// Base profile steps run first, then the XAdES steps on FSigner.
			base.ApplyPrepareProfile();
			a.ApplyProfilePrepareSignature(FSigner);
		}

		protected internal override void ApplyBeforeSignProfile()
		{
			XadesSignerAdapter a;
			a = this;;
			base.ApplyBeforeSignProfile();
			// The signed-properties reference is set up before the profile's before-sign step.
			a.SetupSignedPropsRef(FSigner);
			a.ApplyProfileBeforeSign(FSigner, FSigner.XAdESProcessor);
		}

		protected internal override void ApplyAfterSignProfile()
		{
			XadesSignerAdapter a;
			a = this;;
			base.ApplyAfterSignProfile();
			a.ApplyProfileAfterSign(FSigner);
		}

		protected internal override void ReleaseXadesProcessor()
		{
			XadesSignerAdapter d;
			d = this;
			d.EndChainValidation();
			// The processor is detached from FSigner before it is freed, so FSigner never holds a
			// freed processor; EndChainValidation above pairs with BeginChainValidation in
			// PrepareSigner.
			if ((FSigner != null) && (FSigner.XAdESProcessor != null))
			{
				SBXMLAdESIntf.TElXAdESProcessor a;
				a = FSigner.XAdESProcessor;
				FSigner.XAdESProcessor = null;
				object b;
				b = a;
				ErrorUtils.FreeAndNil(ref b);
				a = (SBXMLAdESIntf.TElXAdESProcessor)b;
			};
			base.ReleaseXadesProcessor();
		}

		public XAdESSignature GetSignatureInfo()
		{
			XAdESSignature a;
			// Returns NewSignature itself, so changes the caller makes affect the next signing.
			a = (XAdESSignature)NewSignature;
			return a;
		}

		public void SetSignatureInfo(XAdESSignature a)
		{
			// Copies into the existing NewSignature rather than replacing it.
			NewSignature.CopyFrom(a);
		}

		public XadesSignerAdapter(object a, object b)
			: base(a, b)
		{
			// ComponentName prefixes the hook names used in PrepareSigner and PrepareVerifier.
			ComponentName = "XAdESSigner";
			((SignatureElementBase)NewSignature).IsXAdES = true;
		}

		public override void ReleaseResources()
		{
			base.ReleaseResources();
		}

		[Action("Open")]
		public void OpenSignature()
		{
			XadesSignerAdapter a;
			a = this;
			a.DoOpen();
		}

		[Action("Close")]
		public void CloseSignature(bool a)
		{
			XadesSignerAdapter b;
			b = this;
			b.DoClose(a);
		}

		[Action("Timestamp")]
		public void RunTimestamp(int a, int b)
		{
			XadesSignerAdapter k;
			k = this;
			// Only timestamping needs a server; the other actions skip this check.
			if (ErrorUtils.IsEmpty(TimestampServer))
				ErrorUtils.RaiseError(1048578, "No timestamp server specified");;
			OperationStart = ErrorUtils.GetTicks();
			try
			{
				// SaveOnClose is reset before each run, and DoClose in the finally receives
				// whatever value it holds at the end.
				SaveOnClose = false;
				k.DoOpen();;
				try
				{
					// The index must lie in [0, FVerifiers.Count); with two loaded signatures, 0
					// and 1 pass and 2 is reported.
					if ((a < 0) || (a >= FVerifiers.Count))
						ErrorUtils.RaiseException("Failed to load signature data");
					ActiveSignature = SignatureList.GetSignature(a);
					XAdESSignature c;
					c = ((XAdESSignatureList)SignatureList).GetItem(a);
					SBXMLSig.TElXMLVerifier d;
					d = (SBXMLSig.TElXMLVerifier)(FVerifiers[a]);
					SBXMLAdESIntf.TElXAdESVerifier e;
					e = d.XAdESProcessor;
					if (e == null)
						ErrorUtils.RaiseException("Unsupported signature type");
					if (!c.IsXAdES)
						ErrorUtils.RaiseError(1048579, "The signature is not a XAdES signature");
					k.SetupXAdESVerifier(e);
					k.AddTimestamp(e, c, b);
					// The signature is reloaded only when the document holds more than one
					// signature.
					if (SignatureCount > 1)
						k.ReloadSignature(a);
				}
				finally
				{
					k.DoClose(SaveOnClose);
					// ActiveSignature goes back to NewSignature even when the step failed.
					ActiveSignature = NewSignature;
				};
			}
			catch (BlackboxException)
			{
				// Library exceptions pass through unchanged; any other exception is reported as
				// Operation failed.
				throw;
			}
			catch (Exception f)
			{
				ErrorLogger.ReportException(f, "Operation failed");
			};
		}

		[Action("Upgrade")]
		public void RunUpgrade(int a, int b)
		{
			XadesSignerAdapter k;
			k = this;
			OperationStart = ErrorUtils.GetTicks();
			try
			{
				SaveOnClose = false;
				k.DoOpen();;
				try
				{
					if ((a < 0) || (a >= FVerifiers.Count))
						ErrorUtils.RaiseException("Failed to load signature data");
					ActiveSignature = SignatureList.GetSignature(a);
					XAdESSignature c;
					c = ((XAdESSignatureList)SignatureList).GetItem(a);
					SBXMLSig.TElXMLVerifier d;
					d = (SBXMLSig.TElXMLVerifier)(FVerifiers[a]);
					SBXMLAdESIntf.TElXAdESVerifier e;
					e = d.XAdESProcessor;
					if (e == null)
						ErrorUtils.RaiseException("Unsupported signature type");
					if (!c.IsXAdES)
						ErrorUtils.RaiseError(1048579, "The signature is not a XAdES signature");
					k.SetupXAdESVerifier(e);
					// The inner finally ends chain validation even when Upgrade throws, before the
					// outer finally closes the document.
					k.BeginChainValidation();
					try
					{
						k.Upgrade(e, c, b);
					}
					finally
					{
						k.EndChainValidation();
					};
					if (SignatureCount > 1)
						k.ReloadSignature(a);
				}
				finally
				{
					k.DoClose(SaveOnClose);
					ActiveSignature = NewSignature;
				};
			}
			catch (BlackboxException)
			{
				throw;
			}
			catch (Exception f)
			{
				ErrorLogger.ReportException(f, "Operation failed");
			};
		}

		[Action("AddValidationDataRefs")]
		public void RunAddValidationDataRefs(int a)
		{
			XadesSignerAdapter j;
			j = this;
			OperationStart = ErrorUtils.GetTicks();
			try
			{
				SaveOnClose = false;
				j.DoOpen();;
				try
				{
					if ((a < 0) || (a >= FVerifiers.Count))
						ErrorUtils.RaiseException("Failed to load signature data");
					ActiveSignature = SignatureList.GetSignature(a);
					XAdESSignature b;
					b = ((XAdESSignatureList)SignatureList).GetItem(a);
					SBXMLSig.TElXMLVerifier c;
					c = (SBXMLSig.TElXMLVerifier)(FVerifiers[a]);
					SBXMLAdESIntf.TElXAdESVerifier d;
					d = c.XAdESProcessor;
					if (d == null)
						ErrorUtils.RaiseException("Unsupported signature type");
					if (!b.IsXAdES)
						ErrorUtils.RaiseError(1048579, "The signature is not a XAdES signature");
					j.SetupXAdESVerifier(d);
					j.BeginChainValidation();
					try
					{
						// Same open, check and close sequence as RunUpgrade, with the
						// validation-data references step inside the chain-validation bracket.
						j.AddValidationDataRefs(d, b);
					}
					finally
					{
						j.EndChainValidation();
					};
					if (SignatureCount > 1)
						j.ReloadSignature(a);
				}
				finally
				{
					j.DoClose(SaveOnClose);
					ActiveSignature = NewSignature;
				};
			}
			catch (BlackboxException)
			{
				throw;
			}
			catch (Exception f)
			{
				ErrorLogger.ReportException(f, "Operation failed");
			};
		}

		[Action("AddValidationDataValues")]
		public void RunAddValidationDataValues(int a)
		{
			XadesSignerAdapter j;
			j = this;
			OperationStart = ErrorUtils.GetTicks();
			try
			{
				SaveOnClose = false;
				j.DoOpen();;
				try
				{
					if ((a < 0) || (a >= FVerifiers.Count))
						ErrorUtils.RaiseException("Failed to load signature data");
					ActiveSignature = SignatureList.GetSignature(a);
					XAdESSignature b;
					b = ((XAdESSignatureList)SignatureList).GetItem(a);
					SBXMLSig.TElXMLVerifier c;
					c = (SBXMLSig.TElXMLVerifier)(FVerifiers[a]);
					SBXMLAdESIntf.TElXAdESVerifier d;
					d = c.XAdESProcessor;
					if (d == null)
						ErrorUtils.RaiseException("Unsupported signature type");
					if (!b.IsXAdES)
						ErrorUtils.RaiseError(1048579, "The signature is not a XAdES signature");
					j.SetupXAdESVerifier(d);
					j.BeginChainValidation();
					try
					{
						// Same sequence again, with the validation-data values step inside the
						// bracket.
						j.AddValidationDataValues(d, b);
					}
					finally
					{
						j.EndChainValidation();
					};
					if (SignatureCount > 1)
						j.ReloadSignature(a);
				}
				finally
				{
					j.DoClose(SaveOnClose);
					ActiveSignature = NewSignature;
				};
			}
			catch (BlackboxException)
			{
				throw;
			}
			catch (Exception f)
			{
				ErrorLogger.ReportException(f, "Operation failed");
			};
		}

		[Action("AddTimestampValidationData")]
		public void RunAddTimestampValidationData(int a)
		{
			XadesSignerAdapter j;
			j = this;
			OperationStart = ErrorUtils.GetTicks();
			try
			{
				SaveOnClose = false;
				j.DoOpen();;
				try
				{
					if ((a < 0) || (a >= FVerifiers.Count))
						ErrorUtils.RaiseException("Failed to load signature data");
					ActiveSignature = SignatureList.GetSignature(a);
					XAdESSignature b;
					b = ((XAdESSignatureList)SignatureList).GetItem(a);
					SBXMLSig.TElXMLVerifier c;
					c = (SBXMLSig.TElXMLVerifier)(FVerifiers[a]);
					SBXMLAdESIntf.TElXAdESVerifier d;
					d = c.XAdESProcessor;
					if (d == null)
						ErrorUtils.RaiseException("Unsupported signature type");
					if (!b.IsXAdES)
						ErrorUtils.RaiseError(1048579, "The signature is not a XAdES signature");
					j.SetupXAdESVerifier(d);
					j.BeginChainValidation();
					try
					{
						// Same sequence again, with the timestamp validation-data step inside the
						// bracket.
						j.AddTimestampValidationData(d, b);
					}
					finally
					{
						j.EndChainValidation();
					};
					if (SignatureCount > 1)
						j.ReloadSignature(a);
				}
				finally
				{
					j.DoClose(SaveOnClose);
					ActiveSignature = NewSignature;
				};
			}
			catch (BlackboxException)
			{
				throw;
			}
			catch (Exception f)
			{
				ErrorLogger.ReportException(f, "Operation failed");
			};
		}

		public override ComponentHost.ValueConverter GetDescriptor()
		{
			return XadesSignerDescriptor.Instance;
		}

		internal int CountPendingSignatures()
		{
			int a;
			int b;
			b = 0;
			int c;
			c = ReferenceEntries.Count - 1;
			a = 0;
			if (a <= c)
			{
				c += 1;;
				do
				{
					// Counts reference entries whose SignatureIndex is -1; for example, indices
					// -1, 0, -1 give 2, and an empty list gives 0.
					if (ReferenceEntries.GetEntry(a).SignatureIndex == -1)
						b += 1;
					a += 1;;
				}
				while (a != c);
			}
			return b;
		}

		public class XadesSignerDescriptor : SignerComponentBase.SignerDescriptorBase
		{
			public static readonly XadesSignerAdapter.XadesSignerDescriptor Instance;
			protected internal XadesSignerDescriptor()
			{
			}

			static XadesSignerDescriptor()
			{
				Instance = new XadesSignerAdapter.XadesSignerDescriptor();
			}

			public override Type GetObjectType()
			{
				return typeof(XadesSignerAdapter);
			}

			public override object CreateInstance(object a, object b)
			{
				return new XadesSignerAdapter(a, b);
			}
		}
	}
}
