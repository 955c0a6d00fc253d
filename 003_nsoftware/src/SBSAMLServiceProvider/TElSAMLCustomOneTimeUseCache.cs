/*
 * Defines the overridable operations of a one-time-use cache for SAML assertions. The base
 * versions only keep a lock flag, which Lock sets and Unlock clears. Clear does nothing, Add
 * returns 0 and Find returns false.
 */
using SBTypes;
using SBBaseClasses;
using SBXMLSAMLProtocol;
using SBXMLSAMLCore;
using SBXMLSAMLCommon;
using SBUtils;
using SBStrUtils;
using SBXMLCore;
using SBXMLUtils;
using SBStringList;

namespace SBSAMLServiceProvider {
	[PopulateAsyncMethods(true)]
	public class TElSAMLCustomOneTimeUseCache : TSBDisposableBase {
		/// <summary>
		/// Nothing in this class reads this flag, so overriding members decide whether to honour
		/// it.
		/// </summary>
		protected internal bool FLocked;

		public TElSAMLCustomOneTimeUseCache() : base() {
		}

		public override void Destroy()  {
			base.Destroy();
		}

		public virtual void Lock()  {
			FLocked =  true;
		}

		public virtual void Unlock()  {
			FLocked =  false;
		}

		public virtual void Clear()  {
		}

		public virtual int Add(TElSAMLAssertionElement Assertion)  {
			int result = 0;
			return result;
		}

		public virtual bool Find(TElSAMLAssertionElement Assertion)  {
			bool result = false;
			return result;
		}
	}
}
