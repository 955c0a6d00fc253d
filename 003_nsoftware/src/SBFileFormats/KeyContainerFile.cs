/*
 * Reads, holds and writes a container of keys, objects and attributes stored as an ASN.1 tree.
 * LoadFromStream parses the bytes, and LoadFromTag checks a fixed five-part layout before passing
 * each part to ReadRoot, ReadKeys, ReadObjects and ReadAttributes; SaveToStream and SaveToTag
 * write that layout back in the same order. Each entry is built with the shared CryptoProvider and
 * this container and gets c(Root) before it reads data or is stored, so Root must exist before any
 * entry is made. The three lists own their entries and free them on remove, clear or destroy.
 * Password, authentication and file-system-conflict requests go to registered handlers, and file
 * access uses the custom adapter when set, otherwise a disk adapter the container creates and
 * frees itself.
 */
using System;
using System.Collections;
using System.IO;

namespace SBFileFormats
{
	internal sealed class KeyContainerFile : SBBaseClasses.TSBDisposableBase
	{
		protected internal SBCryptoProv.TElCustomCryptoProvider CryptoProvider;
		
		/// <summary>
		/// Holds 16 random bytes after construction or Clear; replaced by the stored value on load
		/// and written as the second header string on save.
		/// </summary>
		protected internal byte[] ContainerId;
		
		/// <summary>
		/// Shared by the entries: each one has c(Root) called on it before it reads data or is
		/// added to a list.
		/// </summary>
		protected internal hTp Root;
		
		/// <summary>
		/// Holds hTG entries; the index positions here are what GetKey and RemoveKey take and what
		/// AddKey returns.
		/// </summary>
		protected internal ArrayList Keys;
		
		protected internal ArrayList Objects;
		
		protected internal ArrayList Attributes;
		
		protected internal bool Active;
		
		protected internal bool Enabled;
		
		/// <summary>
		/// Multicast handler list invoked by RequestPassword; null while none is registered.
		/// </summary>
		protected internal hTJ PasswordNeeded;
		
		protected internal hTo AuthenticationNeeded;
		
		protected internal hTK FileSystemConflict;
		
		/// <summary>
		/// Created in the constructor and freed in Destroy; GetFileSystemAdapter returns it only
		/// while CustomAdapter is null.
		/// </summary>
		protected internal SBCustomFSAdapter.TElCustomFileSystemAdapter DiskAdapter;
		
		/// <summary>
		/// Set through SetFileSystemAdapter and not freed by Destroy, so whoever supplied it stays
		/// responsible for it.
		/// </summary>
		protected internal SBCustomFSAdapter.TElCustomFileSystemAdapter CustomAdapter;
		
		protected internal void LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag a)
		{
			KeyContainerFile ad = this;
			// Clearing first means a load replaces content rather than merging it; if a check
			// below throws, the earlier entries are already gone.
			ad.Clear();
			// Expects exactly five constructed SEQUENCEs (tag 48) in this order: header, root,
			// keys, objects, attributes, matching what SaveToTag writes.
			if ((a.Count != 5) || !a.GetField(0).CheckType((byte) 48, true) ||
			    !a.GetField(1).CheckType((byte) 48, true) || !a.GetField(2).CheckType((byte) 48, true) ||
			    !a.GetField(3).CheckType((byte) 48, true) || !a.GetField(4).CheckType((byte) 48, true))
			{
				// Throws, so nothing after it runs on a bad layout.
				ad.RaiseUnsupportedFormat();
			}
			
			SBASN1Tree.TElASN1ConstrainedTag b = SBASN1Tree.TElASN1CustomTag.op_Implicit((a.GetField(0)));
			// The header must hold two OCTET STRINGs (tag 4): the first equal to the bytes from
			// GetSignature, the second the container id.
			if (((b.Count != 2) || !b.GetField(0).CheckType((byte) 4, false) || !b.GetField(1).CheckType((byte) 4, false)) ||
			    !SBBufferUtils.__Global.CompareContent(SBASN1Tree.TElASN1CustomTag.op_Implicit(b.GetField(0)).Content, ad.GetSignature()))
			{
				ad.RaiseUnsupportedFormat();
			}
			
			this.ContainerId = SBASN1Tree.TElASN1CustomTag.op_Implicit(b.GetField(1)).Content;
			// Root is read before the lists because each entry created while reading them is
			// handed Root through c before it parses.
			ad.ReadRoot(SBASN1Tree.TElASN1CustomTag.op_Implicit((a.GetField(1))), this.Root);
			ad.ReadKeys(SBASN1Tree.TElASN1CustomTag.op_Implicit((a.GetField(2))));
			ad.ReadObjects(SBASN1Tree.TElASN1CustomTag.op_Implicit((a.GetField(3))));
			ad.ReadAttributes(SBASN1Tree.TElASN1CustomTag.op_Implicit((a.GetField(4))));

		}

