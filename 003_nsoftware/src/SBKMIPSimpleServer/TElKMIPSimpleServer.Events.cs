/*
 * Exposes the subscriber events of the server component. Each event keeps its handlers in a
 * delegate field of the same name prefixed with F, built up through explicit add and remove
 * accessors that call Delegate.Combine and Delegate.Remove. Most operations come as a trio of
 * Before, main and After events: add key, derive key, rekey, rekey key pair, recertify, list, get
 * object, remove object, attribute reads and changes, encrypt, decrypt, sign, verify, hash and
 * MAC. The events share no state with one another, and a handler's place in a field's invocation
 * list follows the order of the += calls.
 */
using System;
using SBKMIPBuiltInServer;

namespace SBKMIPSimpleServer 
{
	#pragma warning disable 1591	

	public partial class TElKMIPSimpleServer: SBBaseClasses.TSBComponentBase
	{
		/// <summary>
		/// Because the accessors are written out, the += and -= on OnBeforeAddKey act directly on
		/// FOnBeforeAddKey, and that field is what the rest of the class reads when the event
		/// fires.
		/// </summary>
		public event TSBKMIPBuiltInBeforeAddKeyEvent OnBeforeAddKey
		{
			// Delegate.Combine returns a new delegate whose invocation list is the old list
			// followed by value. If the field is null the result is value itself, and if value is
			// null the field comes back unchanged. The cast is needed because Combine is typed as
			// Delegate.
			add { FOnBeforeAddKey = (TSBKMIPBuiltInBeforeAddKeyEvent)Delegate.Combine(FOnBeforeAddKey, value); }
			// Delegate.Remove drops the last matching entry from the list and leaves the field as
			// it was when value is absent or null. Removing the only handler sets the field to
			// null, so any invocation of it needs a null check.
			remove { FOnBeforeAddKey = (TSBKMIPBuiltInBeforeAddKeyEvent)Delegate.Remove(FOnBeforeAddKey, value); }
		}

		/// <summary>
		/// Repeated subscriptions are kept. Adding handler h twice gives the list [h, h], so h runs
		/// twice each time the delegate is invoked, and a single -= leaves [h].
		/// </summary>
		public event TSBKMIPBuiltInAddKeyEvent OnAddKey
		{
			add { FOnAddKey = (TSBKMIPBuiltInAddKeyEvent)Delegate.Combine(FOnAddKey, value); }
			// Worked example of Remove keeping order: with FOnAddKey holding [a, b, a], removing a
			// yields [a, b], because the last occurrence goes rather than the first.
			remove { FOnAddKey = (TSBKMIPBuiltInAddKeyEvent)Delegate.Remove(FOnAddKey, value); }
		}

		/// <summary>
		/// When a multicast delegate such as the one in FOnAfterAddKey is invoked, handlers run in
		/// list order, and an exception thrown by one stops the ones after it.
		/// </summary>
		public event TSBKMIPBuiltInAfterAddKeyEvent OnAfterAddKey
		{
			add { FOnAfterAddKey = (TSBKMIPBuiltInAfterAddKeyEvent)Delegate.Combine(FOnAfterAddKey, value); }
			remove { FOnAfterAddKey = (TSBKMIPBuiltInAfterAddKeyEvent)Delegate.Remove(FOnAfterAddKey, value); }
		}

		/// <summary>
		/// The derive-key trio repeats the same accessor pattern with its own delegate types. A
		/// handler type made for the add-key events cannot be attached here unless its signature
		/// converts to TSBKMIPBuiltInBeforeDeriveKeyEvent.
		/// </summary>
		public event TSBKMIPBuiltInBeforeDeriveKeyEvent OnBeforeDeriveKey
		{
			add { FOnBeforeDeriveKey = (TSBKMIPBuiltInBeforeDeriveKeyEvent)Delegate.Combine(FOnBeforeDeriveKey, value); }
			remove { FOnBeforeDeriveKey = (TSBKMIPBuiltInBeforeDeriveKeyEvent)Delegate.Remove(FOnBeforeDeriveKey, value); }
		}

