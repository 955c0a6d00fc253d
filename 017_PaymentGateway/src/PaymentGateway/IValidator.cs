namespace PaymentGateway {
  /// <summary>The owner of a ValidatorCore: it receives the engine's error events.</summary>
  internal interface IValidator {
    void FireError(int code, string description);
  }
}
