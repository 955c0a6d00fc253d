/*
 * Holds a record of several integers, a date, two flags and three strings with preset defaults,
 * plus a list type dxT whose factory methods create dxT lists and dxH items. LQ copies every field
 * from another dxS, or resets them when the source is null.
 */
using System;
using sbx240J;

namespace sbx240J
{
public class dxT : aV, System.Collections.IList
{
	public override aV fQ()
	{
		dxT list = new dxT();
		return list;
	}
	
	public override ai fh()
	{
		dxH item = new dxH();
		return item;
	}
	
	public  dxT()
	{
	}
	
	
	public override void fy()
	{
		base.fy();
	}
}


public class dxS : ai
{
protected internal int fbt;
protected internal int d;
protected internal DateTime j;
protected internal bool a;
protected internal string fbu;

protected internal string L;
protected internal int fbv;
protected internal bool fbw;
protected internal string f;
/// <summary>
/// Defaults: d is 3, fbv is 1 and the strings take the value from ap.CX.
/// </summary>
protected internal void s()
{
	fbt = 0;
	d = 3;
	j = ap.CW();
	a = false;
	fbu = ap.CX();
	L = ap.CX();
	fbv = 1;
	fbw = false;
	f = ap.CX();
}

public override void LQ(ai source)
{
	dxS self = this;
	if (source == null)
	{
	self.s();
	return;
	}
	// Any source that is not a dxS goes to ap.dL before copying.
	if (!(source is dxS))
	  ap.dL();
	base.LQ(source);
	fbt = (source as dxS).fbt;
	d = (source as dxS).d;
	j = SBDateUtils.__Global.DateTimeClone((source as dxS).j);
	a = (source as dxS).a;
	fbu = (source as dxS).fbu;
	L = (source as dxS).L;
	fbv = (source as dxS).fbv;
	fbw = (source as dxS).fbw;
	f = (source as dxS).f;
}

	public override ai fN()
	{
        return new dxS();
	}

	public  dxS()
	{
		dxS self = this;
        self.s();
  }

	/// <summary>
	/// Unlike dxH, the fields here keep their values; only the base cleanup runs.
	/// </summary>
	public override void fy()
	{
        base.fy();
  }


	public int q()
	{
        return fbt;
  }

	public int H()
	{
        return d;
  }

	public string r()
	{
        return ap.fN(j);
  }

	public bool A()
	{
        return a;
  }

	public string c()
	{
        return fbu;
  }

	public string x()
	{
        return L;
  }

	public int l()
	{
        return fbv;
  }

	public bool k()
	{
        return fbw;
  }

	public string e()
	{
        return f;
  }
	[System.Runtime.CompilerServices.SpecialName]
	public int D()
	{
		dxS self = this;
        return self.q();
  }
	[System.Runtime.CompilerServices.SpecialName]
	public int Y()
	{
		dxS self = this;
        return self.H();
  }
	[System.Runtime.CompilerServices.SpecialName]
	public int w()
	{
		dxS self = this;
        return self.l();
  }
}
}
