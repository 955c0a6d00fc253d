using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using nsoftware.async.IPWorks;
namespace nsoftware.async.IPWorks {
	/// <summary>
	/// Values cross to and from the handle as plain ints, so ttText, ttHTML and ttXHTML must keep
	/// 0, 1 and 2. The four enums share this numbering but are separate types, so assigning one to
	/// another's property needs a cast.
	/// </summary>
	public enum EntryContentTextTypes {
		ttText = 0,
		ttHTML = 1,
		ttXHTML = 2
	}


	/// <summary>
	/// Numbered like EntryContentTextTypes, because the handle sees only the int.
	/// </summary>
	public enum EntryRightsTextTypes {
		ttText = 0,
		ttHTML = 1,
		ttXHTML = 2
	}


	/// <summary>
	/// Numbered like EntryContentTextTypes, because the handle sees only the int.
	/// </summary>
	public enum EntrySummaryTextTypes {
		ttText = 0,
		ttHTML = 1,
		ttXHTML = 2
	}


	/// <summary>
	/// Numbered like EntryContentTextTypes, because the handle sees only the int.
	/// </summary>
	public enum EntryTitleTextTypes {
		ttText = 0,
		ttHTML = 1,
		ttXHTML = 2
	}


	/// <summary>
	///   The type of parameter that holds information about an atom entry.
	/// </summary>
	public class AtomEntry : System.ICloneable, System.IDisposable, FtpClient.IDescribable {

		#region Constructors

		/// <summary>   Creates an AtomEntry object with some defaults filled in.</summary>
		public AtomEntry() {
			// Every default comes from the handle, and nothing is set here.
			this.obj = new FtpClient.AtomEntryHandle();
		}

		/// <summary>   Creates an AtomEntry object with a specified title.</summary>
		/// <param name="title">A title.</param>
		public AtomEntry(string title) {
			// The title goes straight to the handle. Null or empty input is not checked here.
			this.obj = new FtpClient.AtomEntryHandle(title);
		}

		/// <summary>   Creates an AtomEntry object with specified data.</summary>
		/// <param name="title">A title.</param>
		/// <param name="content">Some content.</param>
		public AtomEntry(string title, string content) {
			this.obj = new FtpClient.AtomEntryHandle(title, content);
		}

		/// <summary>   Creates an AtomEntry object with specified data.</summary>
		/// <param name="title">A title.</param>
		/// <param name="content">Some content.</param>
		/// <param name="linkHref">A Link href.</param>
		public AtomEntry(string title, string content, string linkHref) {
			// Arguments are passed to the handle in the same order. Any checking of the link text
			// happens there.
			this.obj = new FtpClient.AtomEntryHandle(title, content, linkHref);
		}

		#endregion

		#region Properties

