/*
 * Represents one comment on a Google Drive storage object, filled from the service's JSON by Load
 * and exposed through read-only properties. Changing the content, deleting and refreshing all go
 * through the owner: GetStorage reaches the storage via FOwner, and every server call passes the
 * owner's ID with this comment's ID. Each comment owns its author object and its replies list,
 * which Destroy, Assign and Clone manage.
 */
using System;
using SBBaseClasses;
using SBTypes;
using SBJSON;
using SBDumper;
using static SBDumper.__Global;
namespace SBGoogleDriveDataStorage {
[SBTypes.PopulateAsyncMethods(true)]
public class TElGoogleDriveComment  : TSBDisposableBase  {
	protected internal TElGoogleDriveUser FAuthor;
	protected internal string FContent;
	protected internal DateTime FCreatedDate;
	protected internal bool FDeleted;
	protected internal string FHtmlContent;
	protected internal string FID;
	protected internal DateTime FModifiedDate;
	/// <summary>
	/// Parent object whose ID is sent with every server call. Delete and Destroy set it to null,
	/// after which GetStorage throws.
	/// </summary>
	protected internal TElGoogleDriveDataStorageObject FOwner;
	protected internal TElGoogleDriveReplies FReplies;
	protected internal TSBGoogleDriveCommentStatus FStatus;
	/// <summary>
	/// Resolves the storage through the owner's own GetStorage and throws error 129043 when the
	/// comment has no owner.
	/// </summary>
	protected internal TElGoogleDriveDataStorage GetStorage() {
		TElGoogleDriveComment s = this;
		if (s.FOwner == null) throw new EElGoogleDriveDataStorageError(129043, "Google Drive data storage not found");
		return s.FOwner.GetStorage();
	}
	
