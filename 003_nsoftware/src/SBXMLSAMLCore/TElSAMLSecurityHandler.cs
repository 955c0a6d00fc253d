using System;

using SBUtils;
using SBConstants;

using SBBaseClasses;
using SBXMLCore;
using SBXMLSec;

namespace SBXMLSAMLCore 
{
	/// <summary>
	/// A generic base class for classes used to protect and unprotect SAML messages.
	/// </summary>
	public abstract class TElSAMLSecurityHandler : TSBDisposableBase
	{
		protected internal object FTag;

		/// <summary>
		/// Fires when work is completed.
		/// </summary>
		protected internal TSBSAMLSecurityHandlerWorkCompletedEvent FOnWorkCompleted;

		protected internal TElSAMLSecurityHandler()
		{
		}

		public event TSBSAMLSecurityHandlerWorkCompletedEvent OnWorkCompleted
		{
			add
			{
				// Delegate.Combine lets several subscribers be attached; Remove detaches just the
				// one given.
				FOnWorkCompleted = (TSBSAMLSecurityHandlerWorkCompletedEvent) Delegate.Combine(FOnWorkCompleted, value);
			}
			remove
			{
				FOnWorkCompleted = (TSBSAMLSecurityHandlerWorkCompletedEvent) Delegate.Remove(FOnWorkCompleted, value);
			}
		}

		public abstract TElXMLDOMElement Protect(TElXMLDOMDocument Document, TElXMLDOMElement Node);

		public abstract bool Unprotect(TElXMLDOMDocument Document, TElXMLDOMElement Input, out TElXMLDOMElement Output);

		/// <summary>
		/// ProtectionMode is passed through unchanged, so handlers can tell a Protect completion
		/// from an Unprotect one.
		/// </summary>
		protected internal void DoWorkCompleted(bool ProtectionMode)
		{
			// The event is optional; with no subscribers, completion is silent.
			if (FOnWorkCompleted != null)
				FOnWorkCompleted(this, ProtectionMode);
		}

        /// <summary>
		/// Allows the programmer to attach additional application specific data to the object.
		/// </summary>
		public object Tag
		{
			get
			{
				return FTag;
			}
			set
			{
				FTag = value;
			}
		}

		/// <summary>
		/// Creates a copy of a handler.
		/// </summary>
		public abstract object Clone();
	}
}
