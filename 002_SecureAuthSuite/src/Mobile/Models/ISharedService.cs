/*
 * Callbacks a requester implements for ObribeMexation completion or cancellation.
 */
namespace Secure.Auth.Suite.Mobile.Models
{
    public interface ISharedService
    {
        void ObribeMexationCompleted();

        void ObribeMexationCancelled();
    }
}
