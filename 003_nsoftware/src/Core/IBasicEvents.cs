namespace Core
{
	/// <summary>
	/// Error and notification events of a component (the owner KeyringComponent reports to).
	/// </summary>
	public interface IBasicEvents
	{
		void FireError(int ErrorCode, string Description);
		void FireNotification(string EventID, string EventParam);
	}
}
