/*
 * Keeps the state of an asynchronous operation and can write it to a node tree or stream and read
 * it back. The state is a batch of messages, a type name, subtype strings, a generator string,
 * user bytes and an optional nested state. Saving writes named child nodes under a root named
 * SecureBlackboxAsyncState. Loading checks that root name without regard to case and then reads
 * the same children. The FReleaseInnerState flag decides whether this object owns the nested
 * state: Destroy, Clear and LoadFromNode free it only when the flag is set.
 */
using System;

using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using SBBaseClasses;
using SBDCEnc;
using SBStringList;
using SBUtils;
using SBDC;
using SBEncoding;
using SBStrUtils;
using static SBUtils.__Global;
using static SBBufferUtils.__Global;
using static SBStrUtils.__Global;
using static SBEncoding.__Global;

namespace SBDC
{
	public class TElDCAsyncState : TSBDisposableBase
	{
	    protected internal TElDCBatchMessage FMessages;
        protected internal string FStateType;
        protected internal TElStringList FStateSubtypes;
        protected internal string FGenerator;
        protected internal Byte[] FUserData;
        protected internal TElDCAsyncState FInnerState;
        /// <summary>
        /// True when this object owns FInnerState and must free it. It is set by the second
        /// constructor's argument, by Clone, by Assign and by LoadFromNode.
        /// </summary>
        protected internal bool FReleaseInnerState;
		protected internal void SetUserData(Byte[] V)
		{
			// Copies the array so that later changes to the caller's buffer do not reach the
			// stored user data.
			FUserData = CloneArray(V);
		}

	    public TElDCAsyncState()
		{
			FMessages = new TElDCBatchMessage();
			FStateType = "State.Generic";
			FGenerator = "SecureBlackbox 24.0.9710.0 (.NET edition)";
			FStateSubtypes = new TElStringList();
			FUserData = EmptyArray();
			FInnerState = null;
			FReleaseInnerState = false;
		}
	    
		/// <summary>
		/// Runs the default constructor first, so every other field is set up before the inner
		/// state is attached.
		/// </summary>
		public TElDCAsyncState(TElDCAsyncState InnerState, bool ReleaseOnDestruction) : this()
		{
			FInnerState = InnerState;
			FReleaseInnerState = ReleaseOnDestruction;
		}

		public override void Destroy()
		{
			ReleaseString(ref FStateType);
			ReleaseString(ref FGenerator);
			ReleaseArray(ref FUserData);
			object Obj = FMessages;
			FreeAndNil(ref Obj);
			FMessages = null;
			Obj = FStateSubtypes;
			FreeAndNil(ref Obj);
			FStateSubtypes = null;
			// A borrowed inner state is left for its owner to free.
			if (FReleaseInnerState)
			{
				Obj = FInnerState;
				FreeAndNil(ref Obj);
				FInnerState = null;
			}
			base.Destroy();
		}

		/// <summary>
		/// Type and generator become empty strings, not the constructor defaults. Generator has no
		/// public setter to restore it.
		/// </summary>
		public void Clear()
		{
			FStateType = "";
			FGenerator = "";
			FUserData = EmptyArray();
			FMessages.Clear();
			FStateSubtypes.Clear();
			if (FReleaseInnerState)
			{
				object Obj = FInnerState;
				FreeAndNil(ref Obj);
				FInnerState = null;
			}
			else
				FInnerState = null;
		}

		public TElDCAsyncState Clone()
		{
			TElDCAsyncState Result = new TElDCAsyncState();
			Result.FMessages.Assign(FMessages);
			Result.FStateType = FStateType;
			Result.FStateSubtypes.Assign(FStateSubtypes);
			Result.FGenerator = FGenerator;
			Result.FUserData = CloneArray(FUserData);
			if (FInnerState != null)
				Result.FInnerState = FInnerState.Clone();
			// The clone always owns its deep copy of the inner state, even when the source only
			// borrowed its own.
			Result.FReleaseInnerState = true;
			return Result;
		}

		public void Assign(TElDCAsyncState State, bool CopyMessages)
		{
			// Clear empties the messages and drops or frees any inner state first. So when
			// CopyMessages is false, the message batch ends up empty rather than keeping its old
			// contents.
			Clear();
			FStateType = State.FStateType;
			FStateSubtypes.Assign(State.FStateSubtypes);
			FGenerator = State.FGenerator;
			FUserData = CloneArray(State.FUserData);
			if (State.FInnerState != null)
			{
				if ((FInnerState != null) && FReleaseInnerState)
				{
					object Obj = FInnerState;
					FreeAndNil(ref Obj);
					FInnerState = null;
				}
				// The recursive Assign copies the whole chain of nested states, and each copy is
				// owned by its parent.
				FInnerState = new TElDCAsyncState();
				FInnerState.Assign(State.FInnerState, CopyMessages);
				FReleaseInnerState = true;
			}
			else
				FReleaseInnerState = false;
			if (CopyMessages)
				FMessages.Assign(State.FMessages);
		}

