/*
 * Holds the permitted and excluded subtree lists of an X.509 Name Constraints extension. It fills
 * them by parsing the DER value and tests a certificate's subject DN and alternative names against
 * them. SetValue decodes the outer SEQUENCE and hands each tagged subtree list to cst, which
 * appends one TElNameConstraint per GeneralSubtree. AreNamesAcceptable applies the excluded list
 * first and returns false on any hit; only when permitted subtrees exist does it then require each
 * name to match a permitted subtree of its own type. Both lists own their entries, and every
 * removal path frees the element it drops.
 */
using System;
using System.Runtime.CompilerServices;

using SBUtils;
using SBBufferUtils;
using SBStrUtils;
using SBBaseClasses;
using SBASN1Tree;
using SBConstants;
using SBRDN;
using SBLists;
using static SBUtils.__Global;
using static SBBufferUtils.__Global;
using static SBStrUtils.__Global;
using static SBBaseClasses.__Global;
using static SBASN1Tree.__Global;
using static SBRDN.__Global;

namespace SBX509Ext
{
	/// <summary>
	/// The object that provides management of the Name Constraints extension.
	/// </summary>
	public class TElNameConstraintsExtension : TElCustomExtension
	{
		/// <summary>
		/// Entries of the permittedSubtrees list, each a TElNameConstraint. They are read through
		/// the PermittedSubtrees indexer, which the IsPermitted helpers use.
		/// </summary>
		protected internal ArrayList FPermittedList;

		/// <summary>
		/// Entries of the excludedSubtrees list, read through get_ExcludedSubtrees.
		/// </summary>
		protected internal ArrayList FExcludedList;

		protected internal override void Clear()
		{
			ClearList();
		}

		/// <summary>
		/// Frees and removes every entry of both lists, working from the tail so each RemoveAt
		/// drops the last element.
		/// </summary>
		protected internal void ClearList()
		{
			TElNameConstraint obj;
			object holder;
			while (FPermittedList.Count > 0)
			{
				obj = FPermittedList[FPermittedList.Count - 1] as TElNameConstraint;
				holder = obj;
				FreeAndNil(ref holder);
				FPermittedList.RemoveAt(FPermittedList.Count - 1);
			}
			while (FExcludedList.Count > 0)
			{
				obj = FExcludedList[FExcludedList.Count - 1] as TElNameConstraint;
				holder = obj;
				FreeAndNil(ref holder);
				FExcludedList.RemoveAt(FExcludedList.Count - 1);
			}
		}

		protected internal int GetPermittedCount()
		{
			int result;
			result = FPermittedList.Count;
			return result;
		}

		protected internal int GetExcludedCount()
		{
			int result;
			result = FExcludedList.Count;
			return result;
		}

		/// <summary>
		/// Resizes the permitted list. Shrinking frees the trailing entries and growing appends new
		/// empty TElNameConstraint objects; for example, a count of 3 set to 1 frees index 2, then
		/// index 1.
		/// </summary>
		protected internal void SetPermittedCount(int Value)
		{
			if (Value < FPermittedList.Count)
			{
				while (FPermittedList.Count > Value)
				{
					TElNameConstraint obj = FPermittedList[FPermittedList.Count - 1] as TElNameConstraint;
					FPermittedList.RemoveAt(FPermittedList.Count - 1);
					object holder = obj;
					FreeAndNil(ref holder);
				}
			}
			else
			{
				while (FPermittedList.Count < Value)
				{
					FPermittedList.Add(new TElNameConstraint());
				}
			}
		}

		/// <summary>
		/// Same resizing rule as SetPermittedCount, applied to the excluded list.
		/// </summary>
		protected internal void SetExcludedCount(int Value)
		{
			if (Value < FExcludedList.Count)
			{
				while (FExcludedList.Count > Value)
				{
					TElNameConstraint obj = FExcludedList[FExcludedList.Count - 1] as TElNameConstraint;
					FExcludedList.RemoveAt(FExcludedList.Count - 1);
					object holder = obj;
					FreeAndNil(ref holder);
				}
			}
			else
			{
				while (FExcludedList.Count < Value)
				{
					FExcludedList.Add(new TElNameConstraint());
				}
			}
		}

