/*
 * Holds the text for the three mail error codes and hands it to SBErrors together with the bounds
 * of that code range.
 */
using SBErrors;
namespace Core
{
	class MailErrorRegistration
	{
  public static readonly string[] ErrorMessages = {"Failed to assemble the mail message", 
    	"Failed to parse the mail message", 
    	"No decryption certificate found"  };
  public static void RegisterMailErrors()
  {
   // The messages line up in order with codes 22020097, 22020098 and 22020099.
   SBErrors.__Global.RegisterErrors(ErrorMessages, 22020097, 22020099);
  }
	}
}
