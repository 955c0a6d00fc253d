/*
 * A MIME part that carries an attachment: its data, file name, type, description and content ID.
 * It can also have a target directory. When a file name is asked for from a part whose O is false,
 * the source path from F() becomes the default name. If a target directory is set, source and
 * target paths are handed to wx.W and the name is switched to the target path.
 */
using System.Drawing.Imaging;
namespace ibe160C {
	internal sealed class IEq: MimePart {
		private string description = "";
		private string contentId = "";
		private string targetDirectory = "";
		public IEq(bool parsed, MimeMessage owner): base(parsed, owner) { }
		/// <summary>
		/// Parameterless and file-name-only forms use uO.r as the data.
		/// </summary>
		public IEq(): this(uO.r, "", "", "", "") { }
		public IEq(string fileName): this(uO.r, fileName, "", "", "") { }
		public IEq(string fileName, string id): this(uO.r, fileName, id, "", "") { }
		public IEq(string fileName, string id, string info): this(uO.r, fileName, id, info, "") { }
		public IEq(string fileName, string id, string info, string type): this(uO.r, fileName, id, info, type) { }
		public IEq(byte[] data, string fileName, string id, string info, string type) {
			x(data);
			EO(fileName);
			F(type);
			e(info);
			C(id);
			x(2);
			v("attachment");
			EO(fileName);
		}
		public void x(byte[] data) { Ib(data); }
		public void K(byte[] data, int offset, int length) { N(data, offset, length); }
		public byte[] b() { return w(); }
		public void e(string value) { description = value; }
		public string A() { return description; }
		/// <summary>
		/// Also passes the name to Eg, so both names stay in step.
		/// </summary>
		public override void EO(string value) {
			base.EO(value);
			Eg(value);
		}
		public override string EN() {
			string sourcePath;
			FilePath source, target;
			// With targetDirectory set, the target is that directory joined with the file-name
			// part of c.
			if (!O) {
				sourcePath = F();
				if (c.Length == 0) {
					c = sourcePath;
				}
				if (targetDirectory.Length > 0) {
					source = new FilePath(sourcePath);
					target = new FilePath(System.IO.Path.Combine(targetDirectory, new FilePath(c).j()));
					wx.W(source, target);
					c = target.wv();
				}
			}
			return base.EN();
		}
		public void C(string value) { contentId = value; }
		public string v() { return contentId; }
		public void w(EngineStream stream) { IA(stream); }
		public EngineStream l() { return kT(); }
		public void F(string value) { q(value); }
		public string C() { return x(); }
		public void y(string value) { targetDirectory = value; }
		public void v(EngineStream stream) { If(stream); }
		public EngineStream n() { return ku(); }
	}
}