		/// <summary>
		/// LoadFromTag passes Root as b, so in that call both arguments of j are the same object.
		/// </summary>
		protected internal void ReadRoot(SBASN1Tree.TElASN1ConstrainedTag a, hTp b)
		{
			b.j(a, this.Root);
		}
		
		protected internal void ReadKeys(SBASN1Tree.TElASN1ConstrainedTag a)
		{
			KeyContainerFile ar = this;
			// The part itself must be a SEQUENCE; each of its children is one entry.
			if (a.TagId != 48)
			{
				ar.RaiseUnsupportedFormat();
			}
			
			// Runs l from 0 to Count-1: b is raised to Count so the do-while stops after the last
			// child, and the block is skipped when there are no children.
			int b = a.Count - 1;
			int l = 0;
			
			if (l <= b)
			{
				b++;
				
				do
				{
					// Children that are not constructed SEQUENCEs are skipped without error.
					if (a.GetField(l).CheckType((byte) 48, true))
					{
						hTG m = new hTG(this.CryptoProvider, this);
						
						// A child that fails to parse is logged, freed and left out, and loading
						// goes on with the next child, so one bad entry does not fail the
						// container.
						try
						{
							m.c(this.Root);
							m.k(SBASN1Tree.TElASN1CustomTag.op_Implicit((a.GetField(l))));
							// Added only after k returns, so the list never holds an entry whose
							// read threw.
							this.Keys.Add(m);
						}
						catch (Exception s)
						{
							// Logs only when a dumper exists and its level is not ddlNoInfo; the
							// exception is not rethrown either way.
							if ((SBDumper.__Global.Dumper() != null) && 
							    (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNoInfo))
							{
								SBDumper.__Global.Dumper().WriteException(
									SBDumper.TSBDumperDetailLevel.ddlDebug, 
									ar.InternalObjectID, 
									"Base",
									"SBCryptoProvBuiltIn", 
									"TElBuiltInCryptoKeyContainerFile", 
									"ReadKeys", 
									s);
							}
							
							object u = m;
							SBUtils.__Global.FreeAndNil(ref u);
							m = (hTG) u;
						}
						
					}
					
					l++;
				}
				while (l != b);
				
			}
			
		}

		/// <summary>
		/// Same walk as ReadKeys, building hTw entries into Objects; bad children are logged, freed
		/// and skipped.
		/// </summary>
		protected internal void ReadObjects(SBASN1Tree.TElASN1ConstrainedTag a)
		{
			KeyContainerFile ar = this;
			if (a.TagId != 48)
			{
				ar.RaiseUnsupportedFormat();
			}
			
			int b = a.Count - 1;
			int l = 0;
			
			if (l <= b)
			{
				b++;
				
				do
				{
					if (a.GetField(l).CheckType((byte) 48, true))
					{
						hTw m = new hTw(this.CryptoProvider, this);
						
						try
						{
							m.c(this.Root);
							m.k(SBASN1Tree.TElASN1CustomTag.op_Implicit((a.GetField(l))));
							this.Objects.Add(m);
						}
						catch (Exception s)
						{
							if ((SBDumper.__Global.Dumper() != null) && 
							    (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNoInfo))
							{
								SBDumper.__Global.Dumper().WriteException(
									SBDumper.TSBDumperDetailLevel.ddlDebug, 
									ar.InternalObjectID, 
									"Base",
									"SBCryptoProvBuiltIn", 
									"TElBuiltInCryptoKeyContainerFile", 
									"ReadObjects", 
									s);
							}
							
							object u = m;
							SBUtils.__Global.FreeAndNil(ref u);
							m = (hTw) u;
						}
						
					}
					
					l++;
				}
				while (l != b);
				
			}

		}
		
