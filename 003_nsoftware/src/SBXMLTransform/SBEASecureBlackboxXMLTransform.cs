using SBXMLTransform;

using SBConstants;
using SBUtils;


namespace SBXMLTransform {
	/// <summary>
	/// Initializes or returns a value for the <see cref="TSBTransformProperties"/> object.
	/// </summary>
	internal static class TSBTransformProperties {
		/// <summary> Initializes or returns a value for the <see cref="TSBTransformProperties"/> object. </summary>
		public static SBBaseClasses.TElSet TransformPropertiesSet;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="TSBTransformedDataType"/> object.
	/// </summary>
	internal static class TSBTransformedDataType {
		/// <summary> Initializes or returns a value for the <see cref="TSBTransformedDataType"/> object. </summary>
		public static short TransformedDataTypeCode;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="TElXMLNodeArray"/> object.
	/// </summary>
	internal static class TElXMLNodeArray {
		/// <summary> Initializes or returns a value for the <see cref="TElXMLNodeArray"/> object. </summary>
		public static SBXMLCore.TElXMLDOMNode[] NodeArrayValue;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLTransform"/> type.
	/// </summary>
	internal static class ElXMLTransform {
		/// <summary> Class reference for the <see cref="TElXMLTransform"/> type. </summary>
		public static TElXMLTransform TransformHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLNullTransform"/> type.
	/// </summary>
	internal static class ElXMLNullTransform {
		/// <summary> Class reference for the <see cref="TElXMLNullTransform"/> type. </summary>
		public static TElXMLNullTransform NullTransformHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLBase64Transform"/> type.
	/// </summary>
	internal static class ElXMLBase64Transform {
		/// <summary> Class reference for the <see cref="TElXMLBase64Transform"/> type. </summary>
		public static TElXMLBase64Transform Base64TransformHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLC14NTransform"/> type.
	/// </summary>
	internal static class ElXMLC14NTransform {
		/// <summary> Class reference for the <see cref="TElXMLC14NTransform"/> type. </summary>
		public static TElXMLC14NTransform C14NTransformHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLEnvelopedSignatureTransform"/> type.
	/// </summary>
	internal static class ElXMLEnvelopedSignatureTransform {
		/// <summary> Class reference for the <see cref="TElXMLEnvelopedSignatureTransform"/> type. </summary>
		public static TElXMLEnvelopedSignatureTransform EnvelopedSignatureTransformHolder;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLXPathTransform"/> type.
	/// </summary>
	internal static class ElXMLXPathTransform {
		/// <summary> Class reference for the <see cref="TElXMLXPathTransform"/> type. </summary>
		public static TElXMLXPathTransform XPathTransformHolder;
	}


	/// <summary>
	/// Initializes or returns a value for the <see cref="TSBXPathFilterOperation"/> object.
	/// </summary>
	internal static class TSBXPathFilterOperation {
		/// <summary> Initializes or returns a value for the <see cref="TSBXPathFilterOperation"/> object. </summary>
		public static short XPathFilterOperationCode;
	}


	/// <summary>
	/// Class reference for the <see cref="TElXMLTransformChain"/> type.
	/// </summary>
	internal static class ElXMLTransformChain {
		/// <summary> Class reference for the <see cref="TElXMLTransformChain"/> type. </summary>
		public static TElXMLTransformChain TransformChainHolder;
	}
}
