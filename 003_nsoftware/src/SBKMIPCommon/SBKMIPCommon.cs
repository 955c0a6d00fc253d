namespace SBKMIPCommon
{
	public class TElKMIPPasswordCredential : TElKMIPCredential
	{
		protected internal string FUsername;
		protected internal string FPassword;

		protected internal override void Clear()
		{
			FUsername = "";
			FPassword = "";
		}

		public TElKMIPPasswordCredential(string Username = "", string Password = "")
			: base(1)
		{
			FUsername = Username;
			FPassword = Password;
		}

		public override bool IsSet()
		{
			bool Result = true;
			return Result;
		}

		public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			if (!IsSet())
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid Credential");
			}
			ANode.TagName = SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CREDENTIAL;
			ANode.TagType = 1;
			ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CREDENTIAL_TYPE, 5, this.FCredentialType, (byte[])null));
			// AddChildNode returns the index of the new child, so the Credential Value node can be
			// filled in place through ANode[idx].
			int idx = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CREDENTIAL_VALUE));
			ANode[idx].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_USERNAME, 7, this.FUsername));
			// An empty password adds no Password child, so loading such a node leaves FPassword as
			// "" from Clear.
			if (this.FPassword != "")
			{
				ANode[idx].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PASSWORD, 7, this.FPassword));
			}
		}

		/// <summary>
		/// Reads a Credential node: it scans the direct children for the type and the value
		/// structure, then reads Username and Password from inside the value structure. If a tag
		/// repeats, the last occurrence wins.
		/// </summary>
		public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CREDENTIAL))
			{
				// Resetting first means a field missing from the node ends up empty instead of
				// keeping a value from an earlier load or Assign.
				this.Clear();
				int i;
				int credValIdx = -1;
				int credType = -1;
				int stop1 = ANode.ChildNodesCount - 1;
				i = 0;
				// When the node has no children, stop1 is -1 and the do-while is skipped, so
				// credType stays -1 and the check below throws.
				if (i <= stop1)
				{
					do
					{
						if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CREDENTIAL_TYPE))
						{
							credType = ANode[i].ValueAsInteger;
						}
						if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CREDENTIAL_VALUE))
						{
							credValIdx = i;
						}
						i++;
					}
					while (i != stop1 + 1);
				}
				// The stored type must equal this object's type code (1 for a password
				// credential), and a value structure must be present; otherwise the node is
				// rejected.
				if ((credType == this.FCredentialType) && (credValIdx > -1))
				{
					int stop = ANode[credValIdx].ChildNodesCount - 1;
					i = 0;
					if (i <= stop)
					{
						do
						{
							if (SBBufferUtils.__Global.CompareContent(ANode[credValIdx][i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_USERNAME))
							{
								FUsername = ANode[credValIdx][i].ValueAsString;
							}
							if (SBBufferUtils.__Global.CompareContent(ANode[credValIdx][i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PASSWORD))
							{
								FPassword = ANode[credValIdx][i].ValueAsString;
							}
							i++;
						}
						while (i != stop + 1);
					}
					if (!IsSet())
					{
						throw new SBKMIPConstants.EElKMIPError("Invalid Credential");
					}
				}
				else
				{
					throw new SBKMIPConstants.EElKMIPError("Invalid Credential");
				}
			}
			else
			{
				throw new SBKMIPConstants.EElKMIPError("Wrong Tag Name");
			}
		}

		/// <summary>
		/// The Source type is checked before anything is copied, so a failed call leaves this
		/// object unchanged. The base copies the type code, then the username and password strings
		/// follow.
		/// </summary>
		public override void Assign(TElKMIPCredential Source)
		{
			if (!(Source is TElKMIPPasswordCredential))
			{
				throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
			}
			base.Assign(Source);
			FUsername = (Source as TElKMIPPasswordCredential).Username;
			FPassword = (Source as TElKMIPPasswordCredential).Password;
		}

		public string Username
		{
			get
			{
				return this.FUsername;
			}
			set
			{
				this.FUsername = value;
			}
		}

		public string Password
		{
			get
			{
				return this.FPassword;
			}
			set
			{
				this.FPassword = value;
			}
		}
	}

	/// <summary>
	/// Base credential that holds only the type code. Clear, SaveToNode and LoadFromNode throw
	/// unless a subclass overrides them, and IsSet returns false.
	/// </summary>
	public class TElKMIPCredential : SBBaseClasses.TSBDisposableBase
	{
		protected internal int FCredentialType;

		protected internal virtual void Clear()
		{
			throw new SBKMIPConstants.EElKMIPError("Operation is not supported");
		}

		public TElKMIPCredential(int CredentialType)
		{
			this.FCredentialType = CredentialType;
		}

		public virtual bool IsSet()
		{
			bool Result = false;
			return Result;
		}

		public virtual void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			throw new SBKMIPConstants.EElKMIPError("Operation is not supported");
		}

		public virtual void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
		{
			throw new SBKMIPConstants.EElKMIPError("Operation is not supported");
		}

		public virtual void Assign(TElKMIPCredential Source)
		{
			// Reads through the public CredentialType property, so a null Source fails here.
			FCredentialType = Source.CredentialType;
		}

		public int CredentialType
		{
			get
			{
				return this.FCredentialType;
			}
		}
	}
}
