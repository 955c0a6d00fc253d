/*
 * Transaction-set definition node that stores a spec name, version and document type, and builds a
 * "ts" element carrying them for Jq and g. M resolves a slash-separated path through FindNode and
 * returns the match only when its R() equals 1.
 */
using InEDI;
using braranex;

namespace braranex
{
	internal sealed class OdU : ONz
	{
		private dk specName = new dk();

		private dk version = new dk();

		private dk docType = new dk();

		public OdU()
		{
			this.Q(0);
		}

		/// <summary>
		/// Appends version, a hyphen and document type; for example, version 4010 and type 850 give
		/// "4010-850".
		/// </summary>
		public void X(dk text)
		{
			text.P(this.version.h());
			text.Q('-');
			text.P(this.docType.h());
		}

		public string o()
		{
			return this.docType.h();
		}

		public void w(string value)
		{
			this.docType.d(value);
		}

		public string I()
		{
			return this.specName.h();
		}

		public void k(string value)
		{
			this.specName.d(value);
		}

		public string F()
		{
			return this.version.h();
		}

		public void b(string value)
		{
			this.version.d(value);
		}

		public OdO M(string path)
		{
			dk remaining = new dk();
			remaining.d(path);
			ONz node = OdU.FindNode(this, remaining);
			// A node whose R() is not 1 gives null even when the path matches.
			if (node != null && node.R() == 1)
			{
				return (OdO)node;
			}
			return null;
		}

		public Mb g()
		{
			// Wraps the element from Jq in a new Mb with dU set to true.
			Mb result = new Mb(null, new object());
			result.dU(true);
			result.T = this.Jq();
			return result;
		}

		public override Mg Jq()
		{
			fL attributes = new fL();
			attributes.Add((object)OkC.h("name", this.t()));
			attributes.Add((object)OkC.h("docType", o()));
			attributes.Add((object)OkC.h("specName", I()));
			attributes.Add((object)OkC.h("version", F()));
			Mg element = OkC.o("ts", attributes, "");
			this.RW(element);
			return element;
		}

		/// <summary>
		/// Consumes the path one name at a time. For "/LOOP/N1", the leading slash is dropped,
		/// "LOOP" is matched among the parent's children, "N1" remains, and the search recurses
		/// into that child. Children are matched by t() first and only then by JN(). An empty
		/// remainder returns the current node, and a miss at any level returns null.
		/// </summary>
		private static ONz FindNode(ONz parent, dk path)
		{
			if (path.S("/"))
			{
				path.eV(1);
			}
			dk name = new dk();
			name.ee(path);
			int slash = path.u('/');
			if (slash > 0)
			{
				name.X(0, slash);
				path.L(slash + 1);
			}
			else
			{
				path.w();
			}
			ONz node = null;
			for (int i = 0; i < parent.n(); i++)
			{
				node = parent.RQ(i);
				if (name.R(node.t()))
				{
					break;
				}
				node = null;
			}
			if (node == null)
			{
				for (int i = 0; i < parent.n(); i++)
				{
					node = parent.RQ(i);
					if (name.R(node.JN()))
					{
						break;
					}
					node = null;
				}
			}
			if (node == null)
			{
				return null;
			}
			if (path.Q() <= 0)
			{
				return node;
			}
			return OdU.FindNode(node, path);
		}
	}
}
