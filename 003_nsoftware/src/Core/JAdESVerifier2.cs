/*
 * Removes and verifies JAdES signatures in a component built on JadesSignatureComponent. Unsign
 * loads the document and looks the label up in NewSignatures. It then detaches that one signature,
 * from its owning signature's countersignature list or from the top-level processor, or clears
 * them all when the label is empty. Verify loads the document, validates each signature by index,
 * and then always ends the operation as unsuccessful and clears native storages. A nested factory
 * singleton, returned by GetConverter, creates instances of the component.
 */
using System;
using nsoftware.SecureBlackbox;
using Core;

namespace Core
{
	[TypeInfoAttribute("JAdESVerifier", 13059, "")]
	public class JAdESVerifier2 : JadesSignatureComponent
	{
		public JAdESVerifier2(object owner, object context) : base(owner, context)
		{
			if (owner is IComponentBase)
			{
				Listener = owner as ISignatureValidationEvents2;
			}
			Label = "JAdESVerifier";
			Closing = true;
		}

		public override void DisposeManaged()
		{
			base.DisposeManaged();
		}

		[MethodInfoAttribute("Unsign")]
		public void Unsign(string sigLabel)
		{
			SigningData = ValueUtilities.EmptyBytes();
			try
			{
				bool success = false;
				Load(true, true);
				try
				{
					// An empty label selects all signatures (-1); any other label must match.
					int index = -1;
					if (!ValueUtilities.IsNullOrEmptyString(sigLabel))
					{
						// The label is converted with ToSequenceName before the lookup, and a
						// label that is not found raises the invalid-label error.
						index = NewSignatures.IndexOf(TspHelpers.ToSequenceName(sigLabel));
						if (index < 0)
						{
							TspHelpers.RaiseInvalidEntityLabel();
						}
					}
					// This accepts -1, meaning all signatures, or any valid index into
					// NewSignatures.
					if (index < -1 || index >= NewSignatures.Count)
					{
						ValueUtilities.ThrowError("Index out of bounds");
					}
					if (index >= 0)
					{
						SBJAdES.TElJAdESSignatureInfo signature = GetNativeSignature(index);
						int position = -1;
						// A countersignature's index in NewSignatures is not its position in its
						// owner's list, so the owner's list is searched by reference identity.
						if (StreamUtils.IsNotNull(signature.OwnerSignature))
						{
							SBJAdES.TElJAdESSignatureInfo owner = signature.OwnerSignature;
							int count = owner.CountersignatureCount;
							for (int i = 0; i < count; i++)
							{
								if ((object)owner[i] == (object)signature)
								{
									position = i;
									break;
								}
							}
							if (position < 0)
							{
								ValueUtilities.ThrowError("Index out of bounds");
							}
							owner.RemoveCountersignature(position);
						}
						else
						{
							// A top-level signature is located in the processor's own list by
							// reference identity, the same way.
							int count = FSignatureProcessor.SignatureCount;
							for (int i = 0; i < count; i++)
							{
								if ((object)FSignatureProcessor[i] == (object)signature)
								{
									position = i;
									break;
								}
							}
							if (position < 0)
							{
								ValueUtilities.ThrowError("Index out of bounds");
							}
							FSignatureProcessor.RemoveSignature(position);
						}
					}
					else
					{
						FSignatureProcessor.ClearSignatures();
					}
					if (openCount > 1)
					{
						ExtractAllSignatures();
					}
					success = true;
				}
				finally
				{
					// Success stays false if any step above threw, so EndOperation is told of the
					// failure.
					EndOperation(success);
				}
			}
			catch (SecureBlackboxErrorBase)
			{
				throw;
			}
			catch (Exception ex)
			{
				StreamUtils.ThrowWithMessage(ex, "Operation failed");
			}
		}

		[MethodInfoAttribute("Verify")]
		public void Verify()
		{
			ClientAuthRequestedFlag = false;
			Load(true, true);
			try
			{
				// The flag is true only when at least one signature was loaded.
				ClientAuthRequestedFlag = NewSignatures.Count > 0;
				int count = NewSignatures.Count;
				for (int i = 0; i < count; i++)
				{
					ValidateSignature(i);
				}
			}
			finally
			{
				// Verification never reports success here, and native storages are cleared even
				// when validation throws.
				EndOperation(false);
				ClearNativeStorages();
			}
		}

		public override ComponentBase.ValueConverter GetConverter()
		{
			return JAdESVerifier2.JAdESVerifierFactory.Instance55;
		}

		public class JAdESVerifierFactory : JadesSignatureComponent.FormatDescriptor
		{
			public static readonly JAdESVerifier2.JAdESVerifierFactory Instance55 = new JAdESVerifier2.JAdESVerifierFactory();

			protected internal JAdESVerifierFactory()
			{
			}

			public override Type GetComponentType()
			{
				return typeof(JAdESVerifier2);
			}

			public override object CreateComponent(object owner, object context)
			{
				return new JAdESVerifier2(owner, context);
			}
		}
	}
}