	/// <summary>
	/// With Update false, the author, texts, ID, dates and status are reset first, so keys missing
	/// from the JSON leave defaults. With Update true, the current values act as the fallbacks
	/// instead.
	/// </summary>
	protected internal void Load(TElJsonObject Data, bool Update) {
		TElGoogleDriveComment s = this;
		if (Dumper != null && Dumper.Level != 0) {
			Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, s.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveComment", "Load", "Data: " + Data.Text);
			Dumper.WriteString(TSBDumperDetailLevel.ddlDebug, s.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveComment", "Load", "Update: " + SBUtils.__Global.SBBoolToStr(Update));
		}
		if (!Update) {
			object o = s.FAuthor;
			SBUtils.__Global.FreeAndNil(ref o);
			s.FAuthor = (TElGoogleDriveUser)(o);
			SBUtils.__Global.ReleaseString(ref s.FContent);
			SBUtils.__Global.ReleaseString(ref s.FHtmlContent);
			SBUtils.__Global.ReleaseString(ref s.FID);
			s.FCreatedDate = SBDateUtils.__Global.EmptyDateTime();
			s.FModifiedDate = SBDateUtils.__Global.EmptyDateTime();
			s.FStatus = TSBGoogleDriveCommentStatus.gdcsOpen;
		}
		string kind = Data.GetStringValue("kind", SBStrUtils.__Global.EmptyString);
		// An absent or empty kind is accepted. Any other value than "drive#comment", for example
		// "drive#reply", throws error 129067.
		if (!(SBStrUtils.__Global.StringIsEmpty(kind)) && !(SBStrUtils.__Global.StringEquals(kind, "drive#comment"))) throw new EElGoogleDriveDataStorageError(129067, "Unexpected object kind: {0}; expected: {1}", kind, "drive#comment");
		s.FID = Data.GetStringValue("id", s.FID);
		s.FContent = Data.GetStringValue("content", s.FContent);
		s.FHtmlContent = Data.GetStringValue("htmlContent", s.FHtmlContent);
		s.FDeleted = Data.GetBooleanValue("deleted", s.FDeleted);
		// The kind variable is reused for the timestamp strings. An empty or missing timestamp
		// leaves the current date unchanged.
		kind = Data.GetStringValue("createdTime", SBStrUtils.__Global.EmptyString);
		if (!(SBStrUtils.__Global.StringIsEmpty(kind))) s.FCreatedDate = __Global.StrToDateTimeISO(kind);
		kind = Data.GetStringValue("modifiedTime", SBStrUtils.__Global.EmptyString);
		if (!(SBStrUtils.__Global.StringIsEmpty(kind))) s.FModifiedDate = __Global.StrToDateTimeISO(kind);
		// The status is set on every call from "resolved", so a payload without that key yields
		// open, even when Update is true.
		if (Data.GetBooleanValue("resolved", false)) s.FStatus = TSBGoogleDriveCommentStatus.gdcsResolved;
		else s.FStatus = TSBGoogleDriveCommentStatus.gdcsOpen;
		TElJsonObject d = Data.GetObjectIfExists("author");
		// An existing author object is reused and reloaded in place rather than replaced.
		if (d != null) {
			if (s.FAuthor == null) s.FAuthor = new TElGoogleDriveUser();
			s.FAuthor.Load(d, false);
		}
	}
	
	/// <summary>
	/// Sends an update only when the value differs, passing this comment and a field list that
	/// names the keys Load reads. FContent is not assigned here.
	/// </summary>
	protected internal void SetContent(string Value) {
		TElGoogleDriveComment s = this;
		if (!(SBStrUtils.__Global.StringEquals(s.FContent, Value))) s.GetStorage().CommentUpdate(s.FOwner.ID, s.FID, Value, "author,id,content,createdTime,deleted,htmlContent,kind,modifiedTime,resolved", s);
	}
	
	public TElGoogleDriveComment(TElGoogleDriveDataStorageObject AOwner) {
		this.FOwner = AOwner;
		this.FAuthor = null;
		this.FContent = SBStrUtils.__Global.EmptyString;
		this.FCreatedDate = SBDateUtils.__Global.EmptyDateTime();
		this.FDeleted = false;
		this.FHtmlContent = SBStrUtils.__Global.EmptyString;
		this.FID = SBStrUtils.__Global.EmptyString;
		this.FModifiedDate = SBDateUtils.__Global.EmptyDateTime();
		// The replies list is created once with this comment as its parent. Assign copies into it
		// rather than replacing it.
		this.FReplies = new TElGoogleDriveReplies(this);
		this.FStatus = TSBGoogleDriveCommentStatus.gdcsOpen;
	}
	
	public override void Destroy() {
		TElGoogleDriveComment s = this;
		SBUtils.__Global.ReleaseString(ref s.FContent);
		SBUtils.__Global.ReleaseString(ref s.FHtmlContent);
		SBUtils.__Global.ReleaseString(ref s.FID);
		object o = s.FAuthor;
		SBUtils.__Global.FreeAndNil(ref o);
		s.FAuthor = (TElGoogleDriveUser)(o);
		s.FOwner = null;
		base.Destroy();
	}
	
	/// <summary>
	/// A null source is ignored. The author is freed when the source has none; otherwise the source
	/// author is copied into an existing or new user object. Dates go through DateTimeClone.
	/// </summary>
	public void Assign(TElGoogleDriveComment Source) {
		TElGoogleDriveComment s = this;
		if (Source == null) return;
		if (Source.FAuthor == null) {
			object o = s.FAuthor;
			SBUtils.__Global.FreeAndNil(ref o);
			s.FAuthor = (TElGoogleDriveUser)(o);
		} else {
			if (s.FAuthor == null) s.FAuthor = new TElGoogleDriveUser();
			s.FAuthor.Assign(Source.FAuthor);
		}
		s.FContent = Source.FContent;
		s.FCreatedDate = SBDateUtils.__Global.DateTimeClone(Source.FCreatedDate);
		s.FDeleted = Source.FDeleted;
		s.FHtmlContent = Source.FHtmlContent;
		s.FID = Source.FID;
		s.FModifiedDate = SBDateUtils.__Global.DateTimeClone(Source.FModifiedDate);
		s.FStatus = Source.FStatus;
		s.FReplies.Assign(Source.Replies);
	}
	
	/// <summary>
	/// The clone shares the same owner, so it can make the same server calls as the original.
	/// </summary>
	public TElGoogleDriveComment Clone() {
		TElGoogleDriveComment s = this;
		TElGoogleDriveComment result = new TElGoogleDriveComment(s.FOwner);
		result.Assign(s);
		return result;
	}
	
	/// <summary>
	/// The server delete runs first. If it throws, the comment stays in the owner's list and keeps
	/// its owner. After success, later server calls on this object throw because FOwner is null.
	/// </summary>
	public void Delete() {
		TElGoogleDriveComment s = this;
		s.GetStorage().CommentDelete(s.FOwner.ID, s.FID);
		s.FOwner.FComments.FList.Remove(s);
		s.FOwner = null;
	}
	
	public void Refresh() {
		TElGoogleDriveComment s = this;
		// Requests the same field list as SetContent and passes true with this comment as the last
		// argument.
		s.GetStorage().CommentGet(s.FOwner.ID, s.FID, true, "author,id,content,createdTime,deleted,htmlContent,kind,modifiedTime,resolved", s);
	}
	public TElGoogleDriveUser Author {
		get {
			return FAuthor;
		}
	}
	public string Content {
		get {
			return FContent;
		}
		// Assigning goes through SetContent, so an equal value sends nothing.
		set {
			TElGoogleDriveComment s = this;
			s.SetContent(value);
		}
	}
	public DateTime CreatedDate {
		get {
			return FCreatedDate;
		}
	}
	public bool Deleted {
		get {
			return FDeleted;
		}
	}
	public string HtmlContent {
		get {
			return FHtmlContent;
		}
	}
	public string ID {
		get {
			return FID;
		}
	}
	public DateTime ModifiedDate {
		get {
			return FModifiedDate;
		}
	}
	public TElGoogleDriveDataStorageObject Owner {
		get {
			return FOwner;
		}
	}
	public TElGoogleDriveReplies Replies {
		get {
			return FReplies;
		}
	}
	public TSBGoogleDriveCommentStatus Status {
		get {
			return FStatus;
		}
	}
}
}
