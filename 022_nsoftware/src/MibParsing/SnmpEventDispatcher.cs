/*
 * Routes each SNMP engine callback either to lt followed by De(), or straight to the matching Fire
 * method of the owning component. Every Forward method applies the same test: X() on the
 * ITimeoutProvider view must be above zero, ey must be set, and ey must not be the same instance
 * DictionaryHelper.h() returns. Only then does the call go to lt. Otherwise the event goes to the
 * component if the owner implements ISnmpComponent2, and it is dropped if not.
 */
using System;

namespace MibParsing
{
  /// <summary>
  /// Forwards engine events to the owning component.
  /// </summary>
  internal sealed class SnmpEventDispatcher : IKeyProvider
  {
    /// <summary>
    /// Stays null when the owner passed to the constructor does not implement ISnmpComponent2;
    /// every Forward method then drops events that fail the lt test.
    /// </summary>
    private ISnmpComponent2 component;

    /// <summary>
    /// The owner is kept as the event target only if it implements ISnmpComponent2; the inherited K
    /// is set to 1 in every case.
    /// </summary>
    public SnmpEventDispatcher(Object owner, Object context) : base(owner, context)
    {
      if (owner is ISnmpComponent2)
      {
        component = (ISnmpComponent2) owner;
      }
      K = 1;
    }

    public override void ForwardCacheEntry(byte[] engineId, int engineBoots, int engineTime, String user, String authProtocol, String authPassword, String privacyProtocol,
      String privacyPassword)
    {
      // The object casts make this a reference comparison, so an ey that equals
      // DictionaryHelper.h() in value but is a different instance still takes the lt branch.
      if (((ITimeoutProvider) this).X() > 0 && ey != null && (object) DictionaryHelper.h() != (object) ey)
      {
        // lt gets the same arguments in the same order, and De() runs only after lt returns.
        lt.S(engineId, engineBoots, engineTime, user, authProtocol, authPassword, privacyProtocol, privacyPassword);
        De();
      }
      else if (component != null)
      {
        // The handler runs synchronously on the calling thread, so it has finished before this
        // method returns.
        component.FireCacheEntry(engineId, engineBoots, engineTime, user, authProtocol, authPassword, privacyProtocol, privacyPassword);
      }
    }

    public override void ForwardPacketTrace(byte[] packet, int direction, String remoteAddress, int remotePort)
    {
      if (((ITimeoutProvider) this).X() > 0 && ey != null && (object) DictionaryHelper.h() != (object) ey)
      {
        lt.T(packet, direction, remoteAddress, remotePort);
        De();
      }
      else if (component != null)
      {
        component.FirePacketTrace(packet, direction, remoteAddress, remotePort);
      }
    }

    public override void ForwardSecurityLevel(String user, byte[] engineId, int[] securityLevel)
    {
      if (((ITimeoutProvider) this).X() > 0 && ey != null && (object) DictionaryHelper.h() != (object) ey)
      {
        lt.h(user, engineId, securityLevel);
        De();
      }
      else if (component != null)
      {
        component.FireGetUserSecurityLevel(user, engineId, securityLevel);
      }
    }

    public override void ForwardPassword(int passwordType, String user, byte[] engineId, String[] password, int[] algorithm)
    {
      if (((ITimeoutProvider) this).X() > 0 && ey != null && (object) DictionaryHelper.h() != (object) ey)
      {
        lt.O(passwordType, user, engineId, password, algorithm);
        De();
      }
      else if (component != null)
      {
        component.FireGetUserPassword(passwordType, user, engineId, password, algorithm);
      }
    }

    public override void ForwardCheckEngine(byte[] engineId, int engineBoots, int engineTime, String user, int securityLevel, String remoteAddress, int remotePort, bool isNew,
      bool[] accept)
    {
      // On the direct path the handler writes its decision into the same accept array the caller
      // holds, because arrays are passed by reference.
      if (((ITimeoutProvider) this).X() > 0 && ey != null && (object) DictionaryHelper.h() != (object) ey)
      {
        lt.W(engineId, engineBoots, engineTime, user, securityLevel, remoteAddress, remotePort, isNew, accept);
        De();
      }
      else if (component != null)
      {
        component.FireCheckEngine(engineId, engineBoots, engineTime, user, securityLevel, remoteAddress, remotePort, isNew, accept);
      }
    }