		/// <summary> An email address for this entry's author.</summary>
		[DefaultValue("")]
		public string AuthorEmail {
			// Every accessor in this class follows this pattern. Only FtpClient.OAuthException is
			// turned into IPWorksException, and other exceptions pass through.
			get {
				try {
					return obj.GetAuthorEmail() ;
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
			set {
				try {
					// The value reaches the handle unchanged, and any validation or rejection
					// happens there.
					obj.SetAuthorEmail(value);
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
		}

		/// <summary> The name of this entry's author.</summary>
		[DefaultValue("")]
		public string AuthorName {
			get {
				try {
					return obj.GetAuthorName() ;
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
			set {
				try {
					obj.SetAuthorName(value);
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
		}


		/// <summary> A URI for this entry's author.</summary>
		[DefaultValue("")]
		public string AuthorUri {
			get {
				try {
					return obj.GetAuthorUri() ;
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
			set {
				try {
					obj.SetAuthorUri(value);
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
		}


		/// <summary> The label for the category that this entry is assigned to.</summary>
		[DefaultValue("")]
		public string CategoryLabel {
			get {
				try {
					return obj.GetCategoryLabel() ;
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
			set {
				try {
					obj.SetCategoryLabel(value);
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
		}


		/// <summary> The "system" to which this entry's category belongs. e.g. http://schemas.google.com/g/2005#kind</summary>
		[DefaultValue("")]
		public string CategoryScheme {
			get {
				try {
					return obj.GetCategoryScheme() ;
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
			set {
				try {
					obj.SetCategoryScheme(value);
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
		}


		/// <summary> The actual label string for the category that this entry is assigned to.
		/// .e.g.       http://schemas.google.com/g/2005#event</summary>
		[DefaultValue("")]
		public string CategoryTerm {
			get {
				try {
					return obj.GetCategoryTerm() ;
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
			set {
				try {
					obj.SetCategoryTerm(value);
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
		}


		/// <summary> The content of this entry.</summary>
		[DefaultValue("")]
		public string Content {
			get {
				try {
					return obj.GetContent() ;
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
			set {
				try {
					obj.SetContent(value);
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
		}


		/// <summary> The text markup type of Content.</summary>
		[DefaultValue(nsoftware.async.IPWorks.EntryContentTextTypes.ttText)]
		public EntryContentTextTypes ContentTextType {
			get {
				try {
					// An int outside 0 to 2 from the handle casts without error to an undefined
					// enum value. Code that switches on this property should allow for that.
					return (EntryContentTextTypes)obj.GetContentTextType() ;
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
			set {
				try {
					// The enum's numeric value is what the handle receives. A value cast into the
					// enum from an arbitrary int is not checked here.
					obj.SetContentTextType((int)value);
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
		}


		/// <summary> An email address for this entry's contributor.</summary>
		[DefaultValue("")]
		public string ContributorEmail {
			get {
				try {
					return obj.GetContributorEmail() ;
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
			set {
				try {
					obj.SetContributorEmail(value);
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
		}


		/// <summary> The name of this entry's contributor.</summary>
		[DefaultValue("")]
		public string ContributorName {
			get {
				try {
					return obj.GetContributorName() ;
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
			set {
				try {
					obj.SetContributorName(value);
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
		}


		/// <summary> A URI for this entry's contributor.</summary>
		[DefaultValue("")]
		public string ContributorUri {
			get {
				try {
					return obj.GetContributorUri() ;
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
			set {
				try {
					obj.SetContributorUri(value);
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
		}


		/// <summary> A copyright for this entry.</summary>
		[DefaultValue("")]
		public string Copyright {
			get {
				try {
					return obj.GetCopyright() ;
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
			set {
				try {
					obj.SetCopyright(value);
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
		}


		/// <summary> The date/time that this entry was created.</summary>
		[DefaultValue("")]
		public string Created {
			get {
				try {
					return obj.GetCreated() ;
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
			set {
				try {
					obj.SetCreated(value);
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
		}


		/// <summary> Get this entry's XML representation.</summary>
		[DefaultValue("")]
		public string EntryXML {
			get {
				try {
					return obj.GetEntryXML() ;
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
			set {
				try {
					obj.SetEntryXML(value);
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
		}


		/// <summary> A unique identifier for this entry.</summary>
		[DefaultValue("")]
		public string Id {
			get {
				try {
					return obj.GetId() ;
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
			set {
				try {
					obj.SetId(value);
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
		}


		/// <summary> The issued date/time of this entry (used when consuming).</summary>
		[DefaultValue("")]
		public string Issued {
			get {
				try {
					return obj.GetIssued() ;
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
			set {
				try {
					obj.SetIssued(value);
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
		}


		/// <summary> The link for this entry.</summary>
		[DefaultValue("")]
		public string LinkHref {
			get {
				try {
					return obj.GetLinkHref() ;
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
			set {
				try {
					obj.SetLinkHref(value);
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
		}


		/// <summary> The language code for this entry's main language.</summary>
		[DefaultValue("")]
		public string LinkHrefLang {
			get {
				try {
					return obj.GetLinkHrefLang() ;
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
			set {
				try {
					obj.SetLinkHrefLang(value);
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
		}


		/// <summary> The length of this entry's resource, in bytes.</summary>
		[DefaultValue("")]
		public string LinkLength {
			// The byte length is kept as text like the other link fields. No numeric parsing or
			// range check happens in this class.
			get {
				try {
					return obj.GetLinkLength() ;
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
			set {
				try {
					obj.SetLinkLength(value);
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
		}


		/// <summary> The value of the rel attribute for this entry (can be empty).</summary>
		[DefaultValue("")]
		public string LinkRel {
			get {
				try {
					return obj.GetLinkRel() ;
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
			set {
				try {
					obj.SetLinkRel(value);
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
		}


		/// <summary> A suggested title for this entry's link.</summary>
		[DefaultValue("")]
		public string LinkTitle {
			get {
				try {
					return obj.GetLinkTitle() ;
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
			set {
				try {
					obj.SetLinkTitle(value);
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
		}


		/// <summary> The resource type of this entry.</summary>
		[DefaultValue("")]
		public string LinkType {
			get {
				try {
					return obj.GetLinkType() ;
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
			set {
				try {
					obj.SetLinkType(value);
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
		}


		/// <summary> The date/time that this entry was modified.</summary>
		[DefaultValue("")]
		public string Modified {
			get {
				try {
					return obj.GetModified() ;
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
			set {
				try {
					obj.SetModified(value);
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
		}


		/// <summary> The date/time that this entry was published.</summary>
		[DefaultValue("")]
		public string Published {
			get {
				try {
					return obj.GetPublished() ;
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
			set {
				try {
					obj.SetPublished(value);
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
		}


		/// <summary> A rights declaration for this entry.</summary>
		[DefaultValue("")]
		public string Rights {
			get {
				try {
					return obj.GetRights() ;
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
			set {
				try {
					obj.SetRights(value);
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
		}


		/// <summary> The type of text contained in Rights.</summary>
		[DefaultValue(nsoftware.async.IPWorks.EntryRightsTextTypes.ttText)]
		public EntryRightsTextTypes RightsTextType {
			get {
				try {
					// The same unchecked int-to-enum cast applies here as for ContentTextType.
					return (EntryRightsTextTypes)obj.GetRightsTextType() ;
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
			set {
				try {
					obj.SetRightsTextType((int)value);
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
		}


		/// <summary> The source of this entry, if it was copied from another feed.</summary>
		[DefaultValue("")]
		public string Source {
			get {
				try {
					return obj.GetSource() ;
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
			set {
				try {
					obj.SetSource(value);
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
		}


		/// <summary> The text summary of this entry.</summary>
		[DefaultValue("")]
		public string Summary {
			get {
				try {
					return obj.GetSummary() ;
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
			set {
				try {
					obj.SetSummary(value);
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
		}


		/// <summary> The type of text contained in Summary.</summary>
		[DefaultValue(nsoftware.async.IPWorks.EntrySummaryTextTypes.ttText)]
		public EntrySummaryTextTypes SummaryTextType {
			get {
				try {
					return (EntrySummaryTextTypes)obj.GetSummaryTextType() ;
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
			set {
				try {
					obj.SetSummaryTextType((int)value);
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
		}


		/// <summary> The title of this entry.</summary>
		[DefaultValue("")]
		public string Title {
			get {
				try {
					return obj.GetTitle() ;
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
			set {
				try {
					obj.SetTitle(value);
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
		}


		/// <summary> The markup type of Title.</summary>
		[DefaultValue(nsoftware.async.IPWorks.EntryTitleTextTypes.ttText)]
		public EntryTitleTextTypes TitleTextType {
			get {
				try {
					return (EntryTitleTextTypes)obj.GetTitleTextType() ;
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
			set {
				try {
					obj.SetTitleTextType((int)value);
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
		}


		/// <summary> The date/time that this entry was updated.</summary>
		[DefaultValue("")]
		public string Updated {
			get {
				try {
					return obj.GetUpdated() ;
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
			set {
				try {
					obj.SetUpdated(value);
				} catch (FtpClient.OAuthException ex) {
					throw new IPWorksException(ex);
				}
			}
		}


		#endregion

		#region Constructors

		/// <summary>
		///   Disposes this class.
		/// </summary>
		public void Dispose() {
			// Because obj is cleared afterwards, a repeated call does nothing. Every property
			// accessed later throws NullReferenceException, which is not converted to
			// IPWorksException.
			if (this.obj != null && this.obj is IDisposable) 
				((IDisposable)this.obj).Dispose();
			this.obj = null;
		}

		#endregion

		internal FtpClient.AtomEntryHandle Unwrap() { return this.obj; }
		/// <summary>
		/// Adopts the handle without copying it, so the caller and this wrapper share one handle.
		/// </summary>
		internal AtomEntry(FtpClient.AtomEntryHandle obj) { this.obj = obj; }
		/// <summary>
		///   Creates a deep copy of this AtomEntry.
		/// </summary>
		public object Clone() {
			// The copy is made by the handle's own Clone, so changes to the copy leave this entry
			// alone. It throws NullReferenceException after Dispose.
			return new AtomEntry((FtpClient.AtomEntryHandle)this.obj.Clone());
		}

		/// <summary>
		/// Every property reads or writes through this handle. It is null only after Dispose.
		/// </summary>
		private FtpClient.AtomEntryHandle obj;

		[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() 
		{
			// A disposed entry, whose handle is null, reports an empty array.
			if (this.obj is FtpClient.IDescribable) 
				return ((FtpClient.IDescribable)this.obj).GetDescriptiveProps();
			return new string[0];
		}

		[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() 
		{
			// Returns false after Dispose, or when the handle does not describe itself.
			return (this.obj is FtpClient.IDescribable) && ((FtpClient.IDescribable)this.obj).GetShouldSerialize();
		}

	}
}
