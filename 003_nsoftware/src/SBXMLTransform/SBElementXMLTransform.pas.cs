/*
 * Defines two XML transform variants. The null transform passes its input through unchanged, and
 * the other refuses to transform or serialize. TElXMLNullTransform copies byte input, deep-clones
 * a single node and records a reference node, and it merges only with another null transform, so a
 * chain of them reduces to one. TElXMLUnsupportedTransform reports support for any algorithm URI
 * but throws EElXMLTransformError from SaveToXML and from every TransformData overload. Each class
 * exposes a MetaClass singleton that reports its type and creates fresh instances.
 */
using System;
using SBBaseClasses;
using SBXMLDefs;
using SBXMLCore;
using SBUtils;
using SBBufferUtils;

namespace SBXMLTransform
{
	public class TElXMLNullTransform : TElXMLTransform
	{
		/// <summary>
		/// Copies only the algorithm URI and the XML element. Any transformed data or nodes held by
		/// this instance stay behind, so the clone starts with no output.
		/// </summary>
		protected internal override TElXMLTransform Clone()
		{
			TElXMLTransform Result = new TElXMLNullTransform();

			Result.FTransformAlgorithmURI = FTransformAlgorithmURI;
			Result.XMLElement = FXMLElement;
			return Result;
		}
		
		protected internal override bool ConcatTransforms(TElXMLTransform Transform, bool ReverseOrder)
		{
			bool Result;

			// Merging succeeds only with another null transform. Passing data through unchanged
			// twice gives the same result as passing it once, and ReverseOrder makes no difference
			// here.
			Result = Transform is TElXMLNullTransform;
			return Result;
		}
		
		public TElXMLNullTransform()
		{
			FTransformProperties = new TElSet(new object[] { (short)1, (short)2 });
		}
		
		public override string GetDefaultTransformAlgorithmURI()
		{
			string Result;

			Result = "http://www.w3.org/2000/09/xmldsig#null";
			return Result;
		}
		
		public override bool IsTransformAlgorithmSupported(string Algorithm)
		{
			bool Result;

			Result = (Algorithm == "http://www.w3.org/2000/09/xmldsig#null");
			return Result;
		}
		
		public override TElXMLTransform CreateInstance()
		{
			TElXMLTransform Result;

			Result = new TElXMLNullTransform();
			return Result;
		}
		
		public override short TransformData(byte[] Data)
		{
			short Result;

			// Each overload calls ClearData first, so output left by an earlier call with another
			// input form does not remain alongside the new result.
			ClearData();
			Result = 1;
			FTransformedData = SBBufferUtils.__Global.CloneArray(Data);
			return Result;
		}
		
		public override short TransformData(TElXMLDOMNode Node, TElXMLDOMNode Reference)
		{
			short Result;

			ClearData();
			// The code 2 is returned even when Node is null, and in that case no transformed node
			// is set.
			Result = 2;
			if (Node == null)
				return Result;
			FTransformedNode = Node.CloneNode(true);
			if (Reference != null)
				FReferenceNode = Reference;
			else
				FReferenceNode = Node.ParentNode;
			return Result;
		}
		
		public override short TransformData(TElXMLDOMNodeList Nodes, TElXMLDOMNode[] Reference)
		{
			short Result;
			int I = 0;

			ClearData();
			Result = 4;
			// A null or empty list returns early with the code 4 and leaves the transformed list
			// unset.
			if (Nodes == null || Nodes.GetFirstNode() == null)
				return Result;
			// The output list is created against the parent of the first input node.
			FTransformedNodes = new TElXMLDOMNodeList(Nodes.GetFirstNode().ParentNode, false);
			// A null or empty reference array leaves FReferenceNodes unset. Otherwise
			// FReferenceNodes receives a new array of the same length holding the same node
			// references in order.
			if (Reference != null && SBUtils.__Global.Length(Reference) > 0)
			{
				FReferenceNodes = new TElXMLDOMNode[SBUtils.__Global.Length(Reference)];
				if (Reference != null)
				{
					for (I = 0;I < Reference.Length; I++)
					{
						FReferenceNodes[I] = Reference[I];
					}
				}
			}
			return Result;
		}
		
