/*
 * Configures a verifier for XML Advanced Electronic Signatures (XAdES). After the base class
 * prepares a TElXMLVerifier, kE attaches a TElXAdESVerifier to it and calls a hook named
 * "XAdESVerifier.AfterPrepareVerifier.XAdESVerifier". kJ accepts its source only when it is a Jsw,
 * and Hf is the factory that xT returns.
 */
using System;
using SBXMLSig;
using SBXMLAdESIntf;
namespace velsaNo
{
[aU("XAdESVerifier", 1797, "")]
public class Jsc : Jiw
{
	protected override void kJ(Object source)
	{
		fsm = null;
		if (source is Jsw)
		{
			emr = (Jsw)source;
		}
	}
	protected override void kE(TElXMLVerifier verifier)
	{
		base.kE(verifier);
		verifier.XAdESProcessor = new TElXAdESVerifier((System.ComponentModel.Component) null);
		e(verifier.XAdESProcessor);
		U(0, ems + ".AfterPrepareVerifier.XAdESVerifier", verifier.XAdESProcessor);
	}
	public Jsc(Object owner, Object parameters)
		: base(owner, parameters)
	{
		ems = "XAdESVerifier";
	}
	public override void xC()
	{
		base.xC();
	}
	public override aN.sd xT()
	{
		return Jsc.Hf.L;
	}
	public class Hf : Jiw.Hw
	{
		internal static readonly Jsc.Hf L = new Jsc.Hf();
		public Hf() { }
		public override Type xH()
		{
			return typeof(Jsc);
		}
		public override Object p(Object owner, Object parameters)
		{
			return new Jsc(owner, parameters);
		}
	}
}
}
