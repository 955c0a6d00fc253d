/*
 * Declares flag enums, plain structs and callback delegates built from IntPtr handles and
 * fixed-width integers, shaped for passing to native code through interop. The callback structs
 * gather retain, release, description and equality delegates into one value, and the dictionary
 * key variant adds a hash delegate. Nothing here runs; the types only carry data and function
 * references.
 */
using System;
using SBAppleCommon;

using SBConstants;
using SBUtils;
namespace SBAppleCommon {
	
	/// <summary>
	/// Each member is a separate bit, so flags combine with bitwise OR and defaults is 0, none set.
	/// Example: InteractionAllowed | ExtendRights gives 1 | 2 = 3, and NoData is bit 20, 1048576.
	/// </summary>
	public enum SB_AuthorizationFlags {
		SB_kAuthorizationFlagDefaults = (0),
		SB_kAuthorizationFlagInteractionAllowed = (1 << 0),
		SB_kAuthorizationFlagExtendRights = (1 << 1),
		SB_kAuthorizationFlagPartialRights = (1 << 2),
		SB_kAuthorizationFlagDestroyRights = (1 << 3),
		SB_kAuthorizationFlagPreAuthorize = (1 << 4),
		SB_kAuthorizationFlagNoData = (1 << 20),
	}

	
	/// <summary>
	/// C# structs default to sequential layout, so fields keep this declared order when marshaled.
	/// </summary>
	public struct SB_AuthorizationItem {
		public IntPtr name;
		public UInt32 valueLength;
		public IntPtr value;
		public UInt32 flags;
	};
	
	
	public struct SB_AuthorizationItemSet {
		public UInt32 count;
		public IntPtr items;
	};
	
	
	/// <summary>
	/// If these delegates are marshaled to native code, the delegate objects must stay referenced
	/// for as long as that code may call them.
	/// </summary>
	public struct SB_CFArrayCallBacks {
		public Int32 version;
		public SB_CFArrayRetainCallBack retain; /* Callbacks. */
		public SB_CFArrayReleaseCallBack release;
		public SB_CFArrayCopyDescriptionCallBack copyDescription;
		public SB_CFArrayEqualCallBack equal;
	};
	
	
	public delegate IntPtr SB_CFArrayCopyDescriptionCallBack(IntPtr value);
	
	
	public delegate bool SB_CFArrayEqualCallBack(IntPtr value1, IntPtr value2);
	
	
	public delegate void SB_CFArrayReleaseCallBack(IntPtr allocator, IntPtr value);
	
	
	///> signature of retain callbacks 
	public delegate IntPtr SB_CFArrayRetainCallBack(IntPtr allocator, IntPtr value);
	
	
	/// <summary>
	/// Signed values -1, 0 and 1 let a result be tested against zero directly.
	/// </summary>
	public enum SB_CFComparisionResult {
		SB_kCFCompareLessThan = -1,
		SB_kCFCompareEqualTo = 0,
		SB_kCFCompareGreaterThan = 1,
	}
	
	
	public delegate IntPtr SB_CFDictionaryCopyDescriptionCallBack(IntPtr value);
	
	
	public delegate bool SB_CFDictionaryEqualCallBack(IntPtr value1, IntPtr value2);
	
	
	public delegate UInt32 SB_CFDictionaryHashCallBack(IntPtr value);
	
	
	public struct SB_CFDictionaryKeyCallBacks {
		public Int32 version; /* Callbacks. */
		public SB_CFDictionaryRetainCallBack retain;
		public SB_CFDictionaryReleaseCallBack release;
		public SB_CFDictionaryCopyDescriptionCallBack copyDescription;
		public SB_CFDictionaryEqualCallBack equal;
		public SB_CFDictionaryHashCallBack hash;
	}
	
	public delegate void SB_CFDictionaryReleaseCallBack(IntPtr allocator, IntPtr value);
	
	/* signature of retain callbacks */
	public delegate IntPtr SB_CFDictionaryRetainCallBack(IntPtr allocator, IntPtr value);
	
	
	/// <summary>
	/// Same shape as the key callbacks without the hash delegate.
	/// </summary>
	public struct SB_CFDictionaryValueCallBacks {
		public Int32 version; /* Callbacks. */
		public SB_CFDictionaryRetainCallBack retain;
		public SB_CFDictionaryReleaseCallBack release;
		public SB_CFDictionaryCopyDescriptionCallBack copyDescription;
		public SB_CFDictionaryEqualCallBack equal;
	}
	
	
	public struct SB_CFRange {
		public Int32 location;
		public Int32 length;
	}
	
	/// <summary>
	/// Values are powers of two with 2 unused, so CaseInsensitive | Anchored gives 1 | 8 = 9.
	/// </summary>
	public enum SB_CFStringCompareFlags {
		SB_kCFCompareCaseInsensitive = 1,
		SB_kCFCompareBackwards = 4,
		SB_kCFCompareAnchored = 8,
		SB_kCFCompareNonliteral = 16,
		SB_kCFCompareLocalized = 32,
		SB_kCFCompareNumerically = 64,
		SB_kCFCompareDiacriticInsensitive = 128,
		SB_kCFCompareWidthInsensitive = 256,
		SB_kCFCompareForcedOrdering = 512,
	}
}
