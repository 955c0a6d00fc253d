/*
 * Describes one service entry: a kind, a binding index, a location, an index, a priority and an
 * extra string, optionally backed by a TElSAMLEndpoint. Once an endpoint is attached with e, the
 * binding, priority, index and location accessors read and write the endpoint instead of the local
 * fields. The binding is converted between an index and a flag through JPl. The kind and the extra
 * string always stay in local fields, and the SpecialName methods only forward to these accessors.
 */
using SBBaseClasses;
using SBConstants;
using SBHashFunction;
using SBHTTPSCommon;
using SBMessages;
using SBSAMLCommon;
using SBSAMLCore;
using SBSAMLHTTPClient;
using SBSAMLHTTPReceiver;
using SBSAMLIdentityProvider;
using SBSAMLLogger;
using SBSAMLMain;
using SBSAMLMetadata;
using SBSAMLServiceProvider;
using SBSAMLSettings;
using SBSAMLStrings;
using SBSAMLUtils;
using SBXMLDefs;
using SBXMLSAMLBind;
using SBXMLSAMLCore;
using SBXMLSAMLMetadata;
using SBStringUtils;
using SBBufferUtils;
using SBUtils;

namespace velsaNo
{
	public class JNJ : aw
	{
		/// <summary>
		/// Binding as an index from 0 to 5, used only while no endpoint is attached; JPl.P maps it
		/// to a single flag.
		/// </summary>
		protected internal int ghf;

		/// <summary>
		/// Local index value, -1 after uO; used only while ghg is null.
		/// </summary>
		protected internal int f;

		/// <summary>
		/// Local priority, -1 after uO; JPX.R(int,int) compares priorities through uH when it picks
		/// the best service of a kind.
		/// </summary>
		protected internal int Q;

		protected internal string L;

		/// <summary>
		/// Service kind; JPX.R(int,int) matches entries on this value, and it never moves to the
		/// endpoint.
		/// </summary>
		protected internal int n;

		protected internal string O;

		/// <summary>
		/// Attached endpoint; while it is set it holds binding, priority, index and location, and
		/// the matching local fields are left untouched.
		/// </summary>
		protected internal SBXMLSAMLMetadata.TElSAMLEndpoint ghg;

		public override aw xV()
		{
			JNJ result = new JNJ();
			return result;
		}

		/// <summary>
		/// Copies every field from another JNJ; aT.c is called first when the source is of another
		/// type, and the casts below assume a JNJ.
		/// </summary>
		public override void ES(aw source)
		{
			if (!(source is JNJ))
			{
				aT.c();
			}
			ghf = (source as JNJ).ghf;
			f = (source as JNJ).f;
			Q = (source as JNJ).Q;
			L = (source as JNJ).L;
			n = (source as JNJ).n;
			O = (source as JNJ).O;
			// Only the reference is assigned, so after ES both objects read and write the same
			// endpoint.
			ghg = (source as JNJ).ghg;
		}

		/// <summary>
		/// Restores defaults: binding index 3 (JPl.P turns it into flag 8), index and priority -1,
		/// kind 0, empty strings and no endpoint; the constructor relies on this.
		/// </summary>
		public void uO()
		{
			ghf = 3;
			f = -1;
			L = "";
			Q = -1;
			n = 0;
			O = "";
			ghg = null;
		}

		/// <summary>
		/// Attaching an endpoint does not copy the local values into it; from now on the endpoint's
		/// own values are reported.
		/// </summary>
		public void e(SBXMLSAMLMetadata.TElSAMLEndpoint endpoint)
		{
			ghg = endpoint;
		}

		/// <summary>
		/// With an endpoint, its Binding flag is turned back into an index by JPl.f, e.g. flag 16
		/// gives 4; without one, ghf is returned as stored.
		/// </summary>
		public int uA()
		{
			if (ghg != null)
			{
				return JPl.f(ghg.Binding);
			}
			return ghf;
		}

		public int uV()
		{
			if (ghg != null)
			{
				return ghg.Priority;
			}
			return Q;
		}

		public int uC()
		{
			if (ghg != null)
			{
				return ghg._Index;
			}
			return f;
		}

		public string uy()
		{
			if (ghg != null)
			{
				return ghg.Location;
			}
			return L;
		}

		public int ug()
		{
			return n;
		}

		public string um()
		{
			return O;
		}

		/// <summary>
		/// Mirror of uA: with an endpoint the index is stored as a flag through JPl.P, e.g. 4
		/// becomes 16, and a value outside 0 to 5 reaches the invalid-binding branch of JPl.P.
		/// </summary>
		public void o(int value)
		{
			if (ghg != null)
			{
				ghg.Binding = JPl.P(value);
			}
			else
			{
				ghf = value;
			}
		}

		public void I(int value)
		{
			if (ghg != null)
			{
				ghg.Priority = value;
			}
			else
			{
				Q = value;
			}
		}

		public void j(int value)
		{
			if (ghg != null)
			{
				ghg._Index = value;
			}
			else
			{
				f = value;
			}
		}

		public void q(string value)
		{
			if (ghg != null)
			{
				ghg.Location = value;
			}
			else
			{
				L = value;
			}
		}

		public void h(int value)
		{
			n = value;
		}

		public void M(string value)
		{
			O = value;
		}

		/// <summary>
		/// Every new JNJ starts from the uO defaults, so a service that is never configured has
		/// priority -1 and index -1.
		/// </summary>
		public JNJ()
		{
			JNJ self = this;
			self.uO();
		}

		public override void xC()
		{
			base.xC();
		}

		/// <summary>
		/// The SpecialName pairs below only forward: uN and G to binding, uT and a to index, uH and
		/// X to priority, ud and R to location, uS and w to kind, up and b to the extra string.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public int uN()
		{
			JNJ self = this;
			return self.uA();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void G(int value)
		{
			JNJ self = this;
			self.o(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int uT()
		{
			JNJ self = this;
			return self.uC();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void a(int value)
		{
			JNJ self = this;
			self.j(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int uH()
		{
			JNJ self = this;
			return self.uV();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void X(int value)
		{
			JNJ self = this;
			self.I(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string ud()
		{
			JNJ self = this;
			return self.uy();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void R(string value)
		{
			JNJ self = this;
			self.q(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int uS()
		{
			JNJ self = this;
			return self.ug();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void w(int value)
		{
			JNJ self = this;
			self.h(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string up()
		{
			JNJ self = this;
			return self.um();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void b(string value)
		{
			JNJ self = this;
			self.M(value);
		}
	}
}
