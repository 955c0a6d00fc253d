/*
 * Feeds XML text to the dFV parser one character at a time for a dFP client, also handing each
 * character to cache.CL. A depth counter tracks nesting. At depth 0 the root must be a stream
 * element in the streams namespace, and the cached text goes to DN. When a depth-1 child closes,
 * the text goes to Dp or DB, and the closing root's text goes to Dy. TakeCachedText reads
 * cache.Y() and then calls cache.Y(0) before each hand-off.
 */
#pragma warning disable      
namespace ipw240P {
using System;
using System.Threading.Tasks;

internal sealed class dFW : dFV {

		private dFP myClient = null;
		private volatile System.Int32 depth = 0;
		private dSr cache = null;

		public dFW(dFP pIMClient, System.Object pSync) : base(null, pSync) {
			fs(false);
			myClient = pIMClient;
			// Without a client no cache is made, and the element callbacks do nothing beyond base
			// parsing.
			if(pIMClient != null) {
				cache = new dSr();
			}
		}

		public override async Task pI(System.String pPart)
		{
			if(pPart == null || pPart.Length == 0) return;
			for (int i = 0; i < pPart.Length; i++)
			{
				if (cache != null) {
					cache.CL(pPart[i]);
				}
				// Before each character, a client whose NC() is false stops the feed: T(null) is
				// called and the rest of pPart is dropped.
				if (myClient != null && !myClient.NC())
				{
					T(null);
					return;
				}
				try
				{
					await base.pI(dxa.t(pPart, i, i + 1));
				} catch (Exception ex) {
					// A parse error while NC() is false ends through T(null) on both the parser
					// and the client. Otherwise the exception is rethrown wrapped in dxQ.
					if (myClient != null && !myClient.NC()) {
						T(null);
						myClient.T(null);
						return;
					}
					throw new dxQ(ex);
				}
				l();
			}
		}

		public override void pK(System.String pPart)
		{
			if(pPart == null || pPart.Length == 0) return;
			for (int i = 0; i < pPart.Length; i++)
			{
				if (cache != null) {
					cache.CL(pPart[i]);
				}
				if (myClient != null && !myClient.NC())
				{
					T(null);
					return;
				}
				try
				{
					base.pK(dxa.t(pPart, i, i + 1));
				} catch (Exception ex) {
					if (myClient != null && !myClient.NC()) {
						T(null);
						myClient.T(null);
						return;
					}
					throw new dxQ(ex);
				}
				l();
			}
		}
				
		public override void pL()
		{
			lock (bgm)
			{
				// Zeroing depth means the next element is again checked as the root stream tag.
				depth = 0;
				if (cache != null) {
					cache.Y(0);
				}
				base.pL();
			}
		}


		public override async Task pZ()
		{
			lock (bgm)
			{
				depth = 0;
				if (cache != null) {
					cache.Y(0);
				}
				base.pL();
			}
		}

		private System.String TakeCachedText() {
			System.String sTemp = cache.Y();
			cache.Y(0);
			return sTemp;
		}

		public override void jj(System.String sNamespace, System.String sName,
			System.String sQName, System.Boolean bIsEmpty)
		{
			if (myClient != null)
			{
				// Depth 0 means this is the root; a root other than stream in the streams
				// namespace goes to T as error 603.
				if (depth == 0)
				{
					if (!dxa.sF(sName, "stream") || !dxa.sF(sNamespace, "http://etherx.jabber.org/streams"))
					{
						System.String excStr = "XML data is invalid: expected \"stream\" open tag but found \"" + sName + "\".";
						T(new dxQ(603, excStr));
					}
					myClient.DN(TakeCachedText());
				}
				depth++;
			}
		}

		public override async Task jM(System.String sNamespace, System.String sName,
			System.String sQName, System.Boolean bIsEmpty)
		{
			if (myClient != null)
			{
				if (depth == 0)
				{
					if (!dxa.sF(sName, "stream") || !dxa.sF(sNamespace, "http://etherx.jabber.org/streams"))
					{
						System.String excStr = "XML data is invalid: expected \"stream\" open tag but found \"" + sName + "\".";
						T(new dxQ(603, excStr));
					}
					myClient.DN(TakeCachedText());
				}
				depth++;
			}
		}

		public override void jN(System.String sNamespace, System.String sName,
			System.String sQName, System.Boolean bIsEmpty) {
			if (myClient != null) {
				// Depth is decremented first. A result of 0 means the root closed and the text
				// goes to Dy; 1 means a top-level child closed and its text goes to Dp.
				depth--;
				if (depth == 0) {
					if (!dxa.sF(sName, "stream") || !dxa.sF(sNamespace, "http://etherx.jabber.org/streams")) {
						System.String excStr = "XML data is invalid: expected \"stream\" close tag but found \"" + sName + "\".";
						T(new dxQ(603, excStr));
						if (lwj && dxa.sF(sName, "stream:stream")) {
							T(null);
						}
					}
					myClient.Dy(TakeCachedText());
				} else if (depth == 1) {
					myClient.Dp(TakeCachedText());
				}
			}
		}

		public override async Task jy(System.String sNamespace, System.String sName,
			System.String sQName, System.Boolean bIsEmpty) {
			if (myClient != null) {
				depth--;
				if (depth == 0) {
					if (!dxa.sF(sName, "stream") || !dxa.sF(sNamespace, "http://etherx.jabber.org/streams")) {
						System.String excStr = "XML data is invalid: expected \"stream\" close tag but found \"" + sName + "\".";
						T(new dxQ(603, excStr));
						if (lwj && dxa.sF(sName, "stream:stream")) {
							T(null);
						}
					}
					myClient.Dy(TakeCachedText());
				} else if (depth == 1) {
					await myClient.DB(TakeCachedText());
				}
			}
		}
}
}