		/// <summary>
		/// Same walk as ReadKeys, building hTI entries into Attributes.
		/// </summary>
		protected internal void ReadAttributes(SBASN1Tree.TElASN1ConstrainedTag a)
		{
			KeyContainerFile ar = this;
			if (a.TagId != 48)
			{
				ar.RaiseUnsupportedFormat();
			}
			
			int b = a.Count - 1;
			int l = 0;
			
			if (l <= b)
			{
				b++;
				
				do
				{
					if (a.GetField(l).CheckType((byte) 48, true))
					{
						hTI m = new hTI(this.CryptoProvider, this);
						
						try
						{
							m.c(this.Root);
							m.k(SBASN1Tree.TElASN1CustomTag.op_Implicit((a.GetField(l))));
							this.Attributes.Add(m);
						}
						catch (Exception s)
						{
							if ((SBDumper.__Global.Dumper() != null) && 
							    (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNoInfo))
							{
								SBDumper.__Global.Dumper().WriteException(
									SBDumper.TSBDumperDetailLevel.ddlDebug, 
									ar.InternalObjectID, 
									"Base",
									"SBCryptoProvBuiltIn", 
									"TElBuiltInCryptoKeyContainerFile", 
									"ReadAttributes", 
									s);
							}
							
							object u = m;
							SBUtils.__Global.FreeAndNil(ref u);
							m = (hTI) u;
						}
						
					}
					
					l++;
				}
				while (l != b);
				
			}
		}
		