		protected internal override byte[] GetOID()
		{
			byte[] result;
			result = CloneArray(__Global.SB_CERT_OID_NAME_CONSTRAINTS);
			return result;
		}

		protected internal override void SetOID(byte[] Value)
		{
		}

		/// <summary>
		/// The buffer must hold exactly one SEQUENCE. Inside it, an optional constructed [0] (tag
		/// 160) carries the permitted subtrees and an optional constructed [1] (tag 161) carries
		/// the excluded ones, in that order. Parsed entries are appended to the lists.
		/// </summary>
		protected internal override void SetValue(byte[] Value)
		{
			base.SetValue(Value);
			TElASN1ConstrainedTag obj;
			TElASN1ConstrainedTag mainTag;
			int i;
			obj = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				{
					if (obj.LoadFromBuffer(Value))
					{
						if ((obj.Count == 1) && (obj.GetField(0).CheckType(48, true)))
						{
							mainTag = (TElASN1ConstrainedTag)obj.GetField(0);
							// i advances past [0] only when [0] is present, so [1] is looked for
							// at index 0 or 1.
							i = 0;
							if (((i < mainTag.Count) && (mainTag.GetField(i)).CheckType(160, true)))
							{
								cst((TElASN1ConstrainedTag)mainTag.GetField(i), FPermittedList);
								i++;
							}
							if (((i < mainTag.Count) && (mainTag.GetField(i)).CheckType(161, true)))
							{
								cst((TElASN1ConstrainedTag)mainTag.GetField(i), FExcludedList);
							}
						}
						else
						{
							RaiseInvalidExtensionError();
						}
					}
					else
					{
						RaiseInvalidExtensionError();
					}
				}
			}
			finally
			{
				// The temporary ASN.1 tree is freed even when parsing raises the extension error.
				object holder = obj;
				FreeAndNil(ref holder);
			}
		}

		/// <summary>
		/// Chooses the matcher by the subtree's name type. Names of different types never
		/// correspond, and neither do types other than URI, e-mail, DNS, directory name and IP
		/// address.
		/// </summary>
		protected internal bool NameSubtreeCorresponds(TElGeneralName Subtree, TElGeneralName Name)
		{
			bool result;
			result = false;
			if (Subtree.NameType == Name.NameType)
			{
				if (Subtree.NameType == TSBGeneralName.gnUniformResourceIdentifier)
				{
					result = URICorresponds(Subtree.FUniformResourceIdentifier, Name.UniformResourceIdentifier);
				}
				else
				{
					if (Subtree.NameType == TSBGeneralName.gnRFC822Name)
					{
						result = EMailAddressCorresponds(Subtree.RFC822Name, Name.FRFC822Name);
					}
					else
					{
						if (Subtree.NameType == TSBGeneralName.gnDNSName)
						{
							result = DNSNameCorresponds(Subtree.FDNSName, Name.DNSName);
						}
						else
						{
							if (Subtree.NameType == TSBGeneralName.gnDirectoryName)
							{
								result = DirectoryNameCorresponds(Subtree.FDirectoryName, Name.FDirectoryName);
							}
							else
							{
								if (Subtree.NameType == TSBGeneralName.gnIPAddress)
								{
									result = IPAddressCorresponds(Subtree.IpAddressBytes, Name.IpAddressBytes);
								}
							}
						}
					}
				}
			}
			return result;
		}

		protected internal bool URICorresponds(string URITpl, string URI)
		{
            string scheme = null, username = null, password = null, host = null, path = null, anchor = null, parameters = null;
            ushort port = 0;
            try
            {
                ParseURL(URI, false, ref scheme, ref username, ref password, ref host, ref port, ref path, ref anchor, ref parameters);
            }
            catch (Exception e)
            {
                // When the default handler does not ask for a rethrow, an unparsable URI gets an
                // empty host and is compared as such.
                if (DefaultExceptionHandler(e, ""))
                {
                    throw;
                }
                host = "";
            }
			bool result;
			if (StringStartsWith(URITpl, new string('.', 1)))
			{
				result = StringEndsWith(host, URITpl, true);
			}
			else
			{
				result = StringEquals(URITpl, host, true);
			}
			return result;
		}

