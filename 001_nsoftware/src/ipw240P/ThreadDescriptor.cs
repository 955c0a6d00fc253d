using nsoftware.async;

namespace ipw240P {

internal sealed class ThreadDescriptor {
	internal ThreadDescriptor(int descriptor) {
		this.descriptor = descriptor;
	}

	internal bool background = false;
	internal int descriptor;

	/// <returns>the descriptor</returns>
	public int GetDescriptor() {
		return descriptor;
	}

	/// <returns>true if this a background thread</returns>
	public bool IsBackground() {
		return background;
	}

	/// <summary>
	/// Sets whether the thread is a background thread
	/// </summary>
	/// <param name="value">true if this thread is a background thread</param>
	public void SetBackground(bool value) {
		background = value;
	}
} // end of ThreadDescriptor

} // end of namespace
