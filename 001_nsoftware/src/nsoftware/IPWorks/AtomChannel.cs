/*
 * AtomChannel exposes one Atom feed's channel-level fields (author, category, contributor, link,
 * title, rights, subtitle, dates) by forwarding each property to a matching Get/Set call on the
 * AtomFeed held in obj. Native failures come back as NativeException and are rethrown as
 * IPWorksException, so callers see one exception type. The public constructor builds a fresh
 * AtomFeed, while the internal constructor and Unwrap let library code share an existing instance
 * with this wrapper. Clone wraps a copy made by AtomFeed.Clone, and Dispose releases the inner
 * object and clears obj, after which members that touch obj throw.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using CertificateTools;

namespace nsoftware.IPWorks {
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public partial class AtomChannel : ICloneable, IDisposable, IDescriptiveProps {
		/// <summary>
		/// The wrapped native feed that every member reads from or writes to; it is null only after
		/// Dispose.
		/// </summary>
		private AtomFeed obj;

		public AtomChannel() {
			// Each public instance owns its own feed, so two new AtomChannel objects never share
			// state.
			obj = new AtomFeed();
		}

		/// <summary>
		/// Adopts the given feed without copying or null-checking it, so edits through this wrapper
		/// and through the caller's reference act on the same object.
		/// </summary>
		internal AtomChannel(AtomFeed obj) {
			this.obj = obj;
		}
		/// <summary>
		/// Returns the live inner feed rather than a copy, letting library code pass it back to
		/// native calls that expect an AtomFeed.
		/// </summary>
		internal AtomFeed Unwrap() {
				return obj;
		}

/// <summary>
/// Author's e-mail address.
/// </summary>
[System.ComponentModel.DefaultValue("")]
public string AuthorEmail {
  get {
    try {
      return obj.GetAuthorEmail();
    }
    catch (NativeException _e) {
      // The native exception is wrapped rather than rethrown, and the same try/catch translation
      // is repeated in every property getter and setter below.
      throw new IPWorksException(_e);
    }
  }
  set {
    try {
      // The value is handed straight to the feed; this wrapper does no null, empty or format
      // checks of its own.
      obj.SetAuthorEmail(value);
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
}
/// <summary>
/// Author's name.
/// </summary>
[System.ComponentModel.DefaultValue("")]
public string AuthorName {
  get {
    try {
      return obj.GetAuthorName();
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
  set {
    try {
      obj.SetAuthorName(value);
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
}
/// <summary>
/// Author's address.
/// </summary>
[System.ComponentModel.DefaultValue("")]
public string AuthorUri {
  get {
    try {
      return obj.GetAuthorUri();
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
  set {
    try {
      obj.SetAuthorUri(value);
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
}
/// <summary>
/// A human-readable category (short).
/// </summary>
[System.ComponentModel.DefaultValue("")]
public string CategoryLabel {
  get {
    try {
      return obj.GetCategoryLabel();
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
  set {
    try {
      obj.SetCategoryLabel(value);
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
}
/// <summary>
/// Additional information about the category.
/// </summary>
[System.ComponentModel.DefaultValue("")]
public string CategoryScheme {
  get {
    try {
      return obj.GetCategoryScheme();
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
  set {
    try {
      obj.SetCategoryScheme(value);
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
}
/// <summary>
/// An identifier (uniquely identifies the category).
/// </summary>
[System.ComponentModel.DefaultValue("")]
public string CategoryTerm {
  get {
    try {
      return obj.GetCategoryTerm();
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
  set {
    try {
      obj.SetCategoryTerm(value);
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
}
/// <summary>
/// The contributor's email address.
/// </summary>
[System.ComponentModel.DefaultValue("")]
public string ContributorEmail {
  get {
    try {
      return obj.GetContributorEmail();
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
  set {
    try {
      obj.SetContributorEmail(value);
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
}
/// <summary>
/// The contributor's name.
/// </summary>
[System.ComponentModel.DefaultValue("")]
public string ContributorName {
  get {
    try {
      return obj.GetContributorName();
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
  set {
    try {
      obj.SetContributorName(value);
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
}
/// <summary>
/// The contributor's URL.
/// </summary>
[System.ComponentModel.DefaultValue("")]
public string ContributorUri {
  get {
    try {
      return obj.GetContributorUri();
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
  set {
    try {
      obj.SetContributorUri(value);
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
}
/// <summary>
/// Agent used to generate the feed.
/// </summary>
[System.ComponentModel.DefaultValue("")]
public string Generator {
  get {
    try {
      return obj.GetGenerator();
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
  set {
    try {
      obj.SetGenerator(value);
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
}
/// <summary>
/// Iconic version of the channel.
/// </summary>
[System.ComponentModel.DefaultValue("")]
public string Icon {
  get {
    try {
      return obj.GetIcon();
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
  set {
    try {
      obj.SetIcon(value);
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
}
/// <summary>
/// Unique ID.
/// </summary>
[System.ComponentModel.DefaultValue("")]
public string Id {
  get {
    try {
      return obj.GetId();
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
  set {
    try {
      obj.SetId(value);
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
}
/// <summary>
/// The link URI (must be absolute).
/// </summary>
[System.ComponentModel.DefaultValue("")]
public string LinkHref {
  get {
    try {
      return obj.GetLinkHref();
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
  set {
    try {
      obj.SetLinkHref(value);
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
}
/// <summary>
/// The language of the content the link points to.
/// </summary>
[System.ComponentModel.DefaultValue("")]
public string LinkHrefLang {
  get {
    try {
      // The public name LinkHrefLang maps onto the feed's GetLinkHreflang/SetLinkHreflang pair.
      return obj.GetLinkHreflang();
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
  set {
    try {
      obj.SetLinkHreflang(value);
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
}
/// <summary>
/// The length of the content in bytes.
/// </summary>
[System.ComponentModel.DefaultValue("")]
public string LinkLength {
  get {
    try {
      // The byte length travels as a string, so no numeric parsing or range check happens at this
      // layer.
      return obj.GetLinkLength();
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
  set {
    try {
      obj.SetLinkLength(value);
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
}
/// <summary>
/// The relationship type.
/// </summary>
[System.ComponentModel.DefaultValue("")]
public string LinkRel {
  get {
    try {
      return obj.GetLinkRel();
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
  set {
    try {
      obj.SetLinkRel(value);
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
}
/// <summary>
/// The title of the link.
/// </summary>
[System.ComponentModel.DefaultValue("")]
public string LinkTitle {
  get {
    try {
      return obj.GetLinkTitle();
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
  set {
    try {
      obj.SetLinkTitle(value);
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
}
/// <summary>
/// The MIME type of the linked content.
/// </summary>
[System.ComponentModel.DefaultValue("")]
public string LinkType {
  get {
    try {
      return obj.GetLinkType();
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
  set {
    try {
      obj.SetLinkType(value);
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
}
/// <summary>
/// Logo URI.
/// </summary>
[System.ComponentModel.DefaultValue("")]
public string Logo {
  get {
    try {
      return obj.GetLogo();
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
  set {
    try {
      obj.SetLogo(value);
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
}
/// <summary>
/// Copyright statement.
/// </summary>
[System.ComponentModel.DefaultValue("")]
public string Rights {
  get {
    try {
      return obj.GetRights();
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
  set {
    try {
      obj.SetRights(value);
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
}
/// <summary>
/// MIME content type for the rights field.
/// </summary>
[System.ComponentModel.DefaultValue(ChannelRightsTextTypes.ttText)]
public ChannelRightsTextTypes RightsTextType {
  get {
    try {
      // A C# cast from int to an enum does not validate, so an integer the enum does not define
      // comes back as an unnamed ChannelRightsTextTypes value instead of an error.
      return (ChannelRightsTextTypes)(obj.GetRightsType());
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
  set {
    try {
      // The enum is passed as its underlying integer; any range checking is left to SetRightsType,
      // whose NativeException becomes an IPWorksException.
      obj.SetRightsType((int)value);
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
}
/// <summary>
/// Sub-title.
/// </summary>
[System.ComponentModel.DefaultValue("")]
public string Subtitle {
  get {
    try {
      return obj.GetSubtitle();
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
  set {
    try {
      obj.SetSubtitle(value);
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
}
/// <summary>
/// MIME content type for the subtitle field.
/// </summary>
[System.ComponentModel.DefaultValue(ChannelSubtitleTextTypes.ttText)]
public ChannelSubtitleTextTypes SubtitleTextType {
  get {
    try {
      // Same unchecked int-to-enum conversion as RightsTextType, here for the subtitle's content
      // type.
      return (ChannelSubtitleTextTypes)(obj.GetSubtitleType());
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
  set {
    try {
      // Sends the subtitle content type to the feed as its integer value.
      obj.SetSubtitleType((int)value);
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
}
/// <summary>
/// The title of the channel.
/// </summary>
[System.ComponentModel.DefaultValue("")]
public string Title {
  get {
    try {
      return obj.GetTitle();
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
  set {
    try {
      obj.SetTitle(value);
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
}
/// <summary>
/// MIME content type for the title field.
/// </summary>
[System.ComponentModel.DefaultValue(ChannelTitleTextTypes.ttText)]
public ChannelTitleTextTypes TitleTextType {
  get {
    try {
      // Same unchecked int-to-enum conversion, here for the title's content type.
      return (ChannelTitleTextTypes)(obj.GetTitleType());
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
  set {
    try {
      // Sends the title content type to the feed as its integer value.
      obj.SetTitleType((int)value);
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
}
/// <summary>
/// The date-time the entry was last updated.
/// </summary>
[System.ComponentModel.DefaultValue("")]
public string Updated {
  get {
    try {
      // The timestamp is returned as the feed's raw string; no date parsing or time zone
      // conversion is done here.
      return obj.GetUpdated();
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
  set {
    try {
      obj.SetUpdated(value);
    }
    catch (NativeException _e) {
      throw new IPWorksException(_e);
    }
  }
}

		/// <summary>
		/// Disposes the inner feed only when it implements IDisposable, then clears the reference
		/// so a second Dispose skips that step.
		/// </summary>
		public void Dispose() {
			if (obj != null && obj is System.IDisposable) {
				((System.IDisposable)obj).Dispose();
			}
			// Once obj is null, every property accessor and Clone dereference null and throw
			// NullReferenceException, which their NativeException handlers do not catch.
			obj = null;
			// DisposeCore runs on every Dispose call, including repeated ones, after the inner
			// feed has been released.
			DisposeCore();
		}

		public object Clone() {
				// The new wrapper goes through the internal constructor with the copy from
				// AtomFeed.Clone, so it does not share the original's feed; calling this after
				// Dispose throws because obj is null.
				return new AtomChannel((AtomFeed)obj.Clone());
		}

		/// <summary>
		/// Hidden from editor completion; these two members serve the IDescriptiveProps contract
		/// rather than ordinary callers.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps()
		{
			// Falls back to an empty array, not null, when the inner feed does not implement
			// IDescriptiveProps, including when obj is null after Dispose.
			if (obj is IDescriptiveProps)
				return ((IDescriptiveProps)obj).GetDescriptiveProps();
			else
				return new String[0];
		}

		/// <summary>
		/// Reports whether the inner feed asks to be serialized, with the same interface-based
		/// delegation as GetDescriptiveProps.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize()
		{
			// The && short-circuits, so a feed that lacks IDescriptiveProps, or a null obj, yields
			// false without a call.
			return (obj is IDescriptiveProps && ((IDescriptiveProps)obj).GetShouldSerialize());

		}

	}

}
