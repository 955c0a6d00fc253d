/*
 * Holds the Id, Type and Target attributes of an element and whether TargetMode is External. Names
 * are matched case-sensitively, and a later duplicate attribute overwrites an earlier one.
 */
using System;

using ipw240P;

namespace ipw240P
{
internal sealed class dPW
{
	private string id;

	private string type;

	private string target;

	private string source;

	private bool isExternal;

	public dPW()
	{
	}

	internal dPW(dFJ element, string basePath)
	{
		for (int i = 0; i < element.lux.Count; i++)
		{
			daI attribute = (daI)element.lux[i];
			if (attribute.U.Equals("Id"))
			{
				this.id = attribute.N;
			}
			else if (attribute.U.Equals("Type"))
			{
				this.type = attribute.N;
			}
			else if (attribute.U.Equals("Target"))
			{
				this.target = attribute.N;
			}
			else if (attribute.U.Equals("TargetMode"))
			{
				this.isExternal = attribute.N.Equals("External");
			}
		}
		// When dxa.RR returns false for the target, basePath is put in front of it, except for
		// external targets, which get nothing added.
		if (!dxa.RR(this.target))
		{
			this.target = (this.isExternal ? "" : basePath) + this.target;
		}
	}

	public void h(string value)
	{
		this.source = value;
	}

	public string R()
	{
		return this.target;
	}

	public void t(string value)
	{
		this.target = value;
	}

	public string m()
	{
		return this.type;
	}

	public bool V()
	{
		return this.isExternal;
	}
}
}
