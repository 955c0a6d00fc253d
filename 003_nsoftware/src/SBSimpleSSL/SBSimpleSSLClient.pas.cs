/*
 * Gives TElSimpleSSLClient its constructors and public properties, each mapped onto inherited
 * fields and setters.
 */
using SBConstants;
using SBUtils;
using SBX509;
using SBCustomCertStorage;
using SBPEM;
using SBStrUtils;
using SBBufferUtils;
using SBCryptoProv;
using SBTypes;
using SBBaseClasses;
using SBSocket;

namespace SBSimpleSSL
{
    public partial class TElSimpleSSLClient : TElCustomSimpleSSLClient
    {
      public TElSimpleSSLClient(TSBComponentBase AOwner) : base(AOwner)
      {
      }

      public TElSimpleSSLClient() : base()
      {
      }

      /// <summary>
      /// Reads go through GetEnabled and writes through SetEnabled, so any checks live in those
      /// inherited methods.
      /// </summary>
      public override bool Enabled
      {
        get
        {
          return this.GetEnabled();
        }
        set
        {
          this.SetEnabled(value);
        }
      }

      /// <summary>
      /// Reads return FAddress directly while writes pass through SetAddress; the TLS transport
      /// sets this from its parsed host before Open.
      /// </summary>
      public override string Address
      {
        get
        {
          return FAddress;
        }
        set
        {
          this.SetAddress(value);
        }
      }

      /// <summary>
      /// Writes go through SetPortValue rather than storing into FPort directly.
      /// </summary>
      public override int Port
      {
        get
        {
          return FPort;
        }
        set
        {
          this.SetPortValue(value);
        }
      }

      /// <summary>
      /// Read-only view of the socket held in FSocket.
      /// </summary>
      public override TElSocket InternalSocket
      {
        get
        {
          return FSocket;
        }
      }

      public bool UseInternalSocket
      {
        get
        {
          return FUseInternalSocket;
        }
        set
        {
          this.SetUseInternalSocket(value);
        }
      }
    }
}
