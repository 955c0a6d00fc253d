namespace Core
{
	/// <summary>
	/// The error and notification sink of the office encryptor engine (Core.EncryptionEngine), implemented by the
	/// OfficeEncryptor component (absent from Core; written from its callers; App.Events has an interface of the same
	/// name and members in another namespace).
	/// </summary>
	public interface IErrorLogEvents
	{
		void FireError(int ErrorCode, string Description);

		void FireNotification(string EventID, string EventParam);
	}
}
