/*
 * Plain data holders with public fields: Item describes one labeled entry, and Config holds
 * numeric settings plus a reader state.
 */
namespace TlsHandshake {

	internal class Item {
		public int Priority;
		public string Label;
		public int Index;
		public bool IsEnabled;

		public string Note;
		public bool IsHidden;

		/// <summary>
		/// Note and IsHidden are not set here, so they start as null and false.
		/// </summary>
		public Item( string label, int priority, int index, bool isEnabled )
		{
			Label = label;
			Priority = priority;
			Index = index;
			IsEnabled = isEnabled;
		}
	}

	internal class Config {
		public bool IsReady;

		public int Width;
		public int Height;
		public int Retries;
		public int Timeout;
		public int Level;
		public int Revision = 1;
		/// <summary>
		/// Each new Config creates its own DefaultState instance for this field.
		/// </summary>
		public HandshakeReader State = new DefaultState();

	}
}
