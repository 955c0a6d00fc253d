/*
 * Keeps a list of line objects for one repeated element of a transaction and converts it to and
 * from XML. ParseLines rebuilds the list from the first element's children whose name is TypeKey
 * or IdKey, handing each node's XML to AddLine, which subclasses override. BuildXml writes each
 * line back, stamping the group's tag names and current operation onto it first.
 */
using System;
namespace App.Transactions
{
	internal class LineGroupBase : QbField
	{
		protected internal NativeList Lines;
		
		internal System.String ElementTag;
		internal System.String ValueTag;
		internal System.String TypeKey;
		internal System.String IdKey;
		
		public LineGroupBase(System.Object h, System.String x, System.String v, System.String r, System.String y, System.Int32 a, System.Int32 b, System.Int32 i):base(h, x, x, a, b, i)
		{
			ElementTag = x;
			ValueTag = v;
			this.TypeKey = r;
			IdKey = y;
			Lines = new NativeList();
		}
		
		/// <summary>
		/// A line with a non-empty CachedValue is copied verbatim. Otherwise the line is built only
		/// when its IsEmpty returns true, and a line that fails both tests adds nothing.
		/// </summary>
		internal override System.String BuildXml()
		{
			if (Lines == null)
				return "";
			System.String xml = "";
			for (int i = 0; i < Lines.GetCount(); i++)
			{
				AddModField SCW = (AddModField) Lines.GetAt(i);
				if (SCW.CachedValue.Length > 0)
					xml += SCW.CachedValue;
				else if (SCW.IsEmpty())
				{
					SCW.SetListName(ElementTag);
					SCW.SetElementName(ValueTag);
					SCW.SetTagBase(TypeKey);
					SCW.SetModSuffix(IdKey);
					SCW.CurrentOperation = CurrentOperation;
					xml += SCW.BuildWithOwner(GetOwner());
				}
			}
			return xml;
		}
		
		/// <summary>
		/// Returns true when the list holds at least one line, and false when it is null or empty.
		/// </summary>
		internal override bool IsEmpty()
		{
			if (Lines == null)
				return false;
			if (Lines.GetCount() == 0)
				return false;
			return true;
		}
		
		internal override System.String GetFormattedValue()
		{
			return this.BuildXml();
		}
		
		internal override void  SetValue(System.String s1)
		{
			AddLine(s1);
		}
		
		public virtual void  AddLine(System.String s1)
		{
		}
		
		public NativeList GetLines()
		{
			return Lines;
		}
		
		internal void  ParseLines(QbXmlRequest XS)
		{
			Lines = new NativeList();
			XS.SelectPath("/[1]");
			NativeList v = XS.GetChildren();
			for (int i = 0; i < v.GetCount(); i++)
			{
				RequestMessage s = (RequestMessage) v.GetItem(i);
				
				if (s.GetName().Equals(TypeKey) || s.GetName().Equals(IdKey))
					SetValue(XS.GetNodeXml(s));
			}
		}
		
		public void  SetTypeKey(System.String s)
		{
			TypeKey = s;
		}

		public void  SetElementTag(System.String s)
		{
			ElementTag = s;
		}
	}
}
