/*
 * Subclass of dxr whose only private flag P is set true on construction.
 */
using System;

#pragma warning disable      
namespace ipw240P {
internal sealed class dFc : dxr
{
	private System.Boolean P;

	public dFc() {
		this.P = true;
	}
}
}
