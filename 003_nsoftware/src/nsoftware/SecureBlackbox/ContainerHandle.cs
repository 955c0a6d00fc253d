using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// Added to a designer container in place of a component class that is not itself a Component,
	/// so that disposing the container disposes that object too.
	/// </summary>
	internal class ContainerHandle : Component {
		private readonly IDisposable owner;
		public ContainerHandle(IDisposable owner) {
			this.owner = owner;
		}
		protected override void Dispose(bool disposing) {
			if (disposing) {
				owner.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
