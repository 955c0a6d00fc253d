/*
 * Collects the definitions of one standard. Elements, segments, composites, codes and code lists
 * sit in hashtables keyed by each item's own identifier accessor, alongside a rule list, a
 * standard name and a version. JV sets the syntax that Jy checks, so JV must run before Jy for the
 * release handling to apply.
 */
using System;

namespace braranex
{
	sealed internal class OLb : Lz
	{
		private int syntax;
		private braranex.dk standard = new braranex.dk();
		private System.Collections.Hashtable elements = new System.Collections.Hashtable();
		private System.Collections.Hashtable segments = new System.Collections.Hashtable();
		private System.Collections.Hashtable composites = new System.Collections.Hashtable();
		private System.Collections.Hashtable codes = new System.Collections.Hashtable();
		private System.Collections.Hashtable codeLists = new System.Collections.Hashtable();
		private braranex.dk version = new braranex.dk();
		private braranex.fL rules = new braranex.fL();
		public OLb()
		{
			this.syntax = 0;
		}
		public void JK( string name) {
			this.standard.d(name);
		}
		public int Y() {
			return this.syntax;
		}
		/// <summary>
		/// The agency is upper-cased first, so "un" counts as "UN". Agencies other than "X" and
		/// "UN" leave the syntax unchanged.
		/// </summary>
		public void JV( string agency) {
			agency = agency.ToUpper();
			if (agency.Equals("X")) {
				this.syntax = 0;
			} else if (agency.Equals("UN")) {
				this.syntax = 1;
			}
		}
		public string M() {
			return this.version.h();
		}
		/// <summary>
		/// The text is split on spaces: the first part starts the version and the second is the
		/// release. Under syntax 0 the release first goes through X(0, 2) before being appended;
		/// otherwise it is appended unchanged.
		/// </summary>
		public void Jy( string text) {
			braranex.dR parts = new braranex.dR();
			braranex.dk release = new braranex.dk();
			braranex.OUy.I(text, ' ', parts);
			this.version.d(parts.c(0));
			release.d(parts.c(1));
			if (this.syntax == 0) {
				release.X(0, 2);
			}
			this.version.P(release.h());
		}
		public System.Collections.Hashtable g() {
			return this.elements;
		}
		/// <summary>
		/// Each add method uses the item's own key accessor, and the matching lookup casts the
		/// stored object back to that type.
		/// </summary>
		public void Jx( braranex.OLq element) {
			At.Y(this.elements, element.Y(), element);
		}
		public void JO( braranex.OLH segment) {
			At.Y(this.segments, segment.t(), segment);
		}
		public braranex.OLH JE( string key) {
			return (braranex.OLH) At.p(this.segments, key);
		}
		public void JH( braranex.OLs composite) {
			At.Y(this.composites, composite.S(), composite);
		}
		public braranex.OLs JD( string key) {
			return (braranex.OLs) At.p(this.composites, key);
		}
		public void JU( braranex.OLA code) {
			At.Y(this.codes, code.L(), code);
		}
		public braranex.OLA JW( string key) {
			return (braranex.OLA) At.p(this.codes, key);
		}
		public void Jr( braranex.OLd codeList) {
			At.Y(this.codeLists, codeList.d(), codeList);
		}
		public braranex.OLd Jf( string key) {
			return (braranex.OLd) At.p(this.codeLists, key);
		}
		/// <summary>
		/// Rules are only appended here; nothing in this class looks them up.
		/// </summary>
		public void Jp( braranex.OLt rule) {
			this.rules.Add(rule);
		}
	} // End class
} // End namespace
