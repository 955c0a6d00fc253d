using System;

namespace nsoftware.IPWorks {
/// <summary>
///  Represents an RSS Channel.
/// 
///  <para>
///  <b>Remarks</b>
///  </para>
///  <remarks>
///  The RSSChannel object contains information about an RSS Channel, which allows the other components to facilitate the uploading of the channel.
///  </remarks>
/// </summary>
[System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
public class RSSChannel : System.ICloneable, System.IDisposable, CertificateTools.IDescriptiveProps
{
	/// <summary>
	/// Every property reads and writes this engine object directly, and nothing is cached here. It
	/// is null after Dispose, and property access then fails with NullReferenceException, since
	/// only NativeException is translated.
	/// </summary>
	CertificateTools.RssChannel obj;

	/// <summary>
	/// Initial property values come from the engine object. The DefaultValue attributes below only
	/// inform designers and serializers and assign nothing.
	/// </summary>
	public RSSChannel() 
	{
		obj = new CertificateTools.RssChannel();
	}

    /// <summary>
    /// Title and description, which the property docs mark as required, are handed straight to the
    /// engine.
    /// </summary>
    public RSSChannel(string title,string description) 
    {
		obj = new CertificateTools.RssChannel(title,description);
    }

	/// <summary>
	/// Shares the given engine object without copying it, so changes made through this wrapper are
	/// seen by every other holder of that object.
	/// </summary>
	internal RSSChannel(CertificateTools.RssChannel obj)
	{
		this.obj = obj;
	}

	/// <summary>
	/// Returns the live engine object, not a copy.
	/// </summary>
	internal CertificateTools.RssChannel Unwrap()
	{
		return obj;
	}
	/// <summary>
	 ///  Specifies one or more categories the RSS channel belongs to.
	 /// 
	 /// <para><b>Remarks</b></para>
	 /// 
	 /// 
	 /// 
	 /// <para>This is an optional element and can be of any type of text.</para>
	 /// 
	 /// 
	 /// </summary>
	[System.ComponentModel.DefaultValue("")]
	public string Category {
		// Engine errors surface as IPWorksException, and the same pattern repeats for every
		// accessor below.
		get {
			try
			{
				return obj.GetCategory();
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex);
			}
		}
		set {
			try
			{
				obj.SetCategory(value);
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex);
			}
		}
	}

