/*
 * Sends JSON or XML content through the request methods of oE. Each method first sets the content
 * type on eaw through QQ, then calls v or the base i with the URL and content.
 */
using SBHTTPSClient;
using SBStrUtils;
using System;

namespace sbx240k
{

	public class ABX : oE
	{

		public ABX(object owner, object parent) : base(owner, parent) {
		}

		public override void BV() => base.BV();

		public void m(string url, string content) {
			eaw.QQ("application/json");
			this.v(url, content);
		}

		public void s(string url, string content) {
			eaw.QQ("application/json");
			// base is named explicitly because i below takes the same arguments; an unqualified
			// call would come back into this class's i.
			base.i(url, content);
		}

		public void e(string url, string content) {
			eaw.QQ("application/xml");
			this.v(url, content);
		}

		public void i(string url, string content) {
			eaw.QQ("application/xml");
			base.i(url, content);
		}

		public override fj.wB BM() => wt.p;

		public new class wt : oE.XC
		{

			internal static readonly ABX.wt p;

			public wt() {
			}

			public override System.Type Bo() => typeof(ABX);
			static wt() => p = new ABX.wt();
			public override object S(object owner, object parent) => new ABX(owner, parent);
			public override void BS() => base.BS();
			public override void Bl() => base.Bl();
		}
	}

}
