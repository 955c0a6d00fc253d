/*
 * Keeps a stack of scopes, each a list of dFe entries, opened lazily: k only counts a pending
 * scope, and the first EN after it pushes the list, with null placeholders for the other scopes
 * still pending. q closes the innermost scope, and Ey searches the scopes from innermost outward.
 */
namespace ipw240P {

using System;
using System.Collections;
using System.Collections.Generic;

using ipworks24nsoftware;
using nsoftware.System24.IO;



#pragma warning disable 1574 // XML comment?

#pragma warning disable 0169
#pragma warning disable 0414

sealed class dFa {

    private System.Collections.Generic.IList<dFe> current;
    private System.Collections.Generic.IList<System.Collections.Generic.IList<dFe>> contexts = new System.Collections.Generic.List<System.Collections.Generic.IList<dFe>>();

    private int pending = 0;

    public System.Collections.Generic.IList<dFe> V() {
        return current;
    }

    public void X() {
        contexts.Clear();
        current = null;
        pending = 0;
    }

    public void EN( dFe item ) {
        if ( current == null ) {
            // With no pending scope, a null innermost slot is the placeholder of the scope now open.
            bool fill = pending == 0 && contexts.Count > 0 && contexts[contexts.Count - 1] == null;
            // Example: k(), k(), EN(a) leaves contexts as [null, [a]]; after q() pops [a], a later
            // EN(b) replaces that null with [b].
            if ( pending > 0 ) {
                for ( int i = 0 ; i < pending - 1 ; i++ ) {
                    contexts.Add( null );
                    }
                pending = 0;
                }
            current = new System.Collections.Generic.List<dFe>();
            if ( fill ) contexts[contexts.Count - 1] = current;
            else contexts.Add( current );
            }
        current.Add( item );
        }

    public void k() {
        current = null;
        pending++;
        }

    public void q() {
        bool keep = false;

        //-- move to the previous context
        if ( pending > 0 ) {
            // A scope that never received an entry pushed nothing, so it is closed by the counter
            // alone; once the counter reaches zero the top list is kept and becomes current again.
            pending--;
            if ( pending != 0 ) return;
            keep = true;
            }

        //-- pop the last active context
        int count = contexts.Count;
        if ( !keep && count > 0 ) {
            count--;
            contexts.RemoveAt( count );
            }

        //-- update NC
        current = count > 0 ? contexts[count - 1] : null;
        }

    public dFe Ey( string name ) {
        // A null name is matched as "", and null placeholder scopes are skipped.
        if ( name == null ) name = "";
        System.Collections.Generic.IList<dFe> list;
        for ( int i = contexts.Count - 1 ; i >= 0 ; i-- ) {
            list = contexts[i];
            if ( null != list) {
                for ( int k = 0; k < list.Count; k++ ) {
                    dFe entry = list[k];
                    if ( name.Equals( entry.X() ) ) return entry;
                }
            }
        }
        return null;
        }
    }
}
