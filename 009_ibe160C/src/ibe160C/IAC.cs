/*
 * Filters parse events for a derived reader. Each element start pushes a new IAA entry onto
 * StateStack and records the element's local name and its namespace declarations on it. The entry
 * is then tested against the filters set by FilterAdd. The first filter that matches stores its
 * path text in allXPaths and marks the entry with q(true); when that entry's end event arrives and
 * par.m() holds, allXPaths.C() is called. Whether allXPaths.w() is positive or zero then decides,
 * together with fireFilteredEvents, whether each event reaches sink. The getStack methods gather
 * text from the stacked entries into the inherited StackContent buffer.
 */
namespace ibe160C 
{
	internal class IAC : IAJ
	{
		/// <summary>
		/// Chooses which events filteredON drops: 0 (set by Ok) drops events while no matched path
		/// is held, 1 drops them while one is held, and 2 drops none.
		/// </summary>
		private int fireFilteredEvents;
		private CI StateStack = new CI();
		private CI Filters = new CI();
		/// <summary>
		/// Holds the text of the filter path that matched; its w() being positive is how filtered
		/// and filteredON tell that events lie inside a match.
		/// </summary>
		private ut allXPaths = new ut();

		/// <summary>
		/// Ok is virtual, so the IAJ constructor has already run this override once; this second
		/// call runs it again, and any PA it throws is swallowed.
		/// </summary>
		public IAC(object p, object pForm) : base(p, pForm) {
            try {
                this.Ok();
            } catch (PA) {
            }
        }

        /// <summary>
        /// Replaces the current filter list rather than adding to it. Each comma-separated token
        /// becomes its own IAE through NoteXPath.
        /// </summary>
        public void FilterAdd(string Filters)
		{
			uS flist = new uS();
			this.TokenizeList(Filters, ",", flist);

			this.Filters.Clear();
			for (int i = 0; i < flist.T(); i++)
			{
				IAE nf = new IAE();
				nf.NoteXPath(flist.P(i));
				this.Filters.Add(nf);
			}
		}

		public int getStackSize()
		{
			return this.StateStack.j();
		}
		
		public string getStackContentF (string str) {
			this.StackContent.C();
			if (this.StateStack.j() > 0) {
				IAA ed = top();
				ed.q (str, this.StackContent);
			}
			return this.StackContent.x();
		}

		/// <summary>
		/// Walks from the top entry (withRoot true), or from the one beneath it, down to index 0,
		/// and stops at the first entry whose C reports true. With 3 entries and withRoot false the
		/// walk starts at index 1. On an empty stack the start index is below 0, so only the
		/// cleared buffer is returned.
		/// </summary>
		public string getStackContent (string str, bool withRoot) {
			this.StackContent.C();

			int startIndex = withRoot ? this.StateStack.j()-1 : this.StateStack.j()-2;
			
			for (int i = startIndex; i >= 0; i--) {
				IAA ed = (IAA) this.StateStack.T(i);
				if (ed.C(str, this.StackContent)) return this.StackContent.x();
			}
			
			return (this.StackContent.x());
		}

		/// <summary>
		/// depth is used as the first index with no bounds check, so it must be below
		/// getStackSize().
		/// </summary>
		public string getStackContentFrom(string str, int depth) {
			this.StackContent.C();

			for (int i=depth; i>=0; i--) {
				IAA ed = (IAA) this.StateStack.T(i);
				if (ed.C(str, this.StackContent)) return this.StackContent.x();
			}
			return (this.StackContent.x());
		}

		public void getStackLocNames(uS names)
		{
			for (int i=this.StateStack.j()-2; i>=0; i--) {
				IAA ed = (IAA) this.StateStack.T(i);
				ed.r(names, true);
			}
		}

		public IAA top()
		{
			if (this.StateStack.j() == 0) return null;
			return (IAA) this.StateStack.r();
		}

		public IAA get(int i)
		{
			// Only the empty stack is checked; i must already be a valid index.
			if (this.StateStack.j() == 0) return null;
			return (IAA) this.StateStack.T(i);
		}

