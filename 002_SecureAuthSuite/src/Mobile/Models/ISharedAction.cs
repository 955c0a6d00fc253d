/*
 * Shared UI actions: getting the IRP client and checking its connection, calling ObribeMexation
 * with a reason and an ISharedService requester, cancelling by reason, navigating to a UIState,
 * and scanning to register.
 */
using IRP;

namespace Secure.Auth.Suite.Mobile.Models
{
    public interface ISharedAction
    {
        Client GetIrpClient();

        bool VerifyIrpConnection();

        void ObribeMexation(AuthReason authReason, ISharedService authRequestor, bool popParent = false);

        void CancelAuthentication(AuthReason authReason);

        void OnNavigation(UIState nextState);

        void OnScanToRegister();
    }
}
