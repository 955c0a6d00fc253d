/*
 * Holds a KMIP profile description: a profile name numbered 1 to 120, an optional server URI, and
 * an optional server port tracked by a flag. SaveToNode requires a profile name. It writes the URI
 * only when non-empty and the port only when flagged. LoadFromNode clears the object, scans the
 * child nodes and throws unless a profile name was found.
 */
using SBBaseClasses;
using SBBufferUtils;
using SBConstants;
using SBKMIPConstants;
using SBKMIPEncodingCommon;
using SBStrUtils;
using SBUtils;

namespace SBKMIPCommon
{
	public class TElKMIPProfileInformation : TSBDisposableBase
	{
		/// <summary>
		/// Zero means no profile, and IsSet relies on that.
		/// </summary>
		protected internal int FProfileName;

		protected internal string FServerURI;

		protected internal int FServerPort;

		protected internal bool FIsSetServerPort;

		protected internal void SetProfileName(int Value)
		{
			// For example, 121 or 0 throws "Unknown Profile Name" and leaves the previous value in
			// place.
			if (Value >= 1 && Value <= 120)
			{
				FProfileName = Value;
				return;
			}
			throw new EElKMIPError("Unknown Profile Name");
		}

		protected internal void SetServerPort(int Value)
		{
			FIsSetServerPort = true;
			FServerPort = Value;
		}

		protected internal void Clear()
		{
			FProfileName = 0;
			FServerURI = "";
			// FServerPort keeps its old number. Only the flag that controls whether it is written
			// is reset.
			FIsSetServerPort = false;
		}

		public TElKMIPProfileInformation()
		{
			Clear();
		}

		/// <summary>
		/// Throws from the constructor when the name is outside 1 to 120.
		/// </summary>
		public TElKMIPProfileInformation(int ProfileName)
			: this()
		{
			SetProfileName(ProfileName);
		}

		public bool IsSet()
		{
			return FProfileName > 0;
		}

		public void SaveToNode(TElKMIPNode ANode)
		{
			if (!IsSet())
			{
				throw new EElKMIPError("Invalid Profile Information");
			}
			ANode.TagName = SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PROFILE_INFORMATION;
			ANode.TagType = 1;
			ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PROFILE_NAME, 5, FProfileName));
			// An empty URI is treated as absent and left out of the node.
			if (FServerURI != "")
			{
				ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SERVER_URI, 7, FServerURI));
			}
			if (FIsSetServerPort)
			{
				ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SERVER_PORT, 2, FServerPort));
			}
		}

		public void LoadFromNode(TElKMIPNode ANode)
		{
			if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PROFILE_INFORMATION))
			{
				Clear();
				int lastIndex = ANode.ChildNodesCount - 1;
				int i = 0;
				while (true)
				{
					if (i > lastIndex)
					{
						// Reached once every child has been read. Without a profile name the loop
						// breaks into the "Invalid Profile Information" throw.
						if (!IsSet())
						{
							break;
						}
						return;
					}
					if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PROFILE_NAME))
					{
						int profileName = ANode[i].ValueAsInteger;
						if (profileName >= 1 && profileName <= 120)
						{
							SetProfileName(profileName);
						}
						else
						{
							throw new EElKMIPError("Unknown Profile Name");
						}
					}
					if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SERVER_URI))
					{
						FServerURI = ANode[i].ValueAsString;
					}
					if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_SERVER_PORT))
					{
						SetServerPort(ANode[i].ValueAsInteger);
					}
					i++;
				}
				throw new EElKMIPError("Invalid Profile Information");
			}
			throw new EElKMIPError("Wrong Tag Name");
		}

		public void Assign(TElKMIPProfileInformation Source)
		{
			// The profile name is copied directly, without the range check in SetProfileName.
			FProfileName = Source.ProfileName;
			FServerURI = Source.ServerURI;
			FServerPort = Source.ServerPort;
			FIsSetServerPort = Source.IsSetServerPort;
		}

		public int ProfileName
		{
			get
			{
				return FProfileName;
			}
			set
			{
				SetProfileName(value);
			}
		}

		public string ServerURI
		{
			get
			{
				return FServerURI;
			}
			set
			{
				FServerURI = value;
			}
		}

		public int ServerPort
		{
			get
			{
				return FServerPort;
			}
			set
			{
				SetServerPort(value);
			}
		}

		public bool IsSetServerPort => FIsSetServerPort;
	}
}