		protected internal bool EMailAddressCorresponds(string EMailTpl, string EMail)
        {
            bool result;

	        int pos;
	        string dom;

	        if (StringIndexOf(EMailTpl, '@') >= 0)
		        result = StringEquals(EMailTpl, EMail, true);
	        else
	        {
		        pos = StringIndexOf(EMail, '@');
		        if (pos >= 0)
		        {
			        dom = StringSubstring(EMail, pos + 1);
			        if (StringStartsWith(EMailTpl, new string('.', 1)))
				        result = StringEndsWith(dom, EMailTpl, true);
			        else
				        result = StringEquals(EMailTpl, dom, true);
		        }
		        else
			        result = false;
	        }
	        return result;
        }

		protected internal bool DNSNameCorresponds(string DNSNameTpl, string DNSName)
		{
			bool result;
			string newDNSNameTpl = "." + DNSNameTpl;
			result = StringEquals(DNSNameTpl, DNSName, true) ? true : StringEndsWith(DNSName, newDNSNameTpl, true);
			return result;
		}

		/// <summary>
		/// Delegates to NonstrictCompareRDN, passing the template first.
		/// </summary>
		protected internal bool DirectoryNameCorresponds(TElRelativeDistinguishedName DirNameTpl, TElRelativeDistinguishedName DirName)
		{
			bool result;
			result = NonstrictCompareRDN(DirNameTpl, DirName);
			return result;
		}

		protected internal bool IPAddressCorresponds(byte[] IPAddressTpl, byte[] IPAddress)
		{
			byte[] mask;
			byte[] tpl;
			int i;
			bool result;
			mask = EmptyArray();
			tpl = EmptyArray();
			if (((IPAddressTpl != null ? IPAddressTpl.Length : 0) == 8) && ((IPAddress != null ? IPAddress.Length : 0) == 4))
			{
				mask = CloneArray(IPAddressTpl, 0, 4);
				tpl = CloneArray(IPAddressTpl, 4, 4);
			}
			else
			{
				if (((IPAddressTpl != null ? IPAddressTpl.Length : 0) == 32) && ((IPAddress != null ? IPAddress.Length : 0) == 16))
				{
					mask = CloneArray(IPAddressTpl, 0, 16);
					tpl = CloneArray(IPAddressTpl, 16, 16);
				}
				else
				{
					result = false;
					return result;
				}
			}
			result = true;
			if (mask != null)
				for (i = 0; i < mask.Length; i++)
				{
					if ((mask[i] & tpl[i]) != (IPAddress[i] & tpl[i]))
					{
						result = false;
						break;
					}
				}
			return result;
		}

		/// <summary>
		/// Index is passed straight to the ArrayList, so an out-of-range index throws.
		/// </summary>
		public TElNameConstraint GetPermittedSubtrees(int Index)
		{
			TElNameConstraint result;
			result = FPermittedList[Index] as TElNameConstraint;
			return result;
		}

		public TElNameConstraint GetExcludedSubtrees(int Index)
		{
			TElNameConstraint result;
			result = FExcludedList[Index] as TElNameConstraint;
			return result;
		}

		public TElNameConstraintsExtension()
		{
			FPermittedList = new ArrayList();
			FExcludedList = new ArrayList();
		}

		/// <summary>
		/// Entries are freed before the lists themselves are released.
		/// </summary>
		public override void Destroy()
		{
			ClearList();
			object list = FPermittedList;
			FreeAndNil(ref list);
			FPermittedList = (ArrayList)list;
			list = FExcludedList;
			FreeAndNil(ref list);
			FExcludedList = (ArrayList)list;
			base.Destroy();
		}

