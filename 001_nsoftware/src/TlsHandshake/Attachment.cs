/*
 * Wraps a MIME part with attachment disposition whose data comes from a byte buffer or a stream
 * adapter. Every constructor delegates to the four-argument one, which applies content type, file
 * name, name and stream in that order; the public description setter is rerouted to the file name,
 * and the base description receives the name once a stream is attached.
 */
namespace TlsHandshake
{
    internal class Attachment: MimePart
    {
        public Attachment() : this("", "", null, "")
        {
        }
        public Attachment(string e) : this(e, "", null, "")
        {
        }
        /// <summary>
        /// The arguments are swapped: the second becomes the file name and the first the part name.
        /// </summary>
        public Attachment(string e, string o) : this(o, e, null, "")
        {
        }
        public Attachment(string e, Common.StreamAdapter o) : this("", e, o, "")
        {
        }
        public Attachment(string e, Common.StreamAdapter o, string @as) : this("", e, o, @as)
        {
        }
        public Attachment(string e, string o, Common.StreamAdapter @as, string by)
        {
            if (by.Length > 0)
            {
                SetContentType(by);
            }
            if (e.Length > 0)
            {
                SetDescription(e);
            }
            if (o.Length > 0)
            {
                SetName(o);
            }
            if (@as != null)
            {
                // Runs after SetName so the name just set is copied into the base description.
                SetOwner(@as);
            }
            SetDisposition("attachment");
        }

        public override string GetDisplayName()
        {
            return FileName;
        }

        public byte[] GetBytes()
        {
            return GetData();
        }

        public Common.StreamAdapter GetOwner()
        {
            return GetStream();
        }

        public override void SetName(string e)
        {
            base.SetName(e);
            if (GetOwner() != null)
            {
                base.SetDescription(e);
            }
        }
        /// <summary>
        /// Overridden so a caller's description becomes the file name, which GetDisplayName
        /// returns.
        /// </summary>
        public override void SetDescription(string e)
        {
            SetFileName(e);
        }
        public void SetOwner(Common.StreamAdapter e)
        {
            if (e != null)
            {
                base.SetDescription(GetName());
            }
            SetStream(e);
        }
        public void SetData(byte[] e)
        {
            SetContent(e);
        }
        public void AppendData(byte[] e, int o, int @as)
        {
            AppendContent(e, o, @as);
        }

        /// <summary>
        /// Shallow copy: reference-type fields are shared with the original.
        /// </summary>
        public override object Clone()
        {
            return MemberwiseClone();
        }
    }
}