		public event TSBKMIPBuiltInDeriveKeyEvent OnDeriveKey
		{
			// Delegate equality compares target object and method. A -= built from the same
			// instance method therefore removes an earlier +=, but a separately written lambda
			// usually does not match and leaves the handler in place.
			add { FOnDeriveKey = (TSBKMIPBuiltInDeriveKeyEvent)Delegate.Combine(FOnDeriveKey, value); }
			remove { FOnDeriveKey = (TSBKMIPBuiltInDeriveKeyEvent)Delegate.Remove(FOnDeriveKey, value); }
		}

		public event TSBKMIPBuiltInAfterDeriveKeyEvent OnAfterDeriveKey
		{
			add { FOnAfterDeriveKey = (TSBKMIPBuiltInAfterDeriveKeyEvent)Delegate.Combine(FOnAfterDeriveKey, value); }
			remove { FOnAfterDeriveKey = (TSBKMIPBuiltInAfterDeriveKeyEvent)Delegate.Remove(FOnAfterDeriveKey, value); }
		}

		/// <summary>
		/// Rekey and rekey key pair use separate fields, so subscribing to OnRekey does not
		/// subscribe to OnRekeyKeyPair, and the reverse holds too.
		/// </summary>
		public event TSBKMIPBuiltInBeforeRekeyEvent OnBeforeRekey
		{
			add { FOnBeforeRekey = (TSBKMIPBuiltInBeforeRekeyEvent)Delegate.Combine(FOnBeforeRekey, value); }
			remove { FOnBeforeRekey = (TSBKMIPBuiltInBeforeRekeyEvent)Delegate.Remove(FOnBeforeRekey, value); }
		}

		public event TSBKMIPBuiltInRekeyEvent OnRekey
		{
			add { FOnRekey = (TSBKMIPBuiltInRekeyEvent)Delegate.Combine(FOnRekey, value); }
			remove { FOnRekey = (TSBKMIPBuiltInRekeyEvent)Delegate.Remove(FOnRekey, value); }
		}

		public event TSBKMIPBuiltInAfterRekeyEvent OnAfterRekey
		{
			add { FOnAfterRekey = (TSBKMIPBuiltInAfterRekeyEvent)Delegate.Combine(FOnAfterRekey, value); }
			remove { FOnAfterRekey = (TSBKMIPBuiltInAfterRekeyEvent)Delegate.Remove(FOnAfterRekey, value); }
		}

		/// <summary>
		/// Same Combine and Remove pattern, writing FOnBeforeRekeyKeyPair. Each accessor replaces
		/// the field with a new delegate instance rather than changing the old one, so a reference
		/// copied from the field earlier keeps its old handler list.
		/// </summary>
		public event TSBKMIPBuiltInBeforeRekeyKeyPairEvent OnBeforeRekeyKeyPair
		{
			add { FOnBeforeRekeyKeyPair = (TSBKMIPBuiltInBeforeRekeyKeyPairEvent)Delegate.Combine(FOnBeforeRekeyKeyPair, value); }
			remove { FOnBeforeRekeyKeyPair = (TSBKMIPBuiltInBeforeRekeyKeyPairEvent)Delegate.Remove(FOnBeforeRekeyKeyPair, value); }
		}

		public event TSBKMIPBuiltInRekeyKeyPairEvent OnRekeyKeyPair
		{
			add { FOnRekeyKeyPair = (TSBKMIPBuiltInRekeyKeyPairEvent)Delegate.Combine(FOnRekeyKeyPair, value); }
			remove { FOnRekeyKeyPair = (TSBKMIPBuiltInRekeyKeyPairEvent)Delegate.Remove(FOnRekeyKeyPair, value); }
		}

