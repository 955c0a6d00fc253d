/*
 * Holds a file path, a content ID and a content type for one referenced file, with a getter and a
 * setter for each field. MimeMessage reads the entries of its image and linked-file lists through
 * this type to match paths and fetch content types. Clone returns a MemberwiseClone, so the copy
 * shares the same string references.
 */
namespace FtpClient
{
    internal class AttachmentReference : SettingsBase
    {
        protected internal string FilePath;
        protected internal string ContentId;
        protected internal string ContentType;

        /// <summary>
        /// With no arguments, all three fields start as empty strings.
        /// </summary>
        public AttachmentReference() : this("", "", "")
        {
        }

        public AttachmentReference(string filePath, string contentId, string contentType)
        {
            this.FilePath = filePath;
            this.ContentId = contentId;
            this.ContentType = contentType;
        }

        public string GetFilePath()
        {
            return this.FilePath;
        }

        public string GetContentId()
        {
            return this.ContentId;
        }

        public string GetContentType()
        {
            return this.ContentType;
        }

        public void SetFilePath(string value)
        {
            this.FilePath = value;
        }

        public void SetContentId(string value)
        {
            this.ContentId = value;
        }

        public void SetContentType(string value)
        {
            this.ContentType = value;
        }

        public override object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
