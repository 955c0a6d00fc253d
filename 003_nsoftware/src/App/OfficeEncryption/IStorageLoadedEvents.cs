using Core;
namespace App.OfficeEncryption {
/// <summary>
/// Adds a load step, which can be cancelled through Cancel[0], to the signature validation events.
/// </summary>
public interface IStorageLoadedEvents : ISignatureValidationEvents {
	void FireLoaded(bool[] Cancel);
}

} // end of namespace App.OfficeEncryption
