/*
 * Turns a set of numeric cryptographic error codes into readable messages. A message can be
 * supplied at construction, or looked up from a fixed table on the first call to dx(). The caller
 * either passes its own text through the two-argument constructor, or passes only a code and
 * relies on dx(). In both cases h holds the message once it is known, so later dx() calls skip the
 * lookup. Codes not in the table are handed to ibq42ez through base.dx().
 */
using System;
using nsoftware.core.j2cs;
using Microsoft.VisualBasic;

namespace nsoftware.core {
/**
    <summary>The exception that is thrown when a SecureBlackbox error occurs.</summary>
*/
internal class SecureBlackboxException : ibq42ez
{
  /// <summary>
  /// The message goes to the base constructor and is then written again into g and h here. Whenever
  /// that value is not null, dx() returns it directly, even for a code that has a table entry.
  /// </summary>
  public SecureBlackboxException(int err, String msg) : base (err, ibq42d.a(msg))
  {
    g = err;
    h = ibq42d.a(msg);
  }
 
  /// <summary>
  /// Passes no message, so h starts empty here and the text comes from the switch in dx() on the
  /// first call.
  /// </summary>
  public SecureBlackboxException(int err) : base (err, null) {}

  /// <summary>
  /// The 33 codes run consecutively from -2146893823 up to -2146893791, each one greater than the
  /// previous. Each has exactly one case in dx(), so the table must stay in step with this list.
  /// </summary>
  public const int IB_BAD_UID               =-2146893823;
  public const int IB_BAD_HASH              =-2146893822;
  public const int IB_BAD_KEY               =-2146893821;
  public const int IB_BAD_LEN               =-2146893820;
  public const int IB_BAD_DATA              =-2146893819;
  public const int IB_INVALID_SIGNATURE     =-2146893818;
  public const int IB_BAD_VER               =-2146893817;
  public const int IB_ALGID_NOT_SUPPORTED   =-2146893816;
  public const int IB_BAD_FLAGS             =-2146893815;
  public const int IB_BAD_TYPE              =-2146893814;
  public const int IB_KEY_STATE             =-2146893813;
  public const int IB_HASH_STATE            =-2146893812;
  public const int IB_NO_KEY                =-2146893811;
  public const int IB_NOT_ENOUGH_MEMORY     =-2146893810;
  public const int IB_EXISTS                =-2146893809;
  public const int IB_PERM_DENIED           =-2146893808;
  public const int IB_NOT_FOUND             =-2146893807;
  public const int IB_ALREADY_ENCRYPTED     =-2146893806;
  public const int IB_BAD_PROV              =-2146893805;
  public const int IB_BAD_PROV_TYPE         =-2146893804;
  public const int IB_BAD_PUBLIC_KEY        =-2146893803;
  public const int IB_KEYSET_DOES_NOT_EXIST =-2146893802;
  public const int IB_PROV_TYPE_NOT_DEF     =-2146893801;
  public const int IB_PROV_TYPE_INVALID     =-2146893800;
  public const int IB_KEYSET_NOT_DEF        =-2146893799;
  public const int IB_KEYSET_INVALID        =-2146893798;
  public const int IB_PROV_TYPE_MISMATCH    =-2146893797;
  public const int IB_BAD_SIGNATURE         =-2146893796;
  public const int IB_PROV_DLLINIT_FAILED   =-2146893795;
  public const int IB_PROV_DLLOADFAILED     =-2146893794;
  public const int IB_KEYSET_PARAM          =-2146893793;
  public const int IB_INTERNAL_ERROR        =-2146893792;
  public const int IB_BASE_ERROR            =-2146893791;
  
