using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using PaymentGateway;

namespace nsoftware.InPay {
  /// <summary>The exception that is thrown when an operation fails.</summary>
  [SerializableAttribute]
  public class InPayRecurringbillingException : Exception {
    /// <summary>
    /// Stays zero unless a constructor that takes a code or a gateway exception set it; the
    /// inner-exception and deserializing constructors leave it at zero.
    /// </summary>
    private int _code;

    /// <summary>
    /// Takes the message and the code from the gateway exception, so callers only ever catch this
    /// one exception type.
    /// </summary>
    internal InPayRecurringbillingException(GatewayException ne) : base(ne.W()) {
      _code = ne.T();
    }

    /// <summary>Creates a new InPayRecurringbillingException.</summary>
    /// <param name="message">Exception message.</param>
    /// <param name="code">Error code.</param>
    public InPayRecurringbillingException(string message, int code) : base(message) {
		// The code is stored as given, with no range check; negative values are kept as they are.
		_code = code;
    }
    /// <summary>Creates a new InPayRecurringbillingException.</summary>
    /// <param name="message">Exception message.</param>
    /// <param name="inner">An inner exception that led to this exception.</param>
    public InPayRecurringbillingException(string message, Exception inner) : base(message, inner) { }

    /// <summary>A serialized version of this exception.</summary>
    /// <param name="info">A SerializationInfo object.</param>
    /// <param name="context">A StreamingContext object.</param>
    protected InPayRecurringbillingException( SerializationInfo info, StreamingContext context ) : base( info, context ) { }

    /// <summary>The error code associated with this exception.</summary>
    public int Code { get { return _code; } }

  }
}