		/// <summary>
		/// Verifies if the given subject and subject alternative name values are acceptable according to the rules.
		/// </summary>
		/// <remarks>
		/// For the given DN Subj and (if exists) the GeneralName tag SubjAltName, checks if the names are allowed according to the extension's rules.
		/// </remarks>
		public bool AreNamesAcceptable(TElRelativeDistinguishedName Subj, TElGeneralNames SubjAltName)
		{
			bool result;
			int i;
			int j;

			result = true;
			// With alternative names present, each excluded subtree is tested against every
			// alternative name, and directory-name subtrees are also tested against the subject
			// DN. The first hit ends the check with false.
			if (SubjAltName != null)
			{
				for (i = 0; i <= ExcludedCount - 1; i++)
				{
					for (j = 0; j <= SubjAltName.Count - 1; j++)
					{
						if (NameSubtreeCorresponds(get_ExcludedSubtrees(i).FBase, SubjAltName[j]))
						{
							result = false;
							break;
						}
					}
					if (result && (get_ExcludedSubtrees(i).FBase.NameType == TSBGeneralName.gnDirectoryName))
					{
						result = !DirectoryNameCorresponds(get_ExcludedSubtrees(i).FBase.DirectoryName, Subj);
					}
					if (!result)
						break;
				}
				if (!result)
					return result;
				// Permitted subtrees are consulted only when some exist; with none, any name that
				// passed the excluded checks is accepted. Otherwise each alternative name must be
				// permitted for its type, and then the subject DN as a directory name.
				if (PermittedCount > 0)
				{
					for (j = 0; j <= SubjAltName.Count - 1; j++)
					{
						if (!IsPermittedName(SubjAltName[j]))
						{
							result = false;
							break;
						}
					}
					if (result)
						result = IsPermittedDirectoryName(Subj);
				}
			}
			else
			{
				// Without alternative names, only the e-mail attributes (SB_CERT_OID_EMAIL) inside
				// the subject DN are checked against e-mail subtrees. The whole DN is checked
				// against directory-name subtrees.
				for (i = 0; i <= ExcludedCount - 1; i++)
				{
					for (j = 0; j <= Subj.Count - 1; j++)
					{
						if (((get_ExcludedSubtrees(i).FBase.NameType == TSBGeneralName.gnRFC822Name) && CompareContent(Subj.get_OIDs(j), SBConstants.__Global.SB_CERT_OID_EMAIL))
							&& EMailAddressCorresponds(get_ExcludedSubtrees(i).FBase.FRFC822Name, GetRDNStringValue(Subj, j)))
						{
							result = false;
							break;
						}
					}
					if (result && (get_ExcludedSubtrees(i).FBase.NameType == TSBGeneralName.gnDirectoryName))
					{
						result = !DirectoryNameCorresponds(get_ExcludedSubtrees(i).FBase.DirectoryName, Subj);
					}
					if (!result)
						break;
				}
				if (!result)
					return result;
				// Every e-mail attribute of the subject must pass the permitted e-mail subtrees
				// before the DN itself is checked.
				if (PermittedCount > 0)
				{
					for (j = 0; j <= Subj.Count - 1; j++)
					{
						if (CompareContent(Subj.get_OIDs(j), SBConstants.__Global.SB_CERT_OID_EMAIL)
							&& !IsPermittedEMailAddress(GetRDNStringValue(Subj, j)))
						{
							result = false;
							break;
						}
					}
					if (result)
						result = IsPermittedDirectoryName(Subj);
				}
			}
			return result;
		}

		/// <summary>
		/// A name is permitted when some permitted subtree of its type matches it, or when no
		/// permitted subtree has its type at all. For example, with only DNS subtrees, any IP
		/// address name passes.
		/// </summary>
		private bool IsPermittedName(TElGeneralName Name)
		{
			bool constrained = false;
			for (int i = 0; i <= PermittedCount - 1; i++)
			{
				if (this[i].FBase.NameType == Name.NameType)
				{
					if (NameSubtreeCorresponds(this[i].FBase, Name))
						return true;
					constrained = true;
				}
			}
			return !constrained;
		}

		/// <summary>
		/// Same rule, applied to the subject DN against directory-name subtrees only.
		/// </summary>
		private bool IsPermittedDirectoryName(TElRelativeDistinguishedName Subj)
		{
			bool constrained = false;
			for (int i = 0; i <= PermittedCount - 1; i++)
			{
				if (this[i].FBase.NameType == TSBGeneralName.gnDirectoryName)
				{
					if (DirectoryNameCorresponds(this[i].FBase.DirectoryName, Subj))
						return true;
					constrained = true;
				}
			}
			return !constrained;
		}

