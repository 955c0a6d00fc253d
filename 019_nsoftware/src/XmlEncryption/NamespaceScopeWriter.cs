/*
 * Keeps a stack of NamespaceScope objects, one per open element, and uses it to filter and route
 * parse events. DispatchElement pushes a scope on each start event, fills it from the current
 * attributes and advances the compiled path filters. It then passes the event to HandleElement
 * unless IsFiltered suppresses it; end events are handled before their scope is popped.
 * ResolvePrefix, ResolvePrefixFrom and ApplyNodes search the stack from the inner scopes outward.
 * matchedPath holds the path of the filter that matched and is cleared when the flagged element
 * closes.
 */
namespace XmlEncryption
{
	using System;
	using System.Windows.Forms;
	using System.Threading.Tasks;

	
	internal class NamespaceScopeWriter : XmlStreamWriter
	{
		/// <summary>
		/// 0 suppresses events while matchedPath.xu() is 0, 1 suppresses them while it is positive,
		/// and 2 never does; Reset sets 0.
		/// </summary>
		private int filterMode;
		private EntryList scopes = new EntryList();
		private EntryList filters = new EntryList();
		private ByteBuffer3 matchedPath = new ByteBuffer3();

		public NamespaceScopeWriter(object obj, object eventObj) :
			base(obj, eventObj)
		{
			// An ArchiveException from Reset is caught and ignored, so construction completes.
			try
			{
				Reset();
			}
			catch (ArchiveException)
			{
				/* Do Nothing */
			}
		}

		public string GetOutputText()
		{
			return matchedPath.xw();
		}

		/// <summary>
		/// Splits on commas and compiles one PathFilter per entry, replacing all earlier filters.
		/// </summary>
		public void SetOutputText(string NamespaceMappings)
		{
			StringList al = new StringList();
			this.D(NamespaceMappings, ",", al);
			filters.Clear();
			for (int i = 0; i < al.X(); i++)
			{
				PathFilter el = new PathFilter();
				el.Compile(al.p(i));
				filters.Add(el);
			}
		}

		public void SetMode(int WhitespaceFilter)
		{
			filterMode = WhitespaceFilter;
		}

		public int GetDepth()
		{
			return scopes.Count;
		}

		public string WriteText(string p0)
		{
			P.xF();
			if (scopes.Count > 0)
			{
				NamespaceScope ap = GetCurrentElement();
				ap.FindUsedNamespace(p0, P);
			}
			return P.xw();
		}

		/// <summary>
		/// Builds a path from the root scope down to the current one, each scope's GetCurrentName
		/// preceded by "/".
		/// </summary>
		public string FlushAsync()
		{
			P.xF();
			for (int i = 0; i < GetDepth(); i++)
			{
				NamespaceScope cp = this.GetElementAt(i);
				P.k("/");
				P.k(cp.GetCurrentName());
			}
			return P.xw();
		}

		public string ResolvePrefix(string p0, bool p1)
		{
			P.xF();
			// With p1 true the search starts at the current element; with false it starts at the
			// parent, so the current element's own declaration is ignored.
			int p = p1 ? scopes.Count - 1 : scopes.Count - 2;
			for (int i = p; i >= 0; i--)
			{
				NamespaceScope hp = (NamespaceScope)scopes[i];
				if (hp.FindNamespace(p0, P))
					return P.xw();
			}

			return P.xw();
		}

		public string ResolvePrefixFrom(string p0, int p1)
		{
			P.xF();
			for (int i = p1; i >= 0; i--)
			{
				NamespaceScope hp = (NamespaceScope)scopes[i];
				if (hp.FindNamespace(p0, P))
					return P.xw();
			}

			return P.xw();
		}

		/// <summary>
		/// Gathers mappings from the parent outward, skipping the current element.
		/// </summary>
		public void ApplyNodes(StringList p0)
		{
			for (int i = scopes.Count - 2; i >= 0; i--)
			{
				NamespaceScope hp = (NamespaceScope)scopes[i];
				hp.CopyNamespaces(p0, true);
			}
		}

		public NamespaceScope GetCurrentElement()
		{
			if (scopes.Count == 0)
				return null;
			return (NamespaceScope)ListExtensions.Q(scopes);
		}

		public NamespaceScope GetElementAt(int p0)
		{
			if (scopes.Count == 0)
				return null;
			return (NamespaceScope)scopes[p0];
		}

