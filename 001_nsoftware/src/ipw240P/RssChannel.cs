/*
 * Keeps an RSS channel as named fields held by the base RssElement. Each getter and setter maps to
 * one field key, such as "image/url", "textInput/name" or "category@domain". Construction resets
 * the fields, marks the element as a container and then sets the title and description. writeImage
 * and writeTextInput write their elements through a FeedWriter only when the required fields are
 * non-empty. Clone copies the channel's items onto a fresh channel.
 */
using System;

#pragma warning disable IDE0075 // simplify conditional
namespace ipw240p {
	// RSS channel element with its standard fields.
	internal sealed class RssChannel : RssElement {
		/// <summary>
		/// The parameterless form gives an empty title and description; Clone uses it to start its
		/// copy.
		/// </summary>
		public RssChannel() : this("", "") {
		}

		public RssChannel(string title, string description) : base("channel", "") {
			// reset runs before the title and description are set, so the constructor's values are
			// applied after the defaults.
			reset();
			base.isContainer = true;
			setTitle(title);
			setDescription(description);
		}

		// Restores the default generator and docs fields.
		public override void reset() {
			// The base reset runs first, so the generator and docs values are written after
			// whatever it restores.
			base.reset();
			setGenerator("IPWorks Version 8.0 RSS Component");
			setDocs("http://backend.userland.com/rss2");
		}

		public string getCategory() {
			return getField("category");
		}

		public string getCategoryDomain() {
			return getField("category@domain");
		}

		public string getCopyright() {
			return getField("copyright");
		}

		public string getDescription() {
			return getField("description");
		}

		public string getDocs() {
			return getField("docs");
		}

		public string getGenerator() {
			return getField("generator");
		}

		public string getImageDescription() {
			return getField("image/description");
		}

		public string getImageHeight() {
			return getField("image/height");
		}

		public string getImageLink() {
			return getField("image/link");
		}

		public string getImageTitle() {
			return getField("image/title");
		}

		public string getImageUrl() {
			return getField("image/url");
		}

		public string getImageWidth() {
			return getField("image/width");
		}

		public string getLanguage() {
			return getField("language");
		}

		public string getLastBuildDate() {
			return getField("lastBuildDate");
		}

		public string getLink() {
			return getField("link");
		}

		public string getManagingEditor() {
			return getField("managingEditor");
		}

		public string getPubDate() {
			return getField("pubDate");
		}

		public string getSkipDays() {
			return getField("skipDays");
		}

		public string getSkipHours() {
			return getField("skipHours");
		}

		public string getTextInputDescription() {
			return getField("textInput/description");
		}

		public string getTextInputLink() {
			return getField("textInput/link");
		}

		public string getTextInputName() {
			return getField("textInput/name");
		}

		public string getTextInputTitle() {
			return getField("textInput/title");
		}

		public string getTitle() {
			return getField("title");
		}

		public string getTtl() {
			return getField("ttl");
		}

		public string getWebMaster() {
			return getField("webMaster");
		}

		public void setCategory(string value) {
			setField("category", value);
		}

		public void setCategoryDomain(string value) {
			setField("category@domain", value);
		}

		public void setCopyright(string value) {
			setField("copyright", value);
		}

		public void setDescription(string value) {
			setField("description", value);
		}

		public void setDocs(string value) {
			setField("docs", value);
		}

		public void setGenerator(string value) {
			setField("generator", value);
		}

		public void setImageDescription(string value) {
			setField("image/description", value);
		}

		public void setImageHeight(string value) {
			setField("image/height", value);
		}

		public void setImageLink(string value) {
			setField("image/link", value);
		}

		public void setImageTitle(string value) {
			setField("image/title", value);
		}

		public void setImageUrl(string value) {
			setField("image/url", value);
		}

		public void setImageWidth(string value) {
			setField("image/width", value);
		}

		public void setLanguage(string value) {
			setField("language", value);
		}

		public void setLastBuildDate(string value) {
			setField("lastBuildDate", value);
		}

		public void setLink(string value) {
			setField("link", value);
		}

		public void setManagingEditor(string value) {
			setField("managingEditor", value);
		}

		public void setPubDate(string value) {
			setField("pubDate", value);
		}

		public void setSkipDays(string value) {
			setField("skipDays", value);
		}

		public void setSkipHours(string value) {
			setField("skipHours", value);
		}

		public void setTitle(string value) {
			setField("title", value);
		}

		public void setTtl(string value) {
			setField("ttl", value);
		}

		public void setWebMaster(string value) {
			setField("webMaster", value);
		}

		// Writes the image element when its title, url and link are all set.
		public void writeImage(FeedWriter writer) {
			// Returns early unless the title, url and link are all non-empty; a title and url with
			// an empty link writes nothing. The description, height and width are optional and
			// written only when set.
			if (!(this.getImageTitle().Length != 0 && getImageUrl().Length != 0) || getImageLink().Length == 0) return;
			writer.write("<image>\r\n<title>" + this.getImageTitle() + "</title>\r\n");
			writer.write("<url>" + getImageUrl() + "</url>\r\n");
			writer.write("<link>" + getImageLink() + "</link>\r\n");
			if (this.getImageDescription().Length > 0) writer.write("<description>" + this.getImageDescription() + "</description>\r\n");
			if (getImageHeight().Length > 0) writer.write("<height>" + getImageHeight() + "</height>\r\n");
			if (getImageWidth().Length > 0) writer.write("<width>" + getImageWidth() + "</width>\r\n");
			writer.write("</image>\r\n");
		}

		// Writes the textinput element when all four of its fields are set.
		public void writeTextInput(FeedWriter writer) {
			// Unlike the image, all four fields are required; if the description, link, name or
			// title is empty, nothing is written.
			if (!(getTextInputDescription().Length != 0 && getTextInputLink().Length != 0 && getTextInputName().Length != 0) || getTextInputTitle().Length == 0) return;
			// The fields are written in a fixed order of description, link, name and title, all
			// inside one textinput element.
			writer.write("<textinput>\r\n<description>" + getTextInputDescription() + "</description>\r\n");
			writer.write("<link>" + getTextInputLink() + "</link>\r\n");
			writer.write("<name>" + getTextInputName() + "</name>\r\n");
			writer.write("<title>" + getTextInputTitle() + "</title>\r\n</textinput>\r\n");
		}

		/// <summary>
		/// The copy starts from the parameterless constructor, so its generator and docs come from
		/// reset before any items are added.
		/// </summary>
		public override object Clone() {
			RssChannel copy = new RssChannel();
			for (int i = 0; i < base.count(); i++) {
				// Items that implement ICloneable are cloned into the copy, while any other item
				// is added as the same reference, so the two channels share it.
				if (this.item(i) is ICloneable) {
					copy.Add(((RssElement)this.item(i)).Clone());
				} else {
					copy.Add(this.item(i));
				}
			}
			return copy;
		}
	}
}
#pragma warning restore IDE0075 // simplify conditional
