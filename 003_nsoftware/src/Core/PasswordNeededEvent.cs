// Absent from the first commit, written from its callers: the storage engines (Core.UrlCertificateStorage,
// Core.Pkcs11KeyStorage) keep a PasswordNeeded event of this type; nothing raises it (the engines ask their owner through
// IPasswordPromptEvents/IPasswordNeededEvents.FirePasswordNeeded, whose form it takes).
namespace Core
{
	public delegate void PasswordNeededEvent(string NeededFor, string[] Password, bool[] Cancel);
}
