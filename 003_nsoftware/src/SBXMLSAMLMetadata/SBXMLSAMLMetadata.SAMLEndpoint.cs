using System.Xml.Serialization;
using System.Xml.Schema;




using SBArrayList;
using SBConstants;
using SBDateTime;
using SBDNUtils;
using SBDumper;
using SBGuidUtils;
using SBHashTable;
using SBPKIUtils;
using SBRDN;
using SBRelativeDistinguishedNameUtils;
using SBRegEx;
using SBServices;
using SBStrUtils;
using SBUtils;
using SBVariant;
using SBX509;
using SBXMLCore;
using SBXMLUtils;
using SBXMLDefs;
using SBPEBuilder;
using SBPEFile;
using SBBinaryTreeUtils;
using SBHashFunction;
using SBIPC;
using SBThreadUtils;
using SBSimpleBinList;
using SBSoftwareKeyCertStorage;
using SBProvInt;
using SBSPIURLPrefixBase;
using SBSPIStructs;

using SBException;

using System.Security;
using System.Diagnostics.CodeAnalysis;
using SBXMLSAMLCore;

#nullable disable
namespace SBXMLSAMLMetadata
{
	/// <summary>
	/// A metadata service endpoint with a binding, location, index, default flag and priority.
	/// </summary>
	public class TElSAMLEndpoint : SBBaseClasses.TSBDisposableBase
	{
		internal short FBinding;
		internal string FLocation;
		internal int FIndex;
		internal bool FIsDefault;
		internal int FPriority;

		public TElSAMLEndpoint()
		{
			FLocation = SBStrUtils.__Global.EmptyString;
			// Index and Priority start at -1 rather than 0, so an endpoint never given one can be
			// told apart from index 0.
			FIndex = -1;
			FPriority = -1;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FLocation);
			base.Destroy();
		}

		public short Binding
		{
			get { return FBinding; }
			set { FBinding = value; }
		}

		public string Location
		{
			get { return FLocation; }
			set { FLocation = value; }
		}

		public int _Index
		{
			get { return FIndex; }
			set { FIndex = value; }
		}

		public bool IsDefault
		{
			get { return FIsDefault; }
			set { FIsDefault = value; }
		}

		public int Priority
		{
			get { return FPriority; }
			set { FPriority = value; }
		}
	}
}
