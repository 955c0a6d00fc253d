/*
 * Represents one trust service provider node: it pairs a TSPInformation element with a TSPServices
 * element and owns both children. Load and save go through the base node first, then handle the
 * two children by name in the TSL namespace for the given version. The nested MetaClass is a
 * singleton factory that creates instances with either the default XML name or a given one.
 */
using System;

namespace SBTrustedListCore
{
	
	public class TElTSLTSPType : TElTSLNode
	{
		public class MetaClass : TElTSLNode.MetaClass
		{
			public static readonly TElTSLTSPType.MetaClass Instance;
			
			static MetaClass()
			{
				Instance = new TElTSLTSPType.MetaClass();
			}
			
			protected internal MetaClass() : base()
			{
			}
			
			public override System.Type ActualType()
			{
				return typeof(TElTSLTSPType);
			}
			
			public object CreateInstance()
			{
				return new TElTSLTSPType();
			}
			
			public override object @new(string AXMLName)
			{
				return new TElTSLTSPType(AXMLName);
			}
		}

		
		protected internal SBTrustedListCore.TElTSLTSPInformation FTSPInformation;
		
		protected internal SBTrustedListCore.TElTSLTSPServices FTSPServices;
		
		/// <summary>
		/// Uses "TrustServiceProvider" as the default XML element name.
		/// </summary>
		public TElTSLTSPType() : this("TrustServiceProvider")
		{
			
		}
		
		public TElTSLTSPType(string AXMLName) : base(AXMLName)
		{

			FTSPInformation = new TElTSLTSPInformation();
			FTSPServices = new TElTSLTSPServices();
		}
		
		public override void Destroy()
		{
			object __tmpFTSPInformation = FTSPInformation;
			SBUtils.__Global.FreeAndNil(ref __tmpFTSPInformation);
			FTSPInformation = __tmpFTSPInformation as TElTSLTSPInformation;
			object __tmpFTSPServices = FTSPServices;
			SBUtils.__Global.FreeAndNil(ref __tmpFTSPServices);
			FTSPServices = __tmpFTSPServices as TElTSLTSPServices;
			base.Destroy();
		}
		
		/// <summary>
		/// Accepts only another TElTSLTSPType and throws otherwise. It copies the base data and
		/// then both children into the existing objects, so the objects themselves are kept.
		/// </summary>
		public override void Assign(TElTSLNode Source)
		{
			if (!(Source is TElTSLTSPType))
			{
				throw new EElTSLError(741381, "Invalid type cast");
			}
			base.Assign(Source);
			FTSPInformation.Assign(((TElTSLTSPType)Source).FTSPInformation);
			FTSPServices.Assign(((TElTSLTSPType)Source).FTSPServices);
		}

		public override void Clear()
		{
			base.Clear();
			FTSPInformation.Clear();
			FTSPServices.Clear();
		}
		
		/// <summary>
		/// Looks only at the two children. Base node state does not affect the result.
		/// </summary>
		public override bool IsEmpty()
		{
			bool Result = FTSPInformation.IsEmpty() && FTSPServices.IsEmpty();
			return Result;
		}

		/// <summary>
		/// Each child is loaded only if its element is found. A missing element leaves that child
		/// as it was.
		/// </summary>
		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element, short ATSLVersion)
		{
			SBXMLCore.TElXMLDOMElement TSPInformation;			
			string TSLNS;

			base.LoadFromXML(Element, ATSLVersion);
			TSLNS = __Global.GetTSLNamespaceURI(ATSLVersion);
			TSPInformation = SBXMLUtils.__Global.FindChildElement(Element, "TSPInformation", TSLNS);
			if (TSPInformation != null)
				FTSPInformation.LoadFromXML(TSPInformation, ATSLVersion);
			TSPInformation = SBXMLUtils.__Global.FindChildElement(Element, "TSPServices", TSLNS);
			if (TSPInformation != null)
				FTSPServices.LoadFromXML(TSPInformation, ATSLVersion);
		}
		
		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			SBXMLCore.TElXMLDOMElement Result = base.SaveToXML(Document, Formatter);
			
			// Copies this node's version onto each child before appending it, so the children
			// serialize for the same version as their parent.
			FTSPInformation.FTSLVersion = FTSLVersion;
			SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, FTSPInformation, Document);
			FTSPServices.FTSLVersion = FTSLVersion;
			SBXMLCore.TElXMLCustomFormatter.AppendElement(Formatter, Result, FTSPServices, Document);
			return Result;
		}

		public SBTrustedListCore.TElTSLTSPInformation TSPInformation
		{
			get
			{
				return FTSPInformation;
			}
			set
			{
				FTSPInformation = value;
			}
		}
		
		public SBTrustedListCore.TElTSLTSPServices TSPServices
		{
			get
			{
				return FTSPServices;
			}
		}
		
		public override SBTrustedListCore.TElTSLNode.MetaClass GetMetaClass()
		{
			return MetaClass.Instance;
		}
	}
}