    public override void ForwardTrap(int requestId, int snmpVersion, String community, String user, int securityLevel, String trapOid, Int64 timeStamp,
      String sourceAddress, String remoteAddress, int remotePort)
    {
      if (((ITimeoutProvider) this).X() > 0 && ey != null && (object) DictionaryHelper.h() != (object) ey)
      {
        lt.M(requestId, snmpVersion, community, user, securityLevel, trapOid, timeStamp, sourceAddress, remoteAddress, remotePort);
        De();
      }
      else if (component != null)
      {
        component.FireTrap(requestId, snmpVersion, community, user, securityLevel, trapOid, timeStamp, sourceAddress, remoteAddress, remotePort);
      }
    }

    public override void ForwardInformRequest(int requestId, int snmpVersion, String community, String user, int securityLevel, String remoteAddress, int remotePort,
      int[] errorIndex, int[] errorStatus, String errorDescription, bool[] sendResponse)
    {
      // errorIndex, errorStatus and sendResponse are output arrays: on the direct path, values the
      // handler stores in them reach the caller.
      if (((ITimeoutProvider) this).X() > 0 && ey != null && (object) DictionaryHelper.h() != (object) ey)
      {
        lt.l(requestId, snmpVersion, community, user, securityLevel, remoteAddress, remotePort, errorIndex, errorStatus, errorDescription, sendResponse);
        De();
      }
      else if (component != null)
      {
        component.FireInformRequest(requestId, snmpVersion, community, user, securityLevel, remoteAddress, remotePort, errorIndex, errorStatus, errorDescription, sendResponse);
      }
    }

    public override void ForwardError(int errorCode, String description)
    {
      if (((ITimeoutProvider) this).X() > 0 && ey != null && (object) DictionaryHelper.h() != (object) ey)
      {
        lt.v(errorCode, description);
        De();
      }
      else if (component != null)
      {
        component.FireError(errorCode, description);
      }
    }

    public override void ForwardBadPacket(byte[] packet, String remoteAddress, int remotePort, int errorCode, String errorDescription, bool[] report)
    {
      if (((ITimeoutProvider) this).X() > 0 && ey != null && (object) DictionaryHelper.h() != (object) ey)
      {
        // This overload of lt.O is told apart from the one in ForwardPassword only by its
        // parameter types.
        lt.O(packet, remoteAddress, remotePort, errorCode, errorDescription, report);
        De();
      }
      else if (component != null)
      {
        component.FireBadPacket(packet, remoteAddress, remotePort, errorCode, errorDescription, report);
      }
    }

    public override void ForwardDiscoveryRequest(byte[] engineId, int engineBoots, int engineTime, String user, int securityLevel, String remoteAddress, int remotePort,
      bool[] respond)
    {
      if (((ITimeoutProvider) this).X() > 0 && ey != null && (object) DictionaryHelper.h() != (object) ey)
      {
        lt.O(engineId, engineBoots, engineTime, user, securityLevel, remoteAddress, remotePort, respond);
        De();
      }
      else if (component != null)
      {
        component.FireDiscoveryRequest(engineId, engineBoots, engineTime, user, securityLevel, remoteAddress, remotePort, respond);
      }
    }

    public override void ForwardDiscoveryMessage(byte[] engineId, int engineBoots, int engineTime, String user, int securityLevel, String remoteAddress, int remotePort, bool[] respond)
    {
      if (((ITimeoutProvider) this).X() > 0 && ey != null && (object) DictionaryHelper.h() != (object) ey)
      {
        lt.U(engineId, engineBoots, engineTime, user, securityLevel, remoteAddress, remotePort, respond);
        De();
      }
      else if (component != null)
      {
        component.FireDiscoveryRequest(engineId, engineBoots, engineTime, user, securityLevel, remoteAddress, remotePort, respond);
      }
    }

    public override void ForwardHashPassword(String password, int algorithm, String[] hash)
    {
      if (((ITimeoutProvider) this).X() > 0 && ey != null && (object) DictionaryHelper.h() != (object) ey)
      {
        // hash is an output array; on the direct path the handler's result is read back from it by
        // the caller.
        lt.J(password, algorithm, hash);
        De();
      }
      else if (component != null)
      {
        component.FireHashPassword(password, algorithm, hash);
      }
    }
  }
}
