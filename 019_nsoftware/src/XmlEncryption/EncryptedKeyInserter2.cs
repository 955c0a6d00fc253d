/*
 * Inserts ready-made EncryptedKey XML fragments into an XML stream and sends all raw output to a
 * target EncryptionSettings writer instead of the base writer. xPaths and keyValues are parallel
 * lists matched by position, and the paths are joined with commas as the output text before
 * processing starts. If "/" is among the paths, its key is written after an end event when the
 * depth is 1. Otherwise a key is written after each flagged end event, looked up by the current
 * output text. Finishing runs the base writer first and then the target.
 */
using System;
using System.Text;
using System.Threading.Tasks;
namespace XmlEncryption {
	internal sealed class EncryptedKeyInserter2:NamespaceScopeWriter {
		private EncryptionSettings target;
		private StringList keyValues;
		private StringList xPaths;

		private ByteBuffer3 loggedXml = new ByteBuffer3();

		public EncryptedKeyInserter2():base(null, new object()) {
		}
		public async Task InsertEncryptedKeysAsync(EncryptionSettings target, StringList keyValues, StringList xPaths){
			this.target = target;
			this.keyValues = keyValues;
			this.xPaths = xPaths;
			ByteBuffer3 paths = new ByteBuffer3();
			for (int index = 0; index < this.xPaths.GetCount(); index++) {
				if (paths.GetLength() > 0) {
					paths.Append(",");
				}
				paths.Append(this.xPaths.Get(index));
			}
			SetOutputText(paths.GetText());
			SetMode(2);
			loggedXml.Clear();
			NotifyClose(FormatSingle("Starting to insert EncryptedKeys. XPaths: {0}.", paths.GetText()));
			ProcessRange(0, 0);
			await FlushAsync();
			ProcessRange(100, 0);
			NotifyClose("EncryptedData generated.");
			LogEncryptedXml();
		}
		private void LogEncryptedXml(){
			NotifyText("Encrypted XML with encrypted keys:");
			NotifyText(loggedXml.GetText());
			loggedXml.Clear();
		}
		protected internal override void WriteElement(int eventType,string text,string arg1,string arg2,string arg3){
			AdvanceOffset(StringUtils.GetBytes(text).Length, 0);
			// The event is handed to the base writer before the key is written, so the key comes
			// after that event's output.
			base.WriteElement(eventType, text, arg1, arg2, arg3);
			if (!(xPaths.IndexOf("/") == -1)) {
				if (eventType == 2 && GetDepth() == 1) {
					string keyXml = keyValues.Get(xPaths.IndexOf("/"));
					NotifyClose(FormatSingle("Inserting EncryptedKey at XPath \"/\", content: {0}.", keyXml));
					WriteRaw(0, keyXml);
				}
			}
			else {
				if (eventType == 2) {
					NamespaceScope scope = GetCurrentElement();
					if (scope.IsFlagged()) {
						string keyXml = keyValues.Get(xPaths.IndexOf(GetOutputText()));
						NotifyClose(FormatTwo("Inserting EncryptedKey at XPath \"{0}\", content: {1}.", GetOutputText(), keyXml));
						WriteRaw(0, keyXml);
					}
				}
			}
		}
		protected internal override void FinishWriting(){
			base.FinishWriting();
			target.FinishWriting();
		}
		protected internal override async Task FinishAsync(){
			await BaseFinishAsync();
			await target.FinishAsync();
		}
		/// <summary>
		/// Raw text is forwarded to the target rather than to the base writer, and it is also
		/// captured at log level 3 for LogEncryptedXml.
		/// </summary>
		protected internal override void WriteRaw(int mode,string text){
			if (GetListener() != null && GetListener().GetLogLevel() == 3) {
				loggedXml.Append(text);
			}
			target.WriteRaw(mode, text);
		}
		private Task BaseFinishAsync() { return base.FinishAsync(); }
	}
}
