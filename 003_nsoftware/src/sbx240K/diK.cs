/*
 * Specializes diJ so its created object is a diL, with typed access to it.
 */
namespace sbx240K {

internal sealed class diK : diJ {

  protected internal override dit pn() => new diL( U, this.n );

  /// <summary>
  /// The as-cast yields null when C is not a diL.
  /// </summary>
  protected internal diL J() => this.C as diL;

  [System.Runtime.CompilerServices.SpecialName]
  public diL y() => J();

  public diK( SBCryptoProv.TElCustomCryptoProvider b, dii c ) : base( b, c ) {}

}

}
