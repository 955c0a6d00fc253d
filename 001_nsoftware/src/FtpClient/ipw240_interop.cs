/*
 * Two plain holders of public mutable fields: an item record filled by its constructor, and layout
 * settings whose defaults come from field initializers.
 */
using System;
using nsoftware.IPWorks;
namespace FtpClient {
    internal class ItemRecord
    {
        public int Quantity;
        public string Label;
        public int Priority;
        public bool IsActive;

        public String Description;

        public bool IsVisible;

        /// <summary>
        /// Description and IsVisible are not set here, so they start as null and false.
        /// </summary>
        public ItemRecord(string label, int quantity, int priority, bool isActive)
        {
            this.Label = label;
            this.Quantity = quantity;
            this.Priority = priority;
            this.IsActive = isActive;
        }
    }

    internal class LayoutSettings
    {
        public bool IsEnabled;
        public int Width;
        public int Height;
        public int Depth;
        public int OffsetX;
        public int OffsetY;
        public int Scale = 1;
        /// <summary>
        /// Each LayoutSettings instance starts with its own new buffer rather than a shared one.
        /// </summary>
        public ByteBuffer2 Painter = new LittleEndianByteBuffer();

        public LayoutSettings() { }
    }
}