  /// <summary>
  /// For example, a code of -2146893811 leaves h null after construction, matches IB_NO_KEY, and
  /// sets h to the result for "Key does not exist."; a second call finds h set and skips the
  /// switch.
  /// </summary>
  public override ibq42d dx() { 
    if (h == null) { 
      switch(g) {
        case IB_BAD_UID:
          h = ibq42d.a("Bad UID.");
          break;
        case IB_BAD_HASH:
          h = ibq42d.a("Bad hash.");
          break;
        case IB_BAD_KEY:
          h = ibq42d.a("Bad key.");
          break;
        case IB_BAD_LEN:
          h = ibq42d.a("Bad length.");
          break;
        case IB_BAD_DATA:
          h = ibq42d.a("Bad data.");
          break;
        case IB_INVALID_SIGNATURE:
          h = ibq42d.a("Invalid signature.");
          break;
        case IB_BAD_VER:
          h = ibq42d.a("Bad version of provider.");
          break;
        case IB_ALGID_NOT_SUPPORTED:
          h = ibq42d.a("Invalid algorithm specified.");
          break;
        case IB_BAD_FLAGS:
          h = ibq42d.a("Invalid flags specified.");
          break;
        case IB_BAD_TYPE:
          h = ibq42d.a("Invalid type specified.");
          break;
        case IB_KEY_STATE:
          h = ibq42d.a("Key not valid for use in specified state.");
          break;
        case IB_HASH_STATE:
          h = ibq42d.a("Hash not valid for use in specified state.");
          break;
        case IB_NO_KEY:               
          h = ibq42d.a("Key does not exist.");
          break;
        case IB_NOT_ENOUGH_MEMORY:     
          h = ibq42d.a("Insufficient memory available for the operation.");
          break;
        case IB_EXISTS:           
          h = ibq42d.a("Object already exists.");
          break;
        case IB_PERM_DENIED:         
          h = ibq42d.a("Access denied.");
          break;
        case IB_NOT_FOUND:      
          h = ibq42d.a("Object was not found.");
          break;
        case IB_ALREADY_ENCRYPTED:        
          h = ibq42d.a("Data already encrypted.");
          break;
        case IB_BAD_PROV:   
          h = ibq42d.a("Invalid provider specified.");
          break;
        case IB_BAD_PROV_TYPE:       
          h = ibq42d.a("Invalid provider type specified.");
          break;
        case IB_BAD_PUBLIC_KEY:       
          h = ibq42d.a("Provider's public key is invalid.");
          break;
        case IB_KEYSET_DOES_NOT_EXIST:
          h = ibq42d.a("Keyset does not exist");
          break;
        case IB_PROV_TYPE_NOT_DEF:
          h = ibq42d.a("Provider type not defined."); 
          break;
        case IB_PROV_TYPE_INVALID:
          h = ibq42d.a("Provider type as registered is invalid.");
          break;
        case IB_KEYSET_NOT_DEF:
          h = ibq42d.a("The keyset is not defined.");
          break; 
        case IB_KEYSET_INVALID:
          h = ibq42d.a("Keyset as registered is invalid.");
          break; 
        case IB_PROV_TYPE_MISMATCH:
          h = ibq42d.a("Provider type does not match registered value.");
          break; 
        case IB_BAD_SIGNATURE:
          h = ibq42d.a("The digital signature file is corrupt.");
          break; 
        case IB_PROV_DLLINIT_FAILED:
          h = ibq42d.a("Provider DLL failed to initialize correctly.");
          break; 
        case IB_PROV_DLLOADFAILED:
          h = ibq42d.a("Provider DLL could not be found.");
          break; 
        case IB_KEYSET_PARAM:
          h = ibq42d.a("The keyset parameter is invalid.");
          break; 
        case IB_INTERNAL_ERROR:
          h = ibq42d.a("An internal error occurred.");
          break; 
        case IB_BASE_ERROR:
          h = ibq42d.a("A base error occurred.");
          break; 
        default :
          // Unlike the other cases, this stores the base class result in h, so a code outside the
          // table is also looked up only once.
          h = base.dx();
          break;
      }
    }
    // Returns whatever h now holds: the constructor's message, the table text, or the base class
    // result.
    return h;
  }
}
}
