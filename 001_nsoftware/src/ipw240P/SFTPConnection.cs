/*
 * Exposes asynchronous path operations and a start, suspend and stop sequence over its base class,
 * and forwards every overridden callback to C. Each truncate, write or create call resolves the
 * path with jp(path, true), then chains further calls on the result. The write overloads differ
 * only in how the bytes are prepared before Ck.
 */
using System.Threading.Tasks;

namespace ipw240P {

	internal sealed class SFTPConnection : xd {

		public async Task TruncateFile(string path) {
			await jp(path, true).J().BE();
		}

		/// <summary>
		/// Activation comes first and b(true) second, while Stop reverses that order.
		/// </summary>
		public async Task Start() {
			await SetActive(true);
			await b(true);
		}

		/// <summary>
		/// Calls only b(false), so the active state set by SetActive stays on.
		/// </summary>
		public async Task Suspend() {
			await b(false);
		}

		public async Task Stop() {
			await b(false);
			await SetActive(false);
		}

		public async Task WriteBytes(string path, byte[] data) {
			await jp(path, true).J().Ck(data);
		}

		/// <summary>
		/// Range checking of offset and count, if any, happens inside dxa.s.
		/// </summary>
		public async Task WriteBytes(string path, byte[] data, int offset, int count) {
			await jp(path, true).J().Ck(dxa.s(data, offset, count));
		}

		public async Task WriteText(string path, string text) {
			await jp(path, true).J().Ck(dxa.sg(text, H()));
		}

		public async Task CreatePath(string path) {
			await jp(path, true).m(false);
		}

		/// <summary>
		/// Differs from CreatePath only in passing true to m.
		/// </summary>
		public async Task CreatePathRecursive(string path) {
			await jp(path, true).m(true);
		}

		/// <summary>
		/// When C is null the callback is dropped and the result array keeps the caller's values.
		/// </summary>
		protected internal override void jj(string path, int code, bool[] result) {
			if (C != null) {
				C.h(path, code, result);
			}
		}

		protected internal override void H(string path, string text, int code, int count, string detail) {
			if (C != null) {
				C.h(path, text, code, count, detail);
			}
		}

		protected internal override async Task Z(string path, int code, string message) {
			if (C != null) {
				C.t(path, code, message);
			}
		}

		/// <summary>
		/// Only path and data reach C; text and code are ignored.
		/// </summary>
		protected internal override async Task r(string path, string text, int code, byte[] data) {
			if (C != null) {
				C.R(path, data);
			}
		}

		protected internal override void jU(string path, int code, string message) {
			if (C != null) {
				C.Y(path, code, message);
			}
		}

		protected internal override void G(string path, int code, string message, string detail) {
			if (C != null) {
				C.b(path, code, message, detail);
			}
		}

		protected internal override void jy(string path, string message) {
			if (C != null) {
				C.L(path, message);
			}
		}

		protected internal override void B(string path, byte[] data, string text, string detail, string extra, bool[] result) {
			if (C != null) {
				C.b(path, data, text, detail, extra, result);
			}
		}

		private Task SetActive(bool active) {
			return base.f(active);
		}
	}
}