		public void SaveToNode(TElDCNode Node)
		{
			if (GetTimeLen() != 1u)
				SBDC.__Global.TickCounter();
			Node.AddNode("Type", FStateType);
			Node.AddNode("Subtypes", FStateSubtypes, "Subtype");
			Node.AddNode("Generator", FGenerator);
			// The bytes are stored as text and read back with Base16DecodeString in LoadFromNode,
			// so these two encodings must stay matched.
			Node.AddNode("UserData", BinaryToString(FUserData));
			// RootMessage is always written, but InnerState only when one exists. LoadFromNode
			// finds both by name without regard to case.
			int Index = Node.AddNode();
			Node[Index].Name = "RootMessage";
			FMessages.SaveToNode(Node[Index]);
			if (FInnerState != null)
			{
				Index = Node.AddNode();
				Node[Index].Name = "InnerState";
				FInnerState.SaveToNode(Node[Index]);
			}
		}

		public void SaveToStream(Stream Stream, TElDCEncoding Encoding)
		{
			TElDCNode Node = new TElDCNode();
			try
			{
				// This name must match the check at the start of LoadFromNode, or loading throws
				// EElDCAsyncStateError.
				Node.Name = "SecureBlackboxAsyncState";
				SaveToNode(Node);
				Node.SaveToStream(Stream, Encoding);
			}
			finally
			{
				object Obj = Node;
				FreeAndNil(ref Obj);
			}
		}

		public void LoadFromNode(TElDCNode Node)
		{
			if (GetTimeLen() != 1u)
				SBDC.__Global.TickCounter();
			if (CompareStr(LowerCase(Node.Name), "secureblackboxasyncstate") != 0)
				throw new EElDCAsyncStateError("Bad asynchronous state format");
			// If this object does not own its inner state, the borrowed reference stays in place
			// unless the node has an InnerState child.
			if (FReleaseInnerState)
			{
				object Obj = FInnerState;
				FreeAndNil(ref Obj);
				FInnerState = null;
			}
			// A missing Type falls back to State.Generic, and a missing Generator or UserData
			// falls back to empty.
			FStateType = Node.ReadString("Type", "State.Generic", false);
			Node.ReadStringList("Subtypes", FStateSubtypes, false);
			FGenerator = Node.ReadString("Generator", "", false);
			FUserData = Base16DecodeString(Node.ReadString("UserData", "", false));
			// Only the first RootMessage child is loaded; any later ones are ignored.
			for (int Index = 0, stop = Node.NodeCount - 1; Index <= stop; Index++)
			{
				if (CompareStr(LowerCase(Node[Index].Name), "rootmessage") == 0)
				{
					FMessages.LoadFromNode(Node[Index]);
					break;
				}
			}
			for (int Index = 0, stop = Node.NodeCount - 1; Index <= stop; Index++)
			{
				if (CompareStr(LowerCase(Node[Index].Name), "innerstate") == 0)
				{
					FInnerState = new TElDCAsyncState();
					FReleaseInnerState = true;
					FInnerState.LoadFromNode(Node[Index]);
					break;
				}
			}
		}

		public void LoadFromStream(Stream Stream, TElDCEncoding Encoding)
		{
			TElDCNode Node = new TElDCNode();
			try
			{
				Node.LoadFromStream(Stream, 0, Encoding);
				LoadFromNode(Node);
			}
			finally
			{
				object Obj = Node;
				FreeAndNil(ref Obj);
			}
		}

		public bool SubtypePresent(string Subtype)
		{
			for (int Index = 0, stop = FStateSubtypes.Count - 1; Index <= stop; Index++)
			{
				// Both sides are lower-cased, so "Sign" matches "sign". An empty subtype list
				// returns false.
				if (CompareStr(LowerCase(FStateSubtypes[Index]), LowerCase(Subtype)) == 0)
					return true;
			}
        	return false;
		}

		public TElDCBaseMessage FindMessageByType(TElDCBaseMessage.MetaClass MsgType)
		{
			TElDCBaseMessage Result = null;
			for (int Index = 0, stop = Messages.Count - 1; Index <= stop; Index++)
			{
				// Only an exact runtime type matches, so subclasses of MsgType are not found. Null
				// entries are skipped because of the null-conditional operator.
				if (Messages[Index]?.GetType() == MsgType.ActualType())
				{
					Result = Messages[Index];
					break;
				}
			}
			return Result;
		}

		public TElDCBaseMessage FindMessageByName(string Name)
		{
			TElDCBaseMessage Result = null;
			for (int Index = 0, stop = Messages.Count - 1; Index <= stop; Index++)
			{
				// Returns the first message whose name matches without regard to case, or null if
				// none matches.
				if (LowerCase(Messages[Index].Name) == LowerCase(Name))
				{
					Result = Messages[Index];
					break;
				}
			}
			return Result;
		}

		// Messages
		public TElDCBatchMessage Messages
		{
			get { return FMessages; }
		}

		// StateType
		public string StateType
		{
			get { return FStateType; }
			set { FStateType = value; }
		}

		// StateSubtypes
		public TElStringList StateSubtypes
		{
			get { return FStateSubtypes; }
		}

		// UserData
		public Byte[] UserData
		{
			// The getter returns the stored array itself, while the setter stores a copy.
			get { return FUserData; }
			set { SetUserData(value); }
		}

		// Generator
		public string Generator
		{
			get { return FGenerator; }
		}

		// InnerState
		public TElDCAsyncState InnerState
		{
			get { return FInnerState; }
		}
	}
}