		public event TSBKMIPBuiltInAfterRekeyKeyPairEvent OnAfterRekeyKeyPair
		{
			add { FOnAfterRekeyKeyPair = (TSBKMIPBuiltInAfterRekeyKeyPairEvent)Delegate.Combine(FOnAfterRekeyKeyPair, value); }
			remove { FOnAfterRekeyKeyPair = (TSBKMIPBuiltInAfterRekeyKeyPairEvent)Delegate.Remove(FOnAfterRekeyKeyPair, value); }
		}

		/// <summary>
		/// The recertify trio stores its handlers in FOnBeforeReCertify, FOnReCertify and
		/// FOnAfterReCertify, following the same add and remove rules as the key events above.
		/// </summary>
		public event TSBKMIPBuiltInBeforeReCertifyEvent OnBeforeReCertify
		{
			add { FOnBeforeReCertify = (TSBKMIPBuiltInBeforeReCertifyEvent)Delegate.Combine(FOnBeforeReCertify, value); }
			remove { FOnBeforeReCertify = (TSBKMIPBuiltInBeforeReCertifyEvent)Delegate.Remove(FOnBeforeReCertify, value); }
		}

		public event TSBKMIPBuiltInReCertifyEvent OnReCertify
		{
			add { FOnReCertify = (TSBKMIPBuiltInReCertifyEvent)Delegate.Combine(FOnReCertify, value); }
			remove { FOnReCertify = (TSBKMIPBuiltInReCertifyEvent)Delegate.Remove(FOnReCertify, value); }
		}

		public event TSBKMIPBuiltInAfterReCertifyEvent OnAfterReCertify
		{
			add { FOnAfterReCertify = (TSBKMIPBuiltInAfterReCertifyEvent)Delegate.Combine(FOnAfterReCertify, value); }
			remove { FOnAfterReCertify = (TSBKMIPBuiltInAfterReCertifyEvent)Delegate.Remove(FOnAfterReCertify, value); }
		}

		/// <summary>
		/// The list trio starts here. Unsubscribing a handler that was never added to OnBeforeList
		/// is harmless, because Remove returns the field unchanged.
		/// </summary>
		public event TSBKMIPBuiltInBeforeListEvent OnBeforeList
		{
			add { FOnBeforeList = (TSBKMIPBuiltInBeforeListEvent)Delegate.Combine(FOnBeforeList, value); }
			remove { FOnBeforeList = (TSBKMIPBuiltInBeforeListEvent)Delegate.Remove(FOnBeforeList, value); }
		}

		public event TSBKMIPBuiltInListEvent OnList
		{
			add { FOnList = (TSBKMIPBuiltInListEvent)Delegate.Combine(FOnList, value); }
			remove { FOnList = (TSBKMIPBuiltInListEvent)Delegate.Remove(FOnList, value); }
		}

		public event TSBKMIPBuiltInAfterListEvent OnAfterList
		{
			add { FOnAfterList = (TSBKMIPBuiltInAfterListEvent)Delegate.Combine(FOnAfterList, value); }
			remove { FOnAfterList = (TSBKMIPBuiltInAfterListEvent)Delegate.Remove(FOnAfterList, value); }
		}

		/// <summary>
		/// The get-object trio writes to FOnBeforeGetObject, FOnGetObject and FOnAfterGetObject. As
		/// with the other events, a null handler passed to += or -= leaves the field as it was.
		/// </summary>
		public event TSBKMIPBuiltInBeforeGetObjectEvent OnBeforeGetObject
		{
			add { FOnBeforeGetObject = (TSBKMIPBuiltInBeforeGetObjectEvent)Delegate.Combine(FOnBeforeGetObject, value); }
			remove { FOnBeforeGetObject = (TSBKMIPBuiltInBeforeGetObjectEvent)Delegate.Remove(FOnBeforeGetObject, value); }
		}