		public override void Ok() {
			base.Ok();
			this.fireFilteredEvents = 0;
		}

		private void collectNamespaces (uS prefixes, uS uris) {
			int count = this.bap.j();
			for (int i = 0; i < count; i++) {
				ut qualified = new ut();
				qx decl = (qx) this.bap.T(i);
				string prefix = decl.r();
				string local = decl.v();
				string uri = decl.G();
				qualified.H(prefix);
				if (qualified.w() > 0) {
					qualified.T(":");
				}
				qualified.T(local);
				prefixes.e(qualified.x());
				uris.e(uri);
			}
		}

        private void writeNameSpaces (IAA par, string str) {
            uS prefix = new uS ();
			uS uri    = new uS ();

			par.F(str);
			
			collectNamespaces (prefix, uri);

			for (int i=0;i<prefix.T();i++) {
				string prf = prefix.P(i);
				string urii = uri.P(i);
				
				if (equals(prf, ""))
				{
					par.P (prf, urii);
				} else {
					par.m (prf, urii);
				}
			}
		}

		/// <summary>
		/// Every filter's OctetStreamPop runs first, given the parent entry (the one second from
		/// the top, or null for the first element). This lets path-tracking filters follow the new
		/// element even when the evaluation below is skipped or stops early.
		/// </summary>
		private bool filtered(IAA par) {
			for (int i=0; i<this.Filters.j(); i++) {
				IAA parentTemp = this.StateStack.j()<2? null : (IAA) this.StateStack.T(this.StateStack.j()-2);
				IAE aFilter = (IAE) this.Filters.T(i);
				aFilter.OctetStreamPop (parentTemp, par);
			}

			// While a matched path is held, descendants are not tested again, so only the
			// outermost match is recorded.
			if (this.allXPaths.w() > 0) return false;
				
			for (int i=0; i<this.Filters.j(); i++) {
                IAE aFilter = (IAE)this.Filters.T(i);
                
                if (aFilter.XPathEvaluate(par))
                {
                    this.allXPaths.H(aFilter.GetNormalized());
                    return true;
                }
            }
            return false;
		}

		private bool filteredON() {
			// With no filters, no event is ever dropped.
			if (this.Filters.j() > 0) {
				switch (this.fireFilteredEvents) {
				case 2:
					return false;
				case 1:
					return this.allXPaths.w()>0;
				case 0:
					return this.allXPaths.w()==0;
				}
			}
			return false;
		}

		
		protected internal override void captureData(int eventType, string text, string name, string localName, string qname)
		{
			if (eventType == 1)
			{
				// start of an element
				IAA par = new IAA();
				this.StateStack.Add(par);
                
                IAA pare = top();
				// Runs before filtered so the entry already carries its name and namespaces when
				// the filters test it.
				writeNameSpaces (pare, localName);

				// ---- Will test if the element matches a filter
				if (filtered(pare))
				{
					pare.q(true);
				}

				// ---- Will test if Event SHOULD be ignored
				if (!this.filteredON())
				{
					// filtered has already run, so a matched element's own start tag counts as
					// inside the match. In mode 0 a filter matching <a> lets the <a> start event
					// through.
					this.sink(eventType, text, name, localName, qname);
				}
			}
			else if (eventType == 2)
			{
				// end of an element
				// ---- Will test if Event SHOULD be ignored
				if (!this.filteredON())
				{
					// sink runs before allXPaths.C(), so the matched element's end tag gets the
					// same decision as its start tag. In mode 0 the </a> still passes, and the
					// events after it are dropped again.
					this.sink(eventType, text, name, localName, qname);
				}

				IAA par = top();
				if (par.m())
				{
					allXPaths.C();
				}
				this.StateStack.y(this.StateStack.j() - 1);
			}
			else
			{
				// ---- Will test if Event SHOULD be ignored
				if (!this.filteredON())
				{
					this.sink(eventType, text, name, localName, qname);
				}
			}
		}
	}
}
