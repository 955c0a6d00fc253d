using System;
using Core;

namespace nsoftware.SecureBlackbox {

	/// <exclude/><summary>The event args class for BeforeOpenCommand event.</summary> 
	public class SFTPServerBeforeOpenCommandEventArgs : EventArgs {
		internal string Charset;  
		internal Int64 _ConnectionID;  
		/// <summary>
		/// The handler may rewrite the command before it is executed.
		/// </summary>
		internal string _Command;  
		/// <summary>
		/// The action can run the command locally, hand it to an external program, ignore it or
		/// reject it.
		/// </summary>
		internal Int32 _Action;  


		/// <summary>The ID of the SSH connection associated with the event.</summary> 
		/// <remarks>This ID is provided for informational purposes and must not be changed.</remarks>
		public Int64 ConnectionID {
			get {return _ConnectionID;}
		}

		/// <summary>The command to execute.</summary> 
		public string Command {
			get {return _Command;}
			set {_Command = value;}
		}

		/// <summary>The action to take. If CommandExecutionAction.DefaultAction is set, built-in actions will be taken and the exec request will be processed. If CommandExecutionAction.Local is set, the command will be executed locally. If CommandExecutionAction.External is set, the command will be passed as an argument if some external executable which wants to process it. If CommandExecutionAction.Ignore is set, the command will not be executed and the exec request will be ignored. If CommandExecutionAction.Reject is set, the server will not allow to execute the command and will report an error to the client.</summary> 
		public Int32 Action {
			get {return _Action;}
			set {_Action = value;}
		}
	}

}
