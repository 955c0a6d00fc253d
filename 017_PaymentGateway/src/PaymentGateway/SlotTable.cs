using System;
using System.ComponentModel;

#region nsoftware.InPay
namespace PaymentGateway
{
		/// <summary>
		/// Holds a fixed set of eighteen text buffers. Reads go through K and searches through P.
		/// </summary>
		internal class SlotTable : ICloneable
		{
			public string Name() {return name.K();}
			public string Title() {return title.K();}
			public string Author() {return author.K();}
			public string Category() {return category.K();}
			public string Summary() {return summary.K();}
			public string Status() {return status.K();}
			public string Version() {return version.K();}
			public string Owner() {return owner.K();}
			public string Location() {return location.K();}
			public string Region() {return region.K();}
			public string Language() {return language.K();}
			public string Code() {return code.K();}
			public string Tag() {return tag.K();}
			public string Mime() {return mime.K();}
			public string Source() {return source.K();}
			public string Comment() {return comment.K();}
			public int FindName(string value) {return title.P(value);}
			public int FindAuthor(string value) {return author.P(value);}
			public int FindCategory(string value) {return category.P(value);}
			public int FindStatus(string value) {return status.P(value);}
			public int FindVersion(string value) {return version.P(value);}
			public int FindLocation(string value) {return location.P(value);}
			public int FindRegion(string value) {return region.P(value);}
			public int FindLanguage(string value) {return language.P(value);}
			public int FindCode(string value) {return code.P(value);}
			public int FindTag(string value) {return tag.P(value);}
			public int FindMime(string value) {return mime.P(value);}
			public int FindSource(string value) {return source.P(value);}
			/// <summary>
			/// Alias can be searched but has no getter in this class.
			/// </summary>
			public int FindAlias(string value) {return alias.P(value);}
			public int FindComment(string value) {return comment.P(value);}
			private TextBuffer name,reserved,title,author,category,summary,status,version,owner,location,region,language,code,tag,mime,source,alias,comment;
			/// <summary>
			/// Each field gets its own buffer up front, so no getter, search or clear call meets a
			/// null field.
			/// </summary>
			public SlotTable() {name = new TextBuffer(); reserved = new TextBuffer(); title = new TextBuffer(); author = new TextBuffer(); category = new TextBuffer(); summary = new TextBuffer(); status = new TextBuffer(); version = new TextBuffer(); owner = new TextBuffer(); location = new TextBuffer(); region = new TextBuffer(); language = new TextBuffer(); code = new TextBuffer(); tag = new TextBuffer(); mime = new TextBuffer(); source = new TextBuffer(); alias = new TextBuffer(); comment = new TextBuffer(); }
			/// <summary>
			/// Clears all eighteen buffers, including reserved and alias, which have no getter
			/// here. It always returns 0.
			/// </summary>
			public virtual int ClearAll() {name.a(); reserved.a(); title.a(); author.a(); category.a(); summary.a(); status.a(); version.a(); owner.a(); location.a(); region.a(); language.a(); code.a(); tag.a(); mime.a(); source.a(); alias.a(); comment.a(); return 0; }
			/// <summary>
			/// MemberwiseClone makes a shallow copy. The clone shares the same TextBuffer objects,
			/// so a change or ClearAll through either table is seen by both.
			/// </summary>
			public Object Clone() { return this.MemberwiseClone(); }
		}
	
}
#endregion