		public event TSBKMIPBuiltInGetObjectEvent OnGetObject
		{
			add { FOnGetObject = (TSBKMIPBuiltInGetObjectEvent)Delegate.Combine(FOnGetObject, value); }
			remove { FOnGetObject = (TSBKMIPBuiltInGetObjectEvent)Delegate.Remove(FOnGetObject, value); }
		}

		public event TSBKMIPBuiltInAfterGetObjectEvent OnAfterGetObject
		{
			add { FOnAfterGetObject = (TSBKMIPBuiltInAfterGetObjectEvent)Delegate.Combine(FOnAfterGetObject, value); }
			remove { FOnAfterGetObject = (TSBKMIPBuiltInAfterGetObjectEvent)Delegate.Remove(FOnAfterGetObject, value); }
		}

		/// <summary>
		/// The remove-object events only manage subscriptions: the Delegate.Remove in their
		/// accessors removes a handler from a list and has nothing to do with the object being
		/// removed.
		/// </summary>
		public event TSBKMIPBuiltInBeforeRemoveObjectEvent OnBeforeRemoveObject
		{
			add { FOnBeforeRemoveObject = (TSBKMIPBuiltInBeforeRemoveObjectEvent)Delegate.Combine(FOnBeforeRemoveObject, value); }
			remove { FOnBeforeRemoveObject = (TSBKMIPBuiltInBeforeRemoveObjectEvent)Delegate.Remove(FOnBeforeRemoveObject, value); }
		}

		public event TSBKMIPBuiltInRemoveObjectEvent OnRemoveObject
		{
			add { FOnRemoveObject = (TSBKMIPBuiltInRemoveObjectEvent)Delegate.Combine(FOnRemoveObject, value); }
			remove { FOnRemoveObject = (TSBKMIPBuiltInRemoveObjectEvent)Delegate.Remove(FOnRemoveObject, value); }
		}

		public event TSBKMIPBuiltInAfterRemoveObjectEvent OnAfterRemoveObject
		{
			add { FOnAfterRemoveObject = (TSBKMIPBuiltInAfterRemoveObjectEvent)Delegate.Combine(FOnAfterRemoveObject, value); }
			remove { FOnAfterRemoveObject = (TSBKMIPBuiltInAfterRemoveObjectEvent)Delegate.Remove(FOnAfterRemoveObject, value); }
		}

		/// <summary>
		/// The attribute events come as three trios, for get, add and modify. Each trio has its own
		/// fields, so the handlers of one trio do not see the subscriptions of another.
		/// </summary>
		public event TSBKMIPBuiltInBeforeGetAttributesEvent OnBeforeGetAttributes
		{
			add { FOnBeforeGetAttributes = (TSBKMIPBuiltInBeforeGetAttributesEvent)Delegate.Combine(FOnBeforeGetAttributes, value); }
			remove { FOnBeforeGetAttributes = (TSBKMIPBuiltInBeforeGetAttributesEvent)Delegate.Remove(FOnBeforeGetAttributes, value); }
		}

		public event TSBKMIPBuiltInGetAttributesEvent OnGetAttributes
		{
			add { FOnGetAttributes = (TSBKMIPBuiltInGetAttributesEvent)Delegate.Combine(FOnGetAttributes, value); }
			remove { FOnGetAttributes = (TSBKMIPBuiltInGetAttributesEvent)Delegate.Remove(FOnGetAttributes, value); }
		}

		public event TSBKMIPBuiltInAfterGetAttributesEvent OnAfterGetAttributes
		{
			add { FOnAfterGetAttributes = (TSBKMIPBuiltInAfterGetAttributesEvent)Delegate.Combine(FOnAfterGetAttributes, value); }
			remove { FOnAfterGetAttributes = (TSBKMIPBuiltInAfterGetAttributesEvent)Delegate.Remove(FOnAfterGetAttributes, value); }
		}

