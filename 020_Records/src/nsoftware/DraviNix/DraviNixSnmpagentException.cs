/*
 * Declares the exception thrown for SNMP agent errors, a DraviNixException subtype that adds no
 * state of its own. Every constructor forwards to the matching base constructor, and an internal
 * one wraps Records.EngineException.
 */
using System;
using System.Runtime.Serialization;
using System.Security;

namespace nsoftware.DraviNix{
  [global::System.Serializable]
  public class DraviNixSnmpagentException : DraviNixException {
    public DraviNixSnmpagentException() {
    }


    public DraviNixSnmpagentException(string msg) : base(msg) {
    }


    public DraviNixSnmpagentException(string msg, Exception e) : base(msg, e) {
    }

    /// <summary>
    /// The runtime calls this protected constructor when deserializing; because the class adds no
    /// fields, everything is restored by the base constructor.
    /// </summary>
    protected DraviNixSnmpagentException(SerializationInfo info, StreamingContext context) : base(info, context) {
    }

    [SecurityCritical]
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData(info, context);
    }

    /// <summary>
    /// Wraps an internal engine error; used the way Mibbrowser uses DraviNixMibbrowserException.
    /// </summary>
    internal DraviNixSnmpagentException(Records.EngineException e) : base(e) {
    }

  }


}