	/// <summary>
	 ///  Specifies the domain of the Category.
	 /// 
	 /// <para><b>Remarks</b></para>
	 /// 
	 /// 
	 /// 
	 /// <para>This is an optional property and can be of any text type.</para>
	 /// 
	 /// 
	 /// </summary>
	[System.ComponentModel.DefaultValue("")]
	public string CategoryDomain {
		get {
			try
			{
				return obj.GetCategoryDomain();
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex);
			}
		}
		set {
			try
			{
				obj.SetCategoryDomain(value);
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex);
			}
		}
	}

	/// <summary>
	 ///  Specifies the copyright notice of the RSS channel.
	 /// 
	 /// <para><b>Remarks</b></para>
	 /// 
	 /// 
	 /// 
	 /// <para>This is an optional element and can be of any type of text.</para>
	 /// 
	 /// 
	 /// </summary>
	[System.ComponentModel.DefaultValue("")]
	public string Copyright {
		get {
			try
			{
				return obj.GetCopyright();
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex);
			}
		}
		set {
			try
			{
				obj.SetCopyright(value);
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex);
			}
		}
	}

	/// <summary>
	 ///  Specifies the description of the RSS channel.
	 /// 
	 /// <para><b>Remarks</b></para>
	 /// 
	 /// 
	 /// 
	 /// <para>This is a required element and can be of any type of text.</para>
	 /// 
	 /// 
	 /// </summary>
	[System.ComponentModel.DefaultValue("")]
	public string Description {
		get {
			try
			{
				return obj.GetDescription();
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex);
			}
		}
		set {
			try
			{
				obj.SetDescription(value);
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex);
			}
		}
	}

	/// <summary>
	 ///  Specifies the location of the RSS channel's format documentation.
	 /// 
	 /// <para><b>Remarks</b></para>
	 /// 
	 /// 
	 /// 
	 /// <para>This is an optional element and can be of any type of text. </para>
	 /// 
	 /// 
	 /// </summary>
	[System.ComponentModel.DefaultValue("http://backend.userland.com/rss2")]
	public string Docs {
		get {
			try
			{
				return obj.GetDocs();
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex);
			}
		}
		set {
			try
			{
				obj.SetDocs(value);
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex);
			}
		}
	}

	/// <summary>
	 ///  The program that generated the RSS channel.
	 /// 
	 /// <para><b>Remarks</b></para>
	 /// 
	 /// 
	 /// 
	 /// <para>This is an optional element and can be of any type of text.</para>
	 /// 
	 /// 
	 /// </summary>
	[System.ComponentModel.DefaultValue("IPWorks Version 8.0 RSS Component")]
	public string Generator {
		get {
			try
			{
				return obj.GetGenerator();
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex);
			}
		}
		set {
			try
			{
				obj.SetGenerator(value);
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex);
			}
		}
	}

	/// <summary>
	 ///  Specifies a description of the image.
	 /// 
	 /// <para><b>Remarks</b></para>
	 /// 
	 /// 
	 /// 
	 /// <para>This is an optional element and can be of any type of text.</para>
	 /// 
	 /// 
	 /// </summary>
	[System.ComponentModel.DefaultValue("")]
	public string ImageDescription {
		get {
			try
			{
				return obj.GetImageDescription();
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex);
			}
		}
		set {
			try
			{
				obj.SetImageDescription(value);
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex);
			}
		}
	}

	/// <summary>
	 ///  Specifies the height of the RSS channel image.
	 /// 
	 /// <para><b>Remarks</b></para>
	 /// 
	 /// 
	 /// 
	 /// <para>This optional element contains a number and is a non-negative pixel value.</para>
	 /// 
	 /// 
	 /// </summary>
	[System.ComponentModel.DefaultValue("")]
	public string ImageHeight {
		// The pixel height is kept as text and passed through unparsed. This wrapper does no
		// numeric or range check.
		get {
			try
			{
				return obj.GetImageHeight();
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex);
			}
		}
		set {
			try
			{
				obj.SetImageHeight(value);
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex);
			}
		}
	}

	/// <summary>
	 ///  Specifies the URL that the RSS channel image will link to when clicked.
	 /// 
	 /// <para><b>Remarks</b></para>
	 /// 
	 /// 
	 /// 
	 /// <para>This is an optional element and can be of any type of text.</para>
	 /// 
	 /// 
	 /// </summary>
	[System.ComponentModel.DefaultValue("")]
	public string ImageLink {
		get {
			try
			{
				return obj.GetImageLink();
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex);
			}
		}
		set {
			try
			{
				obj.SetImageLink(value);
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex);
			}
		}
	}

	/// <summary>
	 ///  Specifies the title of the RSS channel image.
	 /// 
	 /// <para><b>Remarks</b></para>
	 /// 
	 /// 
	 /// 
	 /// <para>This is an optional element and can be of any type of text.</para>
	 /// 
	 /// 
	 /// </summary>
	[System.ComponentModel.DefaultValue("")]
	public string ImageTitle {
		get {
			try
			{
				return obj.GetImageTitle();
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex);
			}
		}
		set {
			try
			{
				obj.SetImageTitle(value);
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex);
			}
		}
	}

	/// <summary>
	 ///  Specifies the URL of the RSS channel image source file.
	 /// 
	 /// <para><b>Remarks</b></para>
	 /// 
	 /// 
	 /// 
	 /// <para>This is an optional element and can be of any type of text.</para>
	 /// 
	 /// 
	 /// </summary>
	[System.ComponentModel.DefaultValue("")]
	public string ImageUrl {
		get {
			try
			{
				return obj.GetImageUrl();
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex);
			}
		}
		set {
			try
			{
				obj.SetImageUrl(value);
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex);
			}
		}
	}

	/// <summary>
	 ///  Specifies the width of the RSS channel image.
	 /// 
	 /// <para><b>Remarks</b></para>
	 /// 
	 /// 
	 /// 
	 /// <para>This is an optional element.  It contains a number and is a non-negative pixel value.</para>
	 /// 
	 /// 
	 /// </summary>
	[System.ComponentModel.DefaultValue("")]
	public string ImageWidth {
		// As with ImageHeight, this is a string with no check here that it is a non-negative
		// number.
		get {
			try
			{
				return obj.GetImageWidth();
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex);
			}
		}
		set {
			try
			{
				obj.SetImageWidth(value);
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex);
			}
		}
	}

	/// <summary>
	 ///  Specifies the language of the RSS channel.
	 /// 
	 /// <para><b>Remarks</b></para>
	 /// 
	 /// 
	 /// 
	 /// <para>This is an optional element and can be any type of text.</para>
	 /// 
	 /// 
	 /// </summary>
	[System.ComponentModel.DefaultValue("")]
	public string Language {
		get {
			try
			{
				return obj.GetLanguage();
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex);
			}
		}
		set {
			try
			{
				obj.SetLanguage(value);
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex);
			}
		}
	}

	/// <summary>
	 ///  Specifies the last build date of the RSS channel in 822 format.
	 /// 
	 /// <para><b>Remarks</b></para>
	 /// 
	 /// 
	 /// 
	 /// <para>This is an optional element and can be of any text type. The exact specification of the time format for this element is given in http://asg.web.cmu.edu/rfc/rfc822.html.</para>
	 /// 
	 /// 
	 /// </summary>
	[System.ComponentModel.DefaultValue("")]
	public string LastBuildDate {
		// The date text is passed through as given. No parsing or format check happens in this
		// wrapper.
		get {
			try
			{
				return obj.GetLastBuildDate();
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex);
			}
		}
		set {
			try
			{
				obj.SetLastBuildDate(value);
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex);
			}
		}
	}

	/// <summary>
	 ///  Specifies the URL of the HTML page associated with the RSS channel.
	 /// 
	 /// <para><b>Remarks</b></para>
	 /// 
	 /// 
	 /// 
	 /// <para>This is a required element and can be of any type of text. </para>
	 /// 
	 /// 
	 /// </summary>
	[System.ComponentModel.DefaultValue("")]
	public string Link {
		get {
			try
			{
				return obj.GetLink();
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex);
			}
		}
		set {
			try
			{
				// Required per the docs, but an empty or null value is not rejected here. Any
				// check is left to the engine.
				obj.SetLink(value);
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex);
			}
		}
	}

	/// <summary>
	 ///  Specifies the e-mail address of the RSS channel's managing editor.
	 /// 
	 /// <para><b>Remarks</b></para>
	 /// 
	 /// 
	 /// 
	 /// <para>This is an optional element and can be of any type of text. </para>
	 /// 
	 /// 
	 /// </summary>
	[System.ComponentModel.DefaultValue("")]
	public string ManagingEditor {
		get {
			try
			{
				return obj.GetManagingEditor();
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex);
			}
		}
		set {
			try
			{
				obj.SetManagingEditor(value);
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex);
			}
		}
	}

	/// <summary>
	 ///  Specifies the publication date and time of the RSS channel in 822 format.
	 /// 
	 /// <para><b>Remarks</b></para>
	 /// 
	 /// 
	 /// 
	 /// <para>This is an optional element and can be of any text type.  This should be in GMT format unless otherwise specified.  The exact specification of the time format for this element is given in http://asg.web.cmu.edu/rfc/rfc822.html.</para>
	 /// 
	 /// 
	 /// </summary>
	[System.ComponentModel.DefaultValue("")]
	public string PubDate {
		// As with LastBuildDate, the value is stored as text, and no conversion to GMT is done
		// here.
		get {
			try
			{
				return obj.GetPubDate();
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex);
			}
		}
		set {
			try
			{
				obj.SetPubDate(value);
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex);
			}
		}
	}

	/// <summary>
	 ///  A list of days that will not be picked up by aggregators.
	 /// 
	 /// <para><b>Remarks</b></para>
	 /// 
	 /// 
	 /// 
	 /// <para>This value can be used to tell aggregators that they don't need to regather the RSS file at various times in the week.  The parameter may contain any text value, but would be best kept with a value of Monday, Tuesday, Wednesday, Thursday, Friday, Saturday, or Sunday.  Multiple values may be separated by a space.</para>
	 /// 
	 /// 
	 /// </summary>
	[System.ComponentModel.DefaultValue("")]
	public string SkipDays {
		// The whole space-separated list is one string. This wrapper neither splits it nor
		// validates day names.
		get {
			try
			{
				return obj.GetSkipDays();
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex);
			}
		}
		set {
			try
			{
				obj.SetSkipDays(value);
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex);
			}
		}
	}

	/// <summary>
	 ///  A list of hours that will not be picked up by aggregators.
	 /// 
	 /// <para><b>Remarks</b></para>
	 /// 
	 /// 
	 /// 
	 /// <para>This value can be used to tell aggregators that they don't need to regather the RSS file at various times in the day.  The parameter may contain any type of text, but should be used to specify hour values from 0-23.</para>
	 /// 
	 /// 
	 /// </summary>
	[System.ComponentModel.DefaultValue("")]
	public string SkipHours {
		// Hour values are not checked against the range 0 to 23 here, so any text reaches the
		// engine.
		get {
			try
			{
				return obj.GetSkipHours();
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex);
			}
		}
		set {
			try
			{
				obj.SetSkipHours(value);
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex);
			}
		}
	}

	/// <summary>
	 ///  Specifies the title of the RSS channel.
	 /// 
	 /// <para><b>Remarks</b></para>
	 /// 
	 /// 
	 /// 
	 /// <para>This is a required element and can be of any type of text. </para>
	 /// 
	 /// 
	 /// </summary>
	[System.ComponentModel.DefaultValue("")]
	public string Title {
		get {
			try
			{
				return obj.GetTitle();
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex);
			}
		}
		set {
			try
			{
				// Required per the docs, but an empty or null title is not rejected here.
				obj.SetTitle(value);
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex);
			}
		}
	}

	/// <summary>
	 ///  Specifies the length of time that an RSS channel can be cached prior to refreshing.
	 /// </summary>
	[System.ComponentModel.DefaultValue("")]
	public string Ttl {
		// Text only, with no unit or number check in this wrapper.
		get {
			try
			{
				return obj.GetTtl();
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex);
			}
		}
		set {
			try
			{
				obj.SetTtl(value);
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex);
			}
		}
	}

	/// <summary>
	 ///  Specifies the e-mail address of the RSS channel's web master.
	 /// 
	 /// <para><b>Remarks</b></para>
	 /// 
	 /// 
	 /// 
	 /// <para>This is an optional element and can be of any type of text. </para>
	 /// 
	 /// 
	 /// </summary>
	[System.ComponentModel.DefaultValue("")]
	public string WebMaster {
		get {
			try
			{
				return obj.GetWebMaster();
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex);
			}
		}
		set {
			try
			{
				obj.SetWebMaster(value);
			}
			catch (CertificateTools.NativeException ex)
			{
				throw new IPWorksException(ex);
			}
		}
	}


    public void Dispose() 
    {
		// Only an engine object that implements IDisposable is disposed. The field is cleared
		// either way, so a second Dispose finds null and does nothing.
		if (obj != null && obj is System.IDisposable)
		{
			((System.IDisposable)obj).Dispose();
		}
        obj = null;
    }

	public object Clone() 
	{
		// Wraps a fresh engine clone rather than sharing obj, so the copy and the original change
		// independently. After Dispose, obj is null and this throws NullReferenceException.
		return new RSSChannel((CertificateTools.RssChannel)obj.Clone());
	}

	/// <summary>
	/// Hidden from IntelliSense. Returns an empty array when the engine object lacks
	/// IDescriptiveProps or is null after Dispose.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public string[] GetDescriptiveProps() 
	{
		if (obj is CertificateTools.IDescriptiveProps) {
			return ((CertificateTools.IDescriptiveProps)obj).GetDescriptiveProps();
		}
		return new string[0];
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public bool GetShouldSerialize() 
	{					
		// The is test is false for null, so this returns false rather than throwing after Dispose.
		return ((obj is CertificateTools.IDescriptiveProps) && ((CertificateTools.IDescriptiveProps)obj).GetShouldSerialize());
	}

}

}
