using System.Security.Permissions;
using System.Windows.Forms;
using App.Transactions;

namespace nsoftware.ZenviRio {
	/// <summary>
	/// The DepositExtraValues licensing class for Deposit.
	///</summary>
	/// <remarks>
	/// DepositExtraValues is a licensing class for the Deposit component.
	/// </remarks>
	///
	public class DepositExtraValues {
		
		
	} 
}