		public event TSBKMIPBuiltInBeforeAddAttributeEvent OnBeforeAddAttribute
		{
			add { FOnBeforeAddAttribute = (TSBKMIPBuiltInBeforeAddAttributeEvent)Delegate.Combine(FOnBeforeAddAttribute, value); }
			remove { FOnBeforeAddAttribute = (TSBKMIPBuiltInBeforeAddAttributeEvent)Delegate.Remove(FOnBeforeAddAttribute, value); }
		}

		public event TSBKMIPBuiltInAddAttributeEvent OnAddAttribute
		{
			add { FOnAddAttribute = (TSBKMIPBuiltInAddAttributeEvent)Delegate.Combine(FOnAddAttribute, value); }
			remove { FOnAddAttribute = (TSBKMIPBuiltInAddAttributeEvent)Delegate.Remove(FOnAddAttribute, value); }
		}

		public event TSBKMIPBuiltInAfterAddAttributeEvent OnAfterAddAttribute
		{
			add { FOnAfterAddAttribute = (TSBKMIPBuiltInAfterAddAttributeEvent)Delegate.Combine(FOnAfterAddAttribute, value); }
			remove { FOnAfterAddAttribute = (TSBKMIPBuiltInAfterAddAttributeEvent)Delegate.Remove(FOnAfterAddAttribute, value); }
		}

		/// <summary>
		/// OnBeforeModifyAttribute and the two events after it follow the same pattern. Subscribing
		/// a handler to all three makes it appear once in each field's list, not three times in a
		/// single list.
		/// </summary>
		public event TSBKMIPBuiltInBeforeModifyAttributeEvent OnBeforeModifyAttribute
		{
			add { FOnBeforeModifyAttribute = (TSBKMIPBuiltInBeforeModifyAttributeEvent)Delegate.Combine(FOnBeforeModifyAttribute, value); }
			remove { FOnBeforeModifyAttribute = (TSBKMIPBuiltInBeforeModifyAttributeEvent)Delegate.Remove(FOnBeforeModifyAttribute, value); }
		}

		public event TSBKMIPBuiltInModifyAttributeEvent OnModifyAttribute
		{
			add { FOnModifyAttribute = (TSBKMIPBuiltInModifyAttributeEvent)Delegate.Combine(FOnModifyAttribute, value); }
			remove { FOnModifyAttribute = (TSBKMIPBuiltInModifyAttributeEvent)Delegate.Remove(FOnModifyAttribute, value); }
		}

		public event TSBKMIPBuiltInAfterModifyAttributeEvent OnAfterModifyAttribute
		{
			add { FOnAfterModifyAttribute = (TSBKMIPBuiltInAfterModifyAttributeEvent)Delegate.Combine(FOnAfterModifyAttribute, value); }
			remove { FOnAfterModifyAttribute = (TSBKMIPBuiltInAfterModifyAttributeEvent)Delegate.Remove(FOnAfterModifyAttribute, value); }
		}

		/// <summary>
		/// The cryptographic events begin here with the encrypt trio, followed by decrypt, sign,
		/// verify, hash and MAC, each writing only its own F-prefixed field.
		/// </summary>
		public event TSBKMIPBuiltInBeforeEncryptEvent OnBeforeEncrypt
		{
			add { FOnBeforeEncrypt = (TSBKMIPBuiltInBeforeEncryptEvent)Delegate.Combine(FOnBeforeEncrypt, value); }
			remove { FOnBeforeEncrypt = (TSBKMIPBuiltInBeforeEncryptEvent)Delegate.Remove(FOnBeforeEncrypt, value); }
		}

		public event TSBKMIPBuiltInEncryptEvent OnEncrypt
		{
			add { FOnEncrypt = (TSBKMIPBuiltInEncryptEvent)Delegate.Combine(FOnEncrypt, value); }
			remove { FOnEncrypt = (TSBKMIPBuiltInEncryptEvent)Delegate.Remove(FOnEncrypt, value); }
		}

