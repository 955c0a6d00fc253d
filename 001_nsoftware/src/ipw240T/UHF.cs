/*
 * Keeps a stack of Scope levels for the writer, with a cached top level and a separate state used
 * when the stack is empty. Push accepts only kinds 0 and 1. Pop removes the top level, and once
 * the stack empties it sets the root state to 4, which the writer treats as a finished document.
 * GetState and SetState act on the top level, or on the root state when there is none. Clear
 * returns to the initial root state 0.
 */
using System;
using ipworks;
using ipworks.system;

namespace ipw240T
{

#pragma warning disable

	internal sealed class UHF
	{
		// Methods
	    public void Push(int kind) {
	        if (kind == 0 || kind == 1) {
	            entries.Add(new Scope(kind));
	            current = (Scope) entries[entries.Count - 1];
	        }
	    }

	    public void Pop() {
	        if (entries.Count <= 0) return;
	        entries.RemoveAt(entries.Count - 1);
	        current = entries.Count > 0 ? (Scope) entries[entries.Count - 1] : null;
	        if (current == null) rootState = 4;
	    }

        public void IncrementCount() {
            current.Count++;
        }

        public int GetCount() {
            return current.Count;
        }

        public int GetDepth() {
            return entries.Count;
        }

        public bool HasCurrent() {
            return current != null;
        }

        public bool IsEmpty() {
            return (current == null && entries.Count == 0 && rootState == 0);
        }

        public void Clear() {
            entries.Clear();
            current = null;
            rootState = 0;
        }

        public int GetState() {
            return current == null ? rootState : current.State;
        }

        public void SetState(int state) {
            if (current != null) {
                current.State = state;
            } else {
                rootState = state;
            }
        }


		// Fields
	    private readonly XXw entries = new XXw();
	    private Scope current = null;
	    private int rootState = 0;
	}
}
