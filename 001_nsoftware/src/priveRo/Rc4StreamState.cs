namespace priveRo
{
	/// <summary>
	/// Holds the state of an RC4 stream together with its output sequence counter.
	/// </summary>
	internal sealed class Rc4StreamState
	{
		#region Constructors and Destructor

		/// <summary>
		/// Create an Rc4StreamState from an IByteStream.
		/// </summary>
		/// <param name="o">the IByteStream to convert from.</param>
		internal Rc4StreamState(YSc o)
		{
			// Fields are read in the order Marshal writes them: counter, then state length, then
			// that many state bytes.
			this.SequenceOut = o.xv();
			int n = o.xv();
			State = o.mZ(n);
		}

		#endregion Constructors and Destructor

		#region Properties

		public int SequenceOut = 0;
		public byte[] State = jRY.T;
		#endregion Properties

		#region Methods

		/// <summary>
		/// Marshals this Rc4StreamState into a byte array.
		/// </summary>
		public byte[] Marshal()
		{
			YSw obs = new YSw();
			obs.mX(SequenceOut);
			// A null State is written as length zero with no bytes after it, so reading back
			// yields whatever mZ returns for zero.
			int i = State == null ? 0 : State.Length;
			obs.mX(i);
			// The byte block is skipped for an empty or null State, so the length prefix alone
			// marks it.
			if (i > 0)
			{
				obs.J(State);
			}
			return obs.u();
		}

		#endregion Methods
		#region Constructors

		/// <summary>Create an empty Rc4StreamState.</summary>
		public Rc4StreamState()
		{
			SequenceOut = 0;
		}

		/// <summary>Create an Rc4StreamState from the specified parts.</summary>
		/// <param name="seqOut"></param>
		/// <param name="state"></param>
		public Rc4StreamState(int seqOut, byte[] state)
		{
			SequenceOut = seqOut;
			// The array is stored as given, so later changes by the caller show through.
			State = state;
		}

		#endregion Constructors
	}
}
