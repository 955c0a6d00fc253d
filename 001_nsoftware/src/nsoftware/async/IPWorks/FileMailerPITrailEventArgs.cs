using System.Threading;

namespace nsoftware.async.IPWorks {
  /// <summary>
  /// One PI trail line per event, with its direction given as an integer.
  /// </summary>
  public class FileMailerPITrailEventArgs : AsyncEventArgs {
internal string Charset;
    internal int _Direction;
    internal string _Message;

    public FileMailerPITrailEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {}

    /// <summary>
		///   The direction of the data.
		/// </summary>
    public int Direction {
      get { return _Direction; }
    }

    /// <summary>
		///   A line in the PI trail.
		/// </summary>
    public string Message {
      get { return _Message; }
    }

  }

}