		/// <summary>
		/// Same rule, applied to an e-mail string against e-mail subtrees only.
		/// </summary>
		private bool IsPermittedEMailAddress(string EMail)
		{
			bool constrained = false;
			for (int i = 0; i <= PermittedCount - 1; i++)
			{
				if (this[i].FBase.NameType == TSBGeneralName.gnRFC822Name)
				{
					if (EMailAddressCorresponds(this[i].FBase.FRFC822Name, EMail))
						return true;
					constrained = true;
				}
			}
			return !constrained;
		}

		/// <summary>
		/// Frees the entry before removing it; later entries shift down by one.
		/// </summary>
		public void RemovePermitted(int Index)
		{
			TElNameConstraint obj = FPermittedList[Index] as TElNameConstraint;
			object holder = obj;
			FreeAndNil(ref holder);
			FPermittedList.RemoveAt(Index);
		}

		public void RemoveExcluded(int Index)
		{
			TElNameConstraint obj = FExcludedList[Index] as TElNameConstraint;
			object holder = obj;
			FreeAndNil(ref holder);
			FExcludedList.RemoveAt(Index);
		}

		/// <summary>
		/// Contains the list of subtrees that are permitted by the NameConstraints extension.
		/// </summary>
		[IndexerName("PermittedSubtrees")]
		public TElNameConstraint this[int Index]
		{
			// Reads the permitted list only.
			get
			{
				{
					TElNameConstraint Result = GetPermittedSubtrees(Index);
					return Result;
				}
				
			}

		}

		/// <summary>
		/// Contains the list excluded subtrees for NameConstraints.
		/// </summary>
		public TElNameConstraint get_ExcludedSubtrees(int Index)
		{
			{
				TElNameConstraint Result = GetExcludedSubtrees(Index);
				return Result;
			}
		}

		/// <summary>
		/// Contains the count of subtrees that are permitted by the NameConstraints extension.
		/// </summary>
		public int PermittedCount
		{
			get
			{
				{
					int Result = GetPermittedCount();
					return Result;
				}
				
			}

			set
			{
				SetPermittedCount(value);
			}

		}

		/// <summary>
		/// Contains the count of subtrees that are excluded from NameConstraints.
		/// </summary>
		public int ExcludedCount
		{
			get
			{
				{
					int Result = GetExcludedCount();
					return Result;
				}
				
			}

			set
			{
				SetExcludedCount(value);
			}

		}

		/// <summary>
		/// Fills List from one [0] or [1] element. Every child must be a SEQUENCE (GeneralSubtree),
		/// or the extension error is raised. The entry is added before its fields are read, so an
		/// empty SEQUENCE still leaves a default entry.
		/// </summary>
		internal void cst(TElASN1ConstrainedTag Tag,
			ArrayList List)
        {
	        int g;
	        int cnt, i;
	          
			for (i = 0; i <= Tag.Count - 1; i++)
			{
				if (Tag.GetField(i).CheckType(48, true))
				{
					g = List.Add(new TElNameConstraint());
					TElASN1ConstrainedTag tmp = (TElASN1ConstrainedTag)Tag.GetField(i);
					cnt = 0;
					// The first field is the GeneralName base. Optional primitive [0] (tag 128)
					// and [1] (tag 129) follow as minimum and maximum, with minimum set to 0 when
					// [0] is absent.
					if (cnt < tmp.Count)
					{
						(List[g] as TElNameConstraint).FBase.LoadFromTag(tmp.GetField(cnt));
						cnt++;
						if ((cnt < tmp.Count) && (tmp.GetField(cnt)).CheckType(128, false))
						{
							(List[g] as TElNameConstraint).FMinimum = ASN1ReadInteger((TElASN1SimpleTag)tmp.GetField(cnt));
							cnt++;
						}
						else
						{
							(List[g] as TElNameConstraint).FMinimum = 0;
						}
						if ((cnt < tmp.Count) && (tmp.GetField(cnt)).CheckType(129, false))
						{
							(List[g] as TElNameConstraint).FMaximum = ASN1ReadInteger((TElASN1SimpleTag)tmp.GetField(cnt));
						}
					}
				}
				else
				{
					RaiseInvalidExtensionError();
				}
			}
		}
	}
}
