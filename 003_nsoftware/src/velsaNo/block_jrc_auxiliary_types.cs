using System;


using velsaNo;

namespace velsaNo
{
public class Jrc
    :
	aw
{
    protected string S;

    protected string V;

    public override aw xV()
	{
		return new Jrc();
	}

    public void L()
	{
		S = "";
		V = "";
	}

    public override void ES(aw _p)
	{
	    if (!(_p is Jrc))
			aT.c();

		// Reads through the public accessors of the source rather than its fields, so both values
		// come from Y and b.
		S = ((Jrc)_p).Y();
		V = ((Jrc)_p).b();
	}

    public void D(velsaNo.SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement _q)
	{
	    if (!(_q is velsaNo.SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement))
			aT.c();

		S = "";
		V = _q.Resource;

		// Builds the same text that c parses back: one "Namespace=...;Value=..." line per action,
		// joined by CRLF with no trailing break. Zero actions give an empty S.
		for (var _rt = 0; _rt <= _q.ActionCount - 1; _rt++)
		{
			var _st = _q[_rt];
			S += "Namespace=" + _st._Namespace + ";Value=" + _st.Value;
			if (_rt < _q.ActionCount - 1)
				S += "\r\n";
		}
	}

    public void c(velsaNo.SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement _q)
	{
		_q.Resource = V;

		var _pr = JPl.R(S);

		// Existing actions are dropped first, so the query ends up holding exactly the actions
		// listed in S rather than those plus earlier ones.
		_q.ClearActions();

		// Each line from S becomes one action; a missing or empty S leaves the query with no
		// actions, since ClearActions already ran.
		for (var _rt = 0; _rt <= ((_pr == null) ? 0 : _pr.Length) - 1; _rt++)
		{
			var _kr = _q.AddAction();
			try
			{
				// A line must split into exactly two pieces on ';', e.g.
				// "Namespace=urn:x;Value=Read" gives "Namespace=urn:x" and "Value=Read"; any other
				// count is rejected.
				var _mr = aT.H(_pr[_rt], ';', true);
				if (((_mr == null) ? 0 : _mr.Length) != 2)
					throw new aY(1048580, "Invalid value");

				string[] _or = aT.H(_mr[0], '=', true);
				if (((_or == null) ? 0 : _or.Length) != 2)
					throw new aY(1048580, "Invalid value");

				// Key matching ignores case, so "NAMESPACE" and "namespace" both work. Either key
				// may come first, and if the same key appears twice the second piece overwrites
				// the first.
				if (SBStrUtils.__Global.StringEquals("namespace", SBStrUtils.__Global.StringToLower(_or[0])))
					_q[_kr]._Namespace = _or[1];
				else
				{
					if (SBStrUtils.__Global.StringEquals("value", SBStrUtils.__Global.StringToLower(_or[0])))
						_q[_kr].Value = _or[1];
					else
						throw new aY(1048580, "Invalid value");
				}

				_or = aT.H(_mr[1], '=', true);
				if (((_or == null) ? 0 : _or.Length) != 2)
					throw new aY(1048580, "Invalid value");

				if (SBStrUtils.__Global.StringEquals("namespace", SBStrUtils.__Global.StringToLower(_or[0])))
					_q[_kr]._Namespace = _or[1];
				else
				{
					if (SBStrUtils.__Global.StringEquals("value", SBStrUtils.__Global.StringToLower(_or[0])))
						_q[_kr].Value = _or[1];
					else
						throw new aY(1048580, "Invalid value");
				}
			}
			catch (Exception)
			{
				_q.RemoveAction(_kr);
				throw;
			}
		}
	}

    public string q()
	{
		return S;
	}

    public void G(string _ni)
	{
		S = _ni;
	}

    public string I()
	{
		return V;
	}

    public void U(string _ni)
	{
		V = _ni;
	}

    public Jrc()
	{
		var _qt = this;
		_qt.L();
	}

    public override void xC()
	{
		base.xC();
	}

    /// <summary>
    /// Actions for authorization request
    /// Each action should be represented as a pair of semicolon-separated key=value pieces, each action on a new line.
    /// Currently the following keys are recognized:
    /// * NAMESPACE: namespace URI for action; for example, it may identify the urn:oasis:names:tc:SAML:1.0:action:rwedc-negation specification.
    /// * VALUE: action value
    /// </summary>
    public string Y()
	{
		var _qt = this;
		return _qt.q();
	}

    /// <summary>
    /// Resource for authorization request
    /// Can be either URL, file, etc.
    /// </summary>
    public string b()
	{
		var _qt = this;
		return _qt.I();
	}
}
/// <summary>
/// SAML Logout Request other configuration item
/// </summary>
public class JrT
    :
	aw
{
    protected JrN y;

    protected string p;

    protected string l;

    protected string fyy;

    public override aw xV()
	{
		return new JrT();
	}

    public void U()
	{
		y.f();
		p = "";
		l = "";
		fyy = "";
	}

    public override void ES(aw _p)
	{
	    if (!(_p is JrT))
			aT.c();

		// y is copied into this holder's own JrN instead of sharing the source's reference, so
		// later edits to one holder do not show in the other.
		y.ES((aw)((JrT)_p).y);
		p = ((JrT)_p).P();
		l = ((JrT)_p).w();
		fyy = ((JrT)_p).c();
	}

    public void f(velsaNo.SBXMLSAMLProtocol.TElSAMLLogoutRequestElement _q, velsaNo.SBXMLSAMLCore.TElSAMLSecurityHandler _th)
	{
	    if (!(_q is velsaNo.SBXMLSAMLProtocol.TElSAMLLogoutRequestElement))
			aT.c();

		// The name identifier is read through the security handler, so the same handler should be
		// passed when writing it back in s.
		y.K(_q.NameID, _th);

		p = "";
		l = _q.Reason;
		fyy = aT.U(_q.NotOnOrAfter);

		// Session indexes are joined with CRLF and no trailing break, the same shape that JPl.R
		// splits in s.
		for (var _rt = 0; _rt <= _q.SessionIndexes.Count - 1; _rt++)
		{
			p += _q.SessionIndexes[_rt];
			if (_rt != _q.SessionIndexes.Count - 1)
				p += "\r\n";
		}
	}

    public void s(velsaNo.SBXMLSAMLProtocol.TElSAMLLogoutRequestElement _q, velsaNo.SBXMLSAMLCore.TElSAMLSecurityHandler _th)
	{
	    // The name identifier is written only when y reports something to write (M false). A
	    // NameID element is created only if the request has none, so an existing one is filled in
	    // place.
	    if (!y.M())
		{
		    if (_q.NameID == null)
			_q.NameID = new velsaNo.SBXMLSAMLCore.TElSAMLNameIDElement();

			y.q(_q.NameID, _th);
		}

		_q.Reason = l;
		// An empty fyy means the NotOnOrAfter value is left out, as the accessor comment states;
		// aT.e turns the text back into the request's time value.
		_q.NotOnOrAfter = aT.e(fyy);

		var _pr = JPl.R(p);

		// Session indexes are replaced, not merged, so the request ends up with exactly the lines
		// in p.
		_q.SessionIndexes.Clear();

		for (var _rt = 0; _rt <= ((_pr == null) ? 0 : _pr.Length) - 1; _rt++)
			_q.SessionIndexes.Add(_pr[_rt]);
	}

    public string f()
	{
		return y.ToString();
	}

    public void R(string _ni)
	{
		JMM.HG.L().U(_ni, y);
	}

    public string e()
	{
		return p;
	}

    public void Y(string _ni)
	{
		p = _ni;
	}

    public string s()
	{
		return l;
	}

    public void L(string _ni)
	{
		l = _ni;
	}

    public string M()
	{
		return fyy;
	}

    public void P(string _ni)
	{
		fyy = _ni;
	}

    public JrT()
	{
		var _qt = this;
		// y has to exist before U runs, because U resets it through y.f().
		y = new JrN();
		_qt.U();
	}

    public override void xC()
	{
		// aT.j takes an object by ref, so y goes through a local and is assigned back after the
		// call.
		object _xi = y;
		aT.j(ref _xi);
		y = (JrN)_xi;
		base.xC();
	}

    /// <summary>
    /// List of session indexes, each on a new line
    /// </summary>
    public string P()
	{
		var _qt = this;
		return _qt.e();
	}

    /// <summary>
    /// Reason code to include
    /// </summary>
    public string w()
	{
		var _qt = this;
		return _qt.s();
	}

    /// <summary>
    /// Not on or after; empty value means do not include.
    /// </summary>
    public string c()
	{
		var _qt = this;
		return _qt.M();
	}
}
/// <summary>
/// SAML Assertion other configuration item
/// </summary>
public class Jrq
    :
	aw
{
    protected string fyz;

    protected string O;

    protected int fza;

    protected string fzb;

    protected string x;

    protected string E;

    protected string T;

    protected bool C;

    protected bool fzc;

    protected bool fzd;

    protected int fze;

    protected int fzf;

    public override aw xV()
	{
		return new Jrq();
	}

    public override void ES(aw _p)
	{
		if (!(_p is Jrq))
			aT.c();

		fyz = ((Jrq)_p).KK();
		O = ((Jrq)_p).KB();
		fza = ((Jrq)_p).KL();
		fzb = ((Jrq)_p).KO();
		x = ((Jrq)_p).Ki();
		E = ((Jrq)_p).Kr();
		T = ((Jrq)_p).Ka();
		C = ((Jrq)_p).Kc();
		fzc = ((Jrq)_p).KS();
		fzd = ((Jrq)_p).KX();
		// The values are copied through the public accessors. fze comes from Kf, which is the
		// assertion version.
		fze = ((Jrq)_p).Kf();
		fzf = ((Jrq)_p).z();
	}

	/// <summary>
	/// This reset leaves O, fza, fzc and fzd unchanged, unlike the constructor. fzf goes back to 1
	/// and fze to 0, matching the constructor defaults.
	/// </summary>
	public void K()
	{
		fyz = "";
		x = "";
		fzb = "";
		E = "";
		T = "";
		C = false;
		fze = 0;
		fzf = 1;
	}

	public string L()
	{
		return fyz;
	}

	public void L(string _ni)
	{
		fyz = _ni;
	}

	public string a()
	{
		return O;
	}

	public void P(string _ni)
	{
		O = _ni;
	}

	public int c()
	{
		return fza;
	}

	public void f(int _ni)
	{
		fza = _ni;
	}

	public string X()
	{
		return fzb;
	}

	public void n(string _ni)
	{
		fzb = _ni;
	}

	public string f()
	{
		return x;
	}

	public void D(string _ni)
	{
		x = _ni;
	}

	public string e()
	{
		return E;
	}

	public void Y(string _ni)
	{
		E = _ni;
	}

	public string j()
	{
		return T;
	}

	public void c(string _ni)
	{
		T = _ni;
	}

	public bool D()
	{
		return C;
	}

	public void b(bool _ni)
	{
		C = _ni;
	}

	public bool v()
	{
		return fzd;
	}

	public void G(bool _ni)
	{
		fzd = _ni;
	}

	public bool w()
	{
		return fzc;
	}

	public void R(bool _ni)
	{
		fzc = _ni;
	}

	public int z()
	{
		return fzf;
	}

	public void K(int _ni)
	{
		fzf = _ni;
	}

	public int Ky()
	{
		return fze;
	}

	public void a(int _ni)
	{
		fze = _ni;
	}

	public Jrq()
	{
		fyz = "";
		O = "";
		fzb = "";
		x = "";
		E = "";
		T = "";
		C = false;
		fzc = false;
		fzd = false;
		fze = 0;
		fzf = 1;
	}

	public override void xC()
	{
		base.xC();
	}

	/// <summary>
	/// SAML 2.0: the NameID format to use
	/// </summary>
	public string KK()
	{
		var _qt = this;
		return _qt.L();
	}

	/// <summary>
	/// SAML 2.0: the NameID format to use
	/// </summary>
	public void s(string _ni)
	{
		var _qt = this;
		_qt.L(_ni);
	}

	public string KB()
	{
		var _qt = this;
		return _qt.a();
	}

	public int KL()
	{
		var _qt = this;
		return _qt.c();
	}

	/// <summary>
	/// SAML 2.0: the name of the recipient. By default, no recipient is set.
	/// </summary>
	public string KO()
	{
		var _qt = this;
		return _qt.X();
	}

	/// <summary>
	/// SAML 2.0: the name of the recipient. By default, no recipient is set.
	/// </summary>
	public void q(string _ni)
	{
		var _qt = this;
		_qt.n(_ni);
	}

	/// <summary>
	/// Assertion in string form
	/// </summary>
	public string Ki()
	{
		var _qt = this;
		return _qt.f();
	}

	/// <summary>
	/// Assertion in string form
	/// </summary>
	public void v(string _ni)
	{
		var _qt = this;
		_qt.D(_ni);
	}

	/// <summary>
	/// Assertion attributes in string form, formatted as "Attribute: Value" strings, where each pair is on new line
	/// </summary>
	public string Kr()
	{
		var _qt = this;
		return _qt.e();
	}

	/// <summary>
	/// Assertion attributes in string form, formatted as "Attribute: Value" strings, where each pair is on new line
	/// </summary>
	public void OL(string _ni)
	{
		var _qt = this;
		_qt.Y(_ni);
	}

	/// <summary>
	/// SAML 1.1: the name of the authorization authority to use.
	/// </summary>
	public string Ka()
	{
		var _qt = this;
		return _qt.j();
	}

	/// <summary>
	/// SAML 1.1: the name of the authorization authority to use.
	/// </summary>
	public void OO(string _ni)
	{
		var _qt = this;
		_qt.c(_ni);
	}

	/// <summary>
	/// SAML 1.1: when set to true, this flag indicates that the created authorization decision statement makes use of proof pieces
	/// </summary>
	public bool Kc()
	{
		var _qt = this;
		return _qt.D();
	}

	/// <summary>
	/// SAML 1.1: when set to true, this flag indicates that the created authorization decision statement makes use of proof pieces
	/// </summary>
	public void OP(bool _ni)
	{
		var _qt = this;
		_qt.b(_ni);
	}

	public bool KX()
	{
		var _qt = this;
		return _qt.v();
	}

	/// <summary>
	/// SAML 2.0: when set to true, the DoNotCacheCondition will be included
	/// </summary>
	public bool KS()
	{
		var _qt = this;
		return _qt.w();
	}

	/// <summary>
	/// Assertion version to create.
	/// </summary>
	public int Kf()
	{
		var _qt = this;
		return _qt.Ky();
	}

	/// <summary>
	/// Assertion version to create.
	/// </summary>
	public void Ox(int _ni)
	{
		var _qt = this;
		_qt.a(_ni);
	}
}
}
