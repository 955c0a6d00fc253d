/*
 * Calls a on Options, then C on twelve members of this configurator and its base transaction, in
 * sequence.
 */
#pragma warning disable 1591

using System;
using System.Security.Cryptography.X509Certificates;

namespace PaymentGateway {
  internal partial class GatewayConfigurator : GatewayTransaction2 {

    protected internal int ReleaseAll() {
      int ac = 0;
      this.Options.a();
      this.Inputs.C();
      this.Outputs.C();
      this.Pending.C();
      this.Errors.C();
      this.RequestKeys.C();
      base.RequestValues.C();
      this.Retries.C();
      this.Buffer.C();
      this.Cache.C();
      this.Keys.C();
      this.Results.C();
      this.Pointers.C();
      // ac is never changed, so callers always receive zero.
      return ac;
    }
  }
}
#pragma warning restore 1591