		public bool CheckNamespaceAttribute(string p0, string p1, string p2)
		{
			ByteBuffer3 d = new ByteBuffer3();
			ByteBuffer3 e = new ByteBuffer3();
			ByteBuffer3 f = new ByteBuffer3();
			k(p0, f, e);
			if (f.xu() > 0)
			{
				d.v("");
				d.k(f.xw());
			}
			else
			{
				d.v("");
			}
			return e.Q(p1) && this.p(this.ResolvePrefix(d.xw(), true), p2);
		}

		public override async Task ResetAsync()
		{
			await base.ResetAsync();
			filterMode = 0;
		}

		public override void Reset()
		{
			base.Reset();
			filterMode = 0;
		}

		private void CollectAttributes(StringList p0, StringList p1)
		{
			for (int i = dzu.Count, j = 0; j < i; j++)
			{
				ByteBuffer3 be = new ByteBuffer3();
				AttributeEntry from = (AttributeEntry)dzu[j];
				string prefix = from.U();
				string name = from.k();
				string value = from.v();
				be.v(prefix);
				if (be.xu() > 0)
				{
					be.k(":");
				}
				be.k(name);
				p0.e(be.xw());
				p1.e(value);
			}
		}

		private void InitializeScope(NamespaceScope p0, string p1)
		{
			StringList names = new StringList();
			StringList values = new StringList();
			p0.SetCurrentName(p1);
			this.CollectAttributes(names, values);
			for (int i = 0; i < names.X(); i++)
			{
				string name = names.p(i);
				string value = values.p(i);
				// Attributes for which Z(name, "") holds become namespace declarations on the
				// scope; every other attribute is recorded with AddUsedNamespace.
				if (this.Z(name, ""))
				{
					p0.AddNamespace(name, value);
				}
				else
				{
					p0.AddUsedNamespace(name, value);
				}
			}
		}

		/// <summary>
		/// Every filter is advanced with the parent scope and the new one, even while a match is
		/// active. A new match is taken only when matchedPath.xu() is 0, and the first accepting
		/// filter wins, so matches nested inside a matched subtree are not recorded.
		/// </summary>
		private bool UpdateFilters(NamespaceScope p0)
		{
			for (int i = 0; i < filters.Count; i++)
			{
				NamespaceScope hp = (scopes.Count >= 2) ? (NamespaceScope)scopes[scopes.Count - 2] : (null);
				PathFilter ei = (PathFilter)filters[i];
				ei.Advance(hp, p0);
			}
			if (matchedPath.xu() > 0)
				return false;

			for(int i = 0; i < filters.Count; ++i)
			{
				PathFilter ei = (PathFilter)filters[i];
				if(ei.Accepts(p0))
				{
					matchedPath.v(ei.GetPath());
					return true;
				}
			}

			return false;
		}

		private bool IsFiltered()
		{
			if (filters.Count > 0)
			{
				switch (filterMode)
				{
					case 2:
						return false;
					case 1:
						return matchedPath.xu() > 0;
					case 0:
						return matchedPath.xu() == 0;
					default:
						return false;

				}
			}
			return false;
		}

		protected internal override void DispatchElement(int ExtraInfo, string Data, string Prefix, string URI, string Type)
		{
			// The scope is pushed before filtering, so UpdateFilters finds the parent at
			// scopes[Count - 2] and the depth includes the new element even when its event is
			// filtered.
			if (ExtraInfo == 1)
			{
				NamespaceScope bp = new NamespaceScope();
				scopes.Add(bp);
				NamespaceScope ap = GetCurrentElement();
				InitializeScope(ap, URI);
				if (UpdateFilters(ap))
				{
					ap.SetFlagged(true);
				}
				if (!IsFiltered())
				{
					HandleElement(ExtraInfo, Data, Prefix, URI, Type);
				}
			}
			else if (ExtraInfo == 2)
			{
				// The end event is handled while its scope is still on the stack. matchedPath is
				// cleared only when the element that started the match closes.
				if (!IsFiltered())
				{
					HandleElement(ExtraInfo, Data, Prefix, URI, Type);
				}
				NamespaceScope bp = GetCurrentElement();
				if (bp.IsFlagged())
				{
					matchedPath.xF();
				}
				scopes.RemoveAt(scopes.Count - 1);
			}
			else
			{
				if (!IsFiltered())
				{
					HandleElement(ExtraInfo, Data, Prefix, URI, Type);
				}
			}
		}
	}
}
