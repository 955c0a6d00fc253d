/*
 * Holds the name, namespace and text value of a property read from an XML element. For a
 * "property" element in the Open XML custom-properties namespace, the name comes from its name
 * attribute, fmtid and pid are kept, and the namespace is cleared. In that case type and value
 * come from the element returned by EC. Any other element keeps its own name and namespace and
 * takes its type from a "type" attribute.
 */
using System;

using ipw240P;

namespace ipw240P
{
internal sealed class dPk
{
	private string name;

	private string prefix;

	private string type;

	private string namespaceUri;

	private string value;

	private string formatId;

	private string propertyId;

	public dPk()
	{
	}

	internal dPk(dFJ element)
	{
		this.name = element.EE();
		this.prefix = element.Ep();
		this.namespaceUri = element.EB();
		this.type = "";
		this.propertyId = "";
		this.formatId = "";
		if (this.name.Equals("property") && "http://schemas.openxmlformats.org/officeDocument/2006/custom-properties".Equals(this.namespaceUri))
		{
			this.namespaceUri = "";
			for (int i = 0; i < element.lux.Count; i++)
			{
				daI attribute = (daI)element.lux[i];
				if (attribute.k().Equals("fmtid"))
				{
					this.formatId = attribute.q();
				}
				else if (attribute.k().Equals("pid"))
				{
					this.propertyId = attribute.q();
				}
				else if (attribute.k().Equals("name"))
				{
					this.name = attribute.q();
				}
			}
			dFJ child = element.EC();
			this.type = child.EE();
			this.value = dPk.ReadValue(child);
			return;
		}
		for (int l = 0; l < element.lux.Count; l++)
		{
			daI attribute = (daI)element.lux[l];
			if (attribute.k().Equals("type"))
			{
				this.type = attribute.q();
			}
		}
		this.value = dPk.ReadValue(element);
	}

	public string R()
	{
		return this.name;
	}

	public string m()
	{
		return this.namespaceUri;
	}

	public string V()
	{
		return this.value;
	}

	private static string ReadValue(dFJ element)
	{
		// When the text is null or empty, this falls back to dTN.g on the EC element. Any
		// exception there is swallowed, which leaves the original text.
		string text = element.EH();
		if (text == null || text.Length == 0)
		{
			try
			{
				text = dTN.g(element.EC());
			}
			catch (Exception)
			{
			}
		}
		return text;
	}
}
}