		/// <summary>
		/// Writes the five SEQUENCEs in the order LoadFromTag checks them; changing their order or
		/// count here stops saved files from loading.
		/// </summary>
		protected internal void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag a)
		{
			KeyContainerFile y = this;
			// Clearing the target first leaves only this container's fields in it, even if the tag
			// was used before.
			a.Clear();
			a.TagId = 48;
			SBASN1Tree.TElASN1ConstrainedTag b = SBASN1Tree.TElASN1CustomTag.op_Implicit((
				a.GetField(a.AddField(true))));
			b.TagId = 48;
			SBASN1Tree.TElASN1SimpleTag l = SBASN1Tree.TElASN1CustomTag.op_Implicit(b.GetField(b.AddField(false)));
			l.TagId = 4;
			l.Content = y.GetSignature();
            l = SBASN1Tree.TElASN1CustomTag.op_Implicit((b.GetField(b.AddField(false))));
			l.TagId = 4;
			// For a container that was never loaded, this is the 16 random bytes from the
			// constructor or Clear.
			l.Content = this.ContainerId;
			b = SBASN1Tree.TElASN1CustomTag.op_Implicit((a.GetField(a.AddField(true))));
			b.TagId = 48;
            // Root writes its own content into the second SEQUENCE.
            this.Root.k(b);
			b = SBASN1Tree.TElASN1CustomTag.op_Implicit((a.GetField(a.AddField(true))));
			b.TagId = 48;
			
			// Each key gets a fresh child SEQUENCE filled through g; with no keys the SEQUENCE is
			// written empty, which ReadKeys reads back as zero entries.
			int m = this.Keys.Count - 1;
			
			int s = 0;
			
			if (s <= m)
			{
				m++;
				
				do
				{
					SBASN1Tree.TElASN1ConstrainedTag u = SBASN1Tree.TElASN1CustomTag.op_Implicit(
						(b.GetField(b.AddField(true))));
					((hTG) this.Keys[s]).g(u);
					s++;
				}
				while (s != m);
				
			}
			
			b = SBASN1Tree.TElASN1CustomTag.op_Implicit((a.GetField(a.AddField(true))));
			b.TagId = 48;
			
			m = this.Objects.Count - 1;
			
			s = 0;
			
			if (s <= m)
			{
				m++;
				
				do
				{
					SBASN1Tree.TElASN1ConstrainedTag u = SBASN1Tree.TElASN1CustomTag.op_Implicit((
						b.GetField(b.AddField(true))));
					((hTw) this.Objects[s]).g(u);
					s++;
				}
				while (s != m);
				
			}
			
			b = SBASN1Tree.TElASN1CustomTag.op_Implicit((a.GetField(a.AddField(true))));
			b.TagId = 48;
			
			m = this.Attributes.Count - 1;
			
			s = 0;
			
			if (s <= m)
			{
				m++;
				
				do
				{
					SBASN1Tree.TElASN1ConstrainedTag u = SBASN1Tree.TElASN1CustomTag.op_Implicit((
						b.GetField(b.AddField(true))));
					((hTI) this.Attributes[s]).g(u);
					s++;
				}
				while (s != m);
				
			}
			
		}
		
		/// <summary>
		/// Builds a new array on every call, so a caller changing the result cannot alter what
		/// later loads compare against.
		/// </summary>
		protected internal byte[] GetSignature()
		{
			byte[] a = null;
			SBUtils.__Global.SetLength(ref a, 6);
			a[0] = 170;
			a[1] = 218;
			a[2] = 237;
			a[3] = 174;
			a[4] = 1;
			a[5] = 0;
			return a;
			
		}
		
		protected internal void RaiseUnsupportedFormat()
		{
			// Never returns normally; the parsing methods rely on this to stop at the first
			// mismatch.
			throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");

		}
		
		/// <summary>
		/// Casts without a check; an index outside 0..Count-1 makes ArrayList throw
		/// ArgumentOutOfRangeException.
		/// </summary>
		protected internal hTG GetKeyInternal(int a)
		{
			return (hTG) this.Keys[a];
		}
		
		protected internal hTw GetObjectInternal(int a)
		{
			return (hTw) this.Objects[a];
		}
		
		protected internal hTI GetAttributeInternal(int a)
		{
			return (hTI) this.Attributes[a];
		}
		
		protected internal int GetKeyCountInternal()
		{
			int result = this.Keys.Count;

			return result;
		}
		
		protected internal int GetObjectCountInternal()
		{
			int result = this.Objects.Count;

			return result;
		}
		
		protected internal int GetAttributeCountInternal()
		{
			int result = this.Attributes.Count;

			return result;
		}
		
		/// <summary>
		/// Both out strings are set to empty first, so they are empty when no handler is registered
		/// or a handler leaves them alone.
		/// </summary>
		protected internal bool RequestPassword(hKY a, hTp b, ref string l, ref string m)
		{
			l = "";
			m = "";
			
			if (this.PasswordNeeded != null)
			{
				// Starts true, so a handler that ignores the flag grants the request; with several
				// combined handlers each gets the same ref variables in turn, so the last one's
				// values win.
				bool s = true;
				this.PasswordNeeded(this, a, b, ref l, ref m, ref s);
				return s;
			}
			
			// With no handler registered the request is refused.
			return false;
		}
		
		protected internal bool RequestAuthentication(hKY a, hTp b, ref string l)
		{
			l = "";
			
			if (this.AuthenticationNeeded != null)
			{
				bool m = true;
				this.AuthenticationNeeded(this, a, b, b.v, ref l, ref m);
				return m;
			}
			
			return false;
		}
		
		protected internal bool ResolveFileSystemConflict(hKY a, hTp b)
		{
			if (this.FileSystemConflict != null)
			{
				// Starts false, unlike the two requests above, so a handler must set it to true to
				// resolve the conflict.
				bool l = false;
				this.FileSystemConflict(this, a, b, ref l);
				return l;
			}
			
			return false;
		}
		
		/// <summary>
		/// Collects the chain starting at a by following Nr() into a temporary list, then walks
		/// that list from last to first.
		/// </summary>
		protected internal void CommitChain(hKY a, bool b)
		{
			ArrayList l = new ArrayList();
			
			try
			{
				hKY m = a;
				
				while (true)
				{
					if (m == null)
					{
						break;
					}
					
					l.Add(m);
					m = m.Nr();
				}
				
				int s = 0;
				int u = l.Count - 1;
				
				
				if (u >= s)
				{
					// s drops to -1 so the do-while stops after index 0; the block is skipped when
					// a is null and the list is empty.
					s--;
					
					do
					{
						// A link is processed when its gfh is set or b forces it. Example for
						// A→B→C with only C flagged and b false: C gets JJ(false), then B gets
						// o(); B and A are skipped.
						if (((hKY) l[u]).gfh || b)
						{
							((hKY) l[u]).JJ(b);

							// The predecessor gets o() only after its successor's JJ, which is why
							// the walk goes backward; the first link has no predecessor.
							if (u > 0) ((hKY) l[u - 1]).o();
						}
						
						u--;
					}
					while (u != s);
					
				}
				
			}
			finally
			{
				// Only the temporary list is freed, not the links it refers to.
				object y = l;
				SBUtils.__Global.FreeAndNil(ref y);
				l = (ArrayList) y;
			}
			
		}
		
		
		/// <summary>
		/// Calls d() on each link whose NF() is true and NB() false, following Nr() until null.
		/// </summary>
		protected internal void FlushChain(hKY a)
		{
			hKY b = a;
			
			while (true)
			{
				if (b == null)
				{
					break;
				}
				
				if (b.NF() && !(b.NB())) b.d();
				b = b.Nr();
			}
        }
		
		protected internal SBCustomFSAdapter.TElCustomFileSystemAdapter GetFileSystemAdapter()
		{
			// Falls back to the container's own disk adapter, so passing null to
			// SetFileSystemAdapter restores disk access.
			if (this.CustomAdapter == null) return DiskAdapter;
			return this.CustomAdapter;
		}
		
		protected internal void SetFileSystemAdapterInternal(SBCustomFSAdapter.TElCustomFileSystemAdapter a)
		{
			this.CustomAdapter = a;
		}
		
		
		public KeyContainerFile(SBCryptoProv.TElCustomCryptoProvider a) : base()
		{
            CryptoProvider = a;
			// Root is created before the lists and before any entry, since entries are tied to it.
			this.Root = new hTp(this.CryptoProvider, this);
			this.Keys = new ArrayList();
			this.Objects = new ArrayList();
			this.Attributes = new ArrayList();
			SBUtils.__Global.SetLength(ref this.ContainerId, 16);
			SBRandom.__Global.SBRndGenerate(this.ContainerId, 0, ((this.ContainerId != null) ? this.ContainerId.Length : 0));
			this.Active = true;
			Enabled = true;
            CustomAdapter = null;
			// This adapter belongs to the container and is freed in Destroy.
			DiskAdapter = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
		}
		
		public override void Destroy()
		{
			KeyContainerFile b = this;
			// Clear runs first because it uses Root and the three lists to free the entries; those
			// objects are freed only afterwards.
			b.Clear();
            object a = DiskAdapter;
			SBUtils.__Global.FreeAndNil(ref a);
			DiskAdapter = (SBCustomFSAdapter.TElCustomFileSystemAdapter)a;
			a = this.Root;
			SBUtils.__Global.FreeAndNil(ref a);
			this.Root = (hTp) a;
			a = this.Keys;
			SBUtils.__Global.FreeAndNil(ref a);
			this.Keys = (ArrayList) a;
			a = this.Objects;
			SBUtils.__Global.FreeAndNil(ref a);
			this.Objects = (ArrayList) a;
			a = this.Attributes;
			SBUtils.__Global.FreeAndNil(ref a);
			this.Attributes = (ArrayList) a;
			// Base cleanup runs last, after the objects this class owns are released.
			base.Destroy();
			
		}
		
		
		public void LoadFromStream(Stream a)
		{
			KeyContainerFile s = this;
			SBASN1Tree.TElASN1ConstrainedTag b = new SBASN1Tree.TElASN1ConstrainedTag();
			
			try
			{
				// A stream that does not parse as ASN.1 gets the same error as a bad layout.
				if (!(b.LoadFromStream(a, 0L)))
				{
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");
				}
				
				// Loads only when the stream holds exactly one top-level constructed SEQUENCE;
				// otherwise nothing is loaded and the current content is kept.
				if ((b.Count == 1) && (b.GetField(0).CheckType((byte) 48, true)))
				{
					s.LoadFromTag(SBASN1Tree.TElASN1CustomTag.op_Implicit((b.GetField(0))));
				}
				
			}
			finally
			{
				object l = b;
				SBUtils.__Global.FreeAndNil(ref l);
				b = (SBASN1Tree.TElASN1ConstrainedTag) l;
			}
			
		}
		
		
		public void SaveToStream(Stream a)
		{
			KeyContainerFile m = this;
			SBASN1Tree.TElASN1ConstrainedTag b = new SBASN1Tree.TElASN1ConstrainedTag();
			
			try
			{
				// b becomes the outer SEQUENCE that SaveToTag fills, the one LoadFromStream later
				// finds as the single top-level field.
				b.TagId = 48;
				m.SaveToTag(b);
				b.SaveToStream(a);
			}
			finally
			{
				object l = b;
				SBUtils.__Global.FreeAndNil(ref l);
				b = (SBASN1Tree.TElASN1ConstrainedTag) l;
			}
			
		}
		
		
		public void Clear()
		{
			KeyContainerFile s = this;
			// A cleared container gets a new random id, so it no longer matches the id it had
			// before.
			SBUtils.__Global.SetLength(ref this.ContainerId, 16);
			SBRandom.__Global.SBRndGenerate(this.ContainerId, 0, ((this.ContainerId != null) ? this.ContainerId.Length : 0));
			this.Root.f();
			s.ClearKeys();
			s.ClearObjects();
			s.ClearAttributes();
			
		}
		
		
		/// <summary>
		/// Returns the new entry's index, which equals the key count before the call.
		/// </summary>
		public int AddKey()
		{
			hTG a = new hTG(this.CryptoProvider, this);
			a.c(this.Root);

            a.P().u = this.Root;
			a.P().gfh = true;
			return this.Keys.Add(a);
		}
		

		public int AddObject()
		{
			hTw a = new hTw(this.CryptoProvider, this);
			a.c(this.Root);
			a.P().u = this.Root;
			a.P().gfh = true;
			return this.Objects.Add(a);
		}
		

		public int AddAttribute()
		{
			hTI a = new hTI(this.CryptoProvider, this);
			a.c(this.Root);

            a.P().u = this.Root;
			a.P().gfh = true;
			return this.Attributes.Add(a);
		}
		

		/// <summary>
		/// Free runs in try and RemoveAt in finally, so the slot leaves the list even if freeing
		/// throws; later entries shift down by one.
		/// </summary>
		public void RemoveKey(int a)
		{
			try
			{
				hTG b = this.Keys[a] as hTG;
				b.Free();
			}
			finally
			{
				this.Keys.RemoveAt(a);
			}
		}
		
		
		public void RemoveObject(int a)
		{
			try
			{
				hTw b = this.Objects[a] as hTw;
				b.Free();
			}
			finally
			{
				this.Objects.RemoveAt(a);
			}
		}
		
		
		public void RemoveAttribute(int a)
		{
			try
			{
				hTI b = this.Attributes[a] as hTI;
				b.Free();
			}
			finally
			{
				this.Attributes.RemoveAt(a);
			}
		}
		
		
		/// <summary>
		/// Removes index 0 until the count reaches zero, so each entry is freed through RemoveKey.
		/// </summary>
		public void ClearKeys()
		{
			KeyContainerFile a = this;
			
			while (true)
			{
				if (a.GetKeyCount() <= 0)
				{
					break;
				}
				
				a.RemoveKey(0);
			}
		}
		
		
		public void ClearObjects()
		{
			KeyContainerFile a = this;
			
			while (true)
			{
				if (a.GetObjectCount() <= 0)
				{
					break;
				}
				
				a.RemoveObject(0);
			}
		}
		
		
		public void ClearAttributes()
		{
			KeyContainerFile a = this;
			
			while (true)
			{
				if (a.GetAttributeCount() <= 0)
				{
					break;
				}
				
				a.RemoveAttribute(0);
			}
		}
		
		
		/// <summary>
		/// Public wrapper over GetKeyInternal with the same index range rule.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public hTG GetKey(int a)
		{
			KeyContainerFile b = this;
			return b.GetKeyInternal(a);
		}
		
		
		[System.Runtime.CompilerServices.SpecialName]
		public hTw GetObject(int a)
		{
			KeyContainerFile b = this;
			return b.GetObjectInternal(a);
		}
		
		
		[System.Runtime.CompilerServices.SpecialName]
		public hTI GetAttribute(int a)
		{
			KeyContainerFile b = this;
			return b.GetAttributeInternal(a);
		}
		
		
		[System.Runtime.CompilerServices.SpecialName]
		public int GetKeyCount()
		{
			KeyContainerFile a = this;
			return a.GetKeyCountInternal();
		}
		
		
		[System.Runtime.CompilerServices.SpecialName]
		public int GetObjectCount()
		{
			KeyContainerFile a = this;
			return a.GetObjectCountInternal();
		}
		
		
		[System.Runtime.CompilerServices.SpecialName]
		public int GetAttributeCount()
		{
			KeyContainerFile a = this;
			return a.GetAttributeCountInternal();
		}
		
		
		[System.Runtime.CompilerServices.SpecialName]
		public bool GetActive()
		{
			return this.Active;
		}
		
		
		[System.Runtime.CompilerServices.SpecialName]
		public void SetFileSystemAdapter(SBCustomFSAdapter.TElCustomFileSystemAdapter a)
		{
			KeyContainerFile b = this;
			b.SetFileSystemAdapterInternal(a);
		}
		
		/// <summary>
		/// Handlers accumulate through Delegate.Combine; adding the same handler twice makes it run
		/// twice.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void AddPasswordNeededHandler(hTJ a)
		{
			PasswordNeeded = (hTJ) Delegate.Combine((Delegate) this.PasswordNeeded, a);
		}
		
		
		[System.Runtime.CompilerServices.SpecialName]
		public void AddAuthenticationNeededHandler(hTo a)
		{
			AuthenticationNeeded = (hTo) Delegate.Combine((Delegate) this.AuthenticationNeeded, a);
		}
		
		
		[System.Runtime.CompilerServices.SpecialName]
		public void AddFileSystemConflictHandler(hTK a)
		{
			FileSystemConflict = (hTK) Delegate.Combine((Delegate) this.FileSystemConflict, a);
		}
		
		/// <summary>
		/// Appends a new link from a.Is() after the current tail a.p and makes it the new tail.
		/// </summary>
		private void AppendEntry(hTr a)
		{
			hKY b = a.P();
			hKY l = a.Is();
			l.H = a.P();
			l.u = this.Root;
			l.gfg.E = 1;
			l.o();
			// The old tail's F must be set before a.p moves on, or the old tail could no longer be
			// reached to link it.
			a.p.F = l;
			a.p = l;
		}
		
		/// <summary>
		/// Calls o() on each link whose Nq().h() returns 1, following Nr() until null.
		/// </summary>
		private void RefreshChain(hKY a)
		{
			hKY b = a;
			
			while (true)
			{
				if (b == null)
				{
					break;
				}
				
				if (b.Nq().h() == 1) b.o();
				b = b.Nr();
			}
        }
		
		
		
	}

	
}
