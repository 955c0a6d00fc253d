using System;


namespace nsoftware.RalnoLor {
///<summary>
///	This event is fired when past-write validation fails to verify a file.
/// 
///<para>After a <link Jar.StartWrite, StartWrite> and before the first <link JarBeginFileEventArgs, BeginFile> event is fired,
///the manifest and central directory are verified for validity. If the information in either of the two does not match,
///this event will fire.</para>
///
///<para>The <c>ErrorCode</c> indicates whether <link Jar.Manifest, Manifest> or the central directory caused the failure.</para>
///</summary>		
public class JarErrorEventArgs : EventArgs {
	#region Properties
	
	///<summary>
	///		The jar/error description.
	///	</summary>
	///	<remarks>
	///		The event is fired with the error code and description as reported by the service.
	///		This parameter will not be fired in response to a missing or extra file.
	///		
	///	</remarks>
	public string Description {
		get { return _Description; }
	}
	
	///<summary>
	///		The jar/error errorcode.
	///	</summary>
	///	<remarks>
	///		The event is fired with the error code and description as reported by the service.
	///		This parameter will not be fired in response to a missing or extra file.
	///		
	///	</remarks>
	public int ErrorCode {
		get { return _ErrorCode; }
	}
	
	///<summary>
	///		The index of the current file.
	///	</summary>
	///	<remarks>
	///		This parameter indicates the index of the current file, which can be between 0 and <c>FileCount</c>-1.
	///		If verification failed for a missing or extra file in the manifest, this parameter will have a value of -1.
	///		
	///	</remarks>
	public int Index {
		get { return _Index; }
	}
	
	///<summary>
	///		The name of the current file.
	///	</summary>
	///	<remarks>
	///		This parameter specifies the name of the current file.
	///		If verification failed for a missing or extra file, this will contain the name of the file in question.
	///		
	///	</remarks>
	public string Filename {
		get { return _Filename; }
	}
	
	///<summary>
	///		Whether or not to continue with the write.
	///	</summary>
	///	<remarks>
	///		The event is fired with <c>Ignore=false</c>. If the error condition is acceptable, the application should set this parameter to true (<c>Ignore=true</c>) to continue operations.
	///		
	///	</remarks>
	public bool Ignore {
		get { return _Ignore; }
		// The component reads this back after the handler returns to decide whether to continue.
		set { _Ignore = value; }
	}
	
	#endregion


    #region Fields


      internal string Charset = null;
      /// <summary>
      /// This stays null until the component fills it in for the failure being reported.
      /// </summary>
      internal string _Description = null;
      internal int _ErrorCode = 0;
      /// <summary>
      /// This is -1 when verification found a missing or extra manifest entry rather than failing
      /// on a listed file.
      /// </summary>
      internal int _Index = 0;
      /// <summary>
      /// For a missing or extra file, this names that file even though Index is -1.
      /// </summary>
      internal string _Filename = null;
      /// <summary>
      /// This starts false, so the write stops after the error unless a handler sets it to true.
      /// </summary>
      internal bool _Ignore = false;

    #endregion
}

}