		#region MetaClass implementation
		
		/// <summary>
		/// Returns type instance for TElXMLNullTransform class
		/// </summary>
		/// <returns>
		/// MetaClass instance
		/// </returns>
		public override TElXMLTransform.MetaClass GetMetaClass()
		{
			return TElXMLNullTransform.MetaClass.Instance;
		}
		
		/// <summary>
		/// Encapsulates a meta class.
		/// </summary>
		public new class MetaClass : TElXMLTransform.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();
			
			protected internal MetaClass() {}
			
			/// <summary>
			/// Returns a type of actual object represented by a descendant of this metaclass
			/// </summary>
			public override Type ActualType()
			{
				return typeof(TElXMLNullTransform);
			}
			
			/// <summary>
			/// Instantiate an object. 
			/// </summary>
			public override Object @new()
			{
				TElXMLNullTransform result = new TElXMLNullTransform();
				return result;
			}
		}
		#endregion
		
	}
	
	public class TElXMLUnsupportedTransform : TElXMLTransform
	{
		protected internal override TElXMLTransform Clone()
		{
			TElXMLTransform Result = new TElXMLUnsupportedTransform();

			Result.FTransformAlgorithmURI = FTransformAlgorithmURI;
			Result.XMLElement = FXMLElement;
			return Result;
		}
		
		public TElXMLUnsupportedTransform()
		{
			// Starts with an empty property set, unlike the null transform's two-element set.
			FTransformProperties = new TElSet(new object[0]);
		}
		
		public override string GetDefaultTransformAlgorithmURI()
		{
			string Result;

			Result = SBXMLDefs.__Global.EmptyXMLString;
			return Result;
		}
		
		public override bool IsTransformAlgorithmSupported(string Algorithm)
		{
			bool Result;

			// Every URI is accepted, including an empty one, so lookup never rejects this class.
			// It fails only when it is used, because saving and every TransformData overload
			// throw.
			Result = true;
			return Result;
		}
		
		public override TElXMLTransform CreateInstance()
		{
			TElXMLTransform Result;

			Result = new TElXMLUnsupportedTransform();
			return Result;
		}
		
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			// Serializing fails the same way as transforming, so an instance of this class cannot
			// be written back out as XML.
			throw new EElXMLTransformError(725507, "Unsupported transform.");
		}
		
		public override short TransformData(byte[] Data)
		{
			throw new EElXMLTransformError(725507, "Unsupported transform.");
		}
		
		public override short TransformData(TElXMLDOMNode Node, TElXMLDOMNode Reference)
		{
			throw new EElXMLTransformError(725507, "Unsupported transform.");
		}
		
		public override short TransformData(TElXMLDOMNodeList Nodes, TElXMLDOMNode[] Reference)
		{
			throw new EElXMLTransformError(725507, "Unsupported transform.");
		}
		
		#region MetaClass implementation
		
		/// <summary>
		/// Returns type instance for TElXMLUnsupportedTransform class
		/// </summary>
		/// <returns>
		/// MetaClass instance
		/// </returns>
		public override TElXMLTransform.MetaClass GetMetaClass()
		{
			return TElXMLUnsupportedTransform.MetaClass.Instance;
		}
		
		/// <summary>
		/// Encapsulates a meta class.
		/// </summary>
		public new class MetaClass : TElXMLTransform.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();
			
			protected internal MetaClass() {}
			
			/// <summary>
			/// Returns a type of actual object represented by a descendant of this metaclass
			/// </summary>
			public override Type ActualType()
			{
				return typeof(TElXMLUnsupportedTransform);
			}
			
			/// <summary>
			/// Instantiate an object. 
			/// </summary>
			public override Object @new()
			{
				TElXMLUnsupportedTransform result = new TElXMLUnsupportedTransform();
				return result;
			}
		}
		#endregion
		
	}
}
