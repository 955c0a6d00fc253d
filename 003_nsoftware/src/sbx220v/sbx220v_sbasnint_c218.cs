/*
 * Defines three sealed providers over dSB that differ only in the context type they handle. Each
 * one overrides Ja to build a new context of its own type from the inherited Y and s. It exposes
 * the inherited q through Context, cast to that same type.
 */
namespace sbx220v
{
    #region Imports

    using SBCryptoProv;

    #endregion

    #region Subclasses

    internal sealed class FirstContextProvider : dSB
    {
        #region Public methods

        /// <summary>
        /// The as cast returns null when q is not a dSQ, so callers of Context must handle null.
        /// </summary>
        protected internal dSQ GetContext() { return q as dSQ; }

        public dSQ Context { get { return GetContext(); } }

        #endregion

        #region Construction and Destruction

        public FirstContextProvider(TElCustomCryptoProvider a, dSS b) : base(a, b) { }

        #endregion

        #region TElCryptoProvider Interface Methods

        protected internal override dSC Ja() { return new dSQ(Y, s); }

        #endregion
    }

    internal sealed class SecondContextProvider : dSB
    {
        /// <summary>
        /// As with the first provider, Context returns null unless q is a dSM.
        /// </summary>
        protected internal dSM GetContext() { return q as dSM; }

        public dSM Context { get { return GetContext(); } }

        #region Construction and Destruction

        public SecondContextProvider(TElCustomCryptoProvider a, dSS b) : base(a, b) { }

        #endregion

        #region TElCryptoProvider Interface Methods

        protected internal override dSC Ja() { return new dSM(Y, s); }

        #endregion
    }

    internal sealed class ThirdContextProvider : dSB
    {
        #region Public methods

        protected internal dSo GetContext() { return q as dSo; }

        public dSo Context { get { return GetContext(); } }

        #endregion

        #region Construction and Destruction

        public ThirdContextProvider(TElCustomCryptoProvider a, dSS b) : base(a, b) { }

        #endregion

        #region TElCryptoProvider Interface Methods

        /// <summary>
        /// The argument order Y, s matches the other two overrides.
        /// </summary>
        protected internal override dSC Ja() { return new dSo(Y, s); }

        #endregion
    }
    #endregion
}