		public event TSBKMIPBuiltInAfterEncryptEvent OnAfterEncrypt
		{
			add { FOnAfterEncrypt = (TSBKMIPBuiltInAfterEncryptEvent)Delegate.Combine(FOnAfterEncrypt, value); }
			remove { FOnAfterEncrypt = (TSBKMIPBuiltInAfterEncryptEvent)Delegate.Remove(FOnAfterEncrypt, value); }
		}

		/// <summary>
		/// The decrypt trio is kept apart from the encrypt trio. The accessors of one never touch
		/// the fields of the other, even when the same handler method is attached to both.
		/// </summary>
		public event TSBKMIPBuiltInBeforeDecryptEvent OnBeforeDecrypt
		{
			add { FOnBeforeDecrypt = (TSBKMIPBuiltInBeforeDecryptEvent)Delegate.Combine(FOnBeforeDecrypt, value); }
			remove { FOnBeforeDecrypt = (TSBKMIPBuiltInBeforeDecryptEvent)Delegate.Remove(FOnBeforeDecrypt, value); }
		}

		public event TSBKMIPBuiltInDecryptEvent OnDecrypt
		{
			add { FOnDecrypt = (TSBKMIPBuiltInDecryptEvent)Delegate.Combine(FOnDecrypt, value); }
			remove { FOnDecrypt = (TSBKMIPBuiltInDecryptEvent)Delegate.Remove(FOnDecrypt, value); }
		}

		public event TSBKMIPBuiltInAfterDecryptEvent OnAfterDecrypt
		{
			add { FOnAfterDecrypt = (TSBKMIPBuiltInAfterDecryptEvent)Delegate.Combine(FOnAfterDecrypt, value); }
			remove { FOnAfterDecrypt = (TSBKMIPBuiltInAfterDecryptEvent)Delegate.Remove(FOnAfterDecrypt, value); }
		}

		/// <summary>
		/// The sign trio follows, and verify after it, with the same Combine and Remove semantics,
		/// duplicate handling and null results described for the add-key events.
		/// </summary>
		public event TSBKMIPBuiltInBeforeSignEvent OnBeforeSign
		{
			add { FOnBeforeSign = (TSBKMIPBuiltInBeforeSignEvent)Delegate.Combine(FOnBeforeSign, value); }
			remove { FOnBeforeSign = (TSBKMIPBuiltInBeforeSignEvent)Delegate.Remove(FOnBeforeSign, value); }
		}

		public event TSBKMIPBuiltInSignEvent OnSign
		{
			add { FOnSign = (TSBKMIPBuiltInSignEvent)Delegate.Combine(FOnSign, value); }
			remove { FOnSign = (TSBKMIPBuiltInSignEvent)Delegate.Remove(FOnSign, value); }
		}

		public event TSBKMIPBuiltInAfterSignEvent OnAfterSign
		{
			add { FOnAfterSign = (TSBKMIPBuiltInAfterSignEvent)Delegate.Combine(FOnAfterSign, value); }
			remove { FOnAfterSign = (TSBKMIPBuiltInAfterSignEvent)Delegate.Remove(FOnAfterSign, value); }
		}

		public event TSBKMIPBuiltInBeforeVerifyEvent OnBeforeVerify
		{
			add { FOnBeforeVerify = (TSBKMIPBuiltInBeforeVerifyEvent)Delegate.Combine(FOnBeforeVerify, value); }
			remove { FOnBeforeVerify = (TSBKMIPBuiltInBeforeVerifyEvent)Delegate.Remove(FOnBeforeVerify, value); }
		}

		public event TSBKMIPBuiltInVerifyEvent OnVerify
		{
			add { FOnVerify = (TSBKMIPBuiltInVerifyEvent)Delegate.Combine(FOnVerify, value); }
			remove { FOnVerify = (TSBKMIPBuiltInVerifyEvent)Delegate.Remove(FOnVerify, value); }
		}

