namespace nsoftware.SecureBlackbox {
	using System;

    using sbx220w = nsoftware.SBlackbox;

	/// <summary>
	///  Allows to work with underlying SBB component.
	/// </summary>
	public class MessagetimestamperSupercoreInterceptEventArgs : EventArgs {

		internal int _opId;
		internal string _id;
		/// <summary>
		/// Holds the object passed to FireSupercoreIntercept as is; handlers get that same
		/// reference through Obj.
		/// </summary>
		internal object _obj;
		public MessagetimestamperSupercoreInterceptEventArgs() : base() {
		}
		/// <summary>
		///  Operation identifier, identifies a set of SBB APIs that has to call.
		/// </summary>
		public int OpId
		{
			get { return this._opId; }
		}

		/// <summary>
		///  For internal use only.
		/// </summary>
		public string Id
		{
			get { return this._id; }
		}

		/// <summary>
		///  Base SBB object being intercepted.
		/// </summary>
		public object Obj
		{
			get { return this._obj; }
		}

		/// @cond NODOC
		public string Charset { set; get; }
		/// @endcond
	}
}
