/*
 * Holds the data of a SAML metadata endpoint: a binding code, a location string, an index, a
 * default flag and a priority. It does no XML reading or writing of its own. The constructor sets
 * the index and priority to -1 and the location to the empty string. Destroy releases the location
 * string before the base class is destroyed.
 */
using System.Xml.Serialization;
using System.Xml.Schema;




using SBConstants;
using SBDumper;
using SBRDN;
using SBStrUtils;
using SBUtils;
using SBX509;
using SBXMLCore;
using SBXMLUtils;
using SBXMLDefs;
using SBHashFunction;


using System.Security;
using System.Diagnostics.CodeAnalysis;
using SBXMLSAMLCore;

#nullable disable
namespace SBXMLSAMLMetadata
{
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