		public event TSBKMIPBuiltInAfterVerifyEvent OnAfterVerify
		{
			add { FOnAfterVerify = (TSBKMIPBuiltInAfterVerifyEvent)Delegate.Combine(FOnAfterVerify, value); }
			remove { FOnAfterVerify = (TSBKMIPBuiltInAfterVerifyEvent)Delegate.Remove(FOnAfterVerify, value); }
		}

		/// <summary>
		/// The hash events use the fields FOnBeforeHash, FOnHash and FOnAfterHash. Removing every
		/// handler returns each field to null, just as it was before any subscription.
		/// </summary>
		public event TSBKMIPBuiltInBeforeHashEvent OnBeforeHash
		{
			add { FOnBeforeHash = (TSBKMIPBuiltInBeforeHashEvent)Delegate.Combine(FOnBeforeHash, value); }
			remove { FOnBeforeHash = (TSBKMIPBuiltInBeforeHashEvent)Delegate.Remove(FOnBeforeHash, value); }
		}

		public event TSBKMIPBuiltInHashEvent OnHash
		{
			add { FOnHash = (TSBKMIPBuiltInHashEvent)Delegate.Combine(FOnHash, value); }
			remove { FOnHash = (TSBKMIPBuiltInHashEvent)Delegate.Remove(FOnHash, value); }
		}

		public event TSBKMIPBuiltInAfterHashEvent OnAfterHash
		{
			add { FOnAfterHash = (TSBKMIPBuiltInAfterHashEvent)Delegate.Combine(FOnAfterHash, value); }
			remove { FOnAfterHash = (TSBKMIPBuiltInAfterHashEvent)Delegate.Remove(FOnAfterHash, value); }
		}

		/// <summary>
		/// The MAC trio writes to FOnBeforeMAC, FOnMAC and FOnAfterMAC, and each field is
		/// independent of the verify-MAC event that follows.
		/// </summary>
		public event TSBKMIPBuiltInBeforeMACEvent OnBeforeMAC
		{
			add { FOnBeforeMAC = (TSBKMIPBuiltInBeforeMACEvent)Delegate.Combine(FOnBeforeMAC, value); }
			remove { FOnBeforeMAC = (TSBKMIPBuiltInBeforeMACEvent)Delegate.Remove(FOnBeforeMAC, value); }
		}

		public event TSBKMIPBuiltInMACEvent OnMAC
		{
			add { FOnMAC = (TSBKMIPBuiltInMACEvent)Delegate.Combine(FOnMAC, value); }
			remove { FOnMAC = (TSBKMIPBuiltInMACEvent)Delegate.Remove(FOnMAC, value); }
		}

		public event TSBKMIPBuiltInAfterMACEvent OnAfterMAC
		{
			add { FOnAfterMAC = (TSBKMIPBuiltInAfterMACEvent)Delegate.Combine(FOnAfterMAC, value); }
			remove { FOnAfterMAC = (TSBKMIPBuiltInAfterMACEvent)Delegate.Remove(FOnAfterMAC, value); }
		}

		/// <summary>
		/// OnBeforeVerifyMAC stands alone here rather than in a trio. Its accessors still combine
		/// into and remove from FOnBeforeVerifyMAC in exactly the same way as every event above.
		/// </summary>
		public event TSBKMIPBuiltInBeforeVerifyMACEvent OnBeforeVerifyMAC
		{
			add { FOnBeforeVerifyMAC = (TSBKMIPBuiltInBeforeVerifyMACEvent)Delegate.Combine(FOnBeforeVerifyMAC, value); }
			remove { FOnBeforeVerifyMAC = (TSBKMIPBuiltInBeforeVerifyMACEvent)Delegate.Remove(FOnBeforeVerifyMAC, value); }
		}
	}

	
	#pragma warning restore 1591
}
