namespace SBThreading
{
  	/// <summary>
  	/// Method without parameters, used to run code on a thread.
  	/// </summary>
  	public delegate void TThreadMethod();
} // namespace SBThreading
