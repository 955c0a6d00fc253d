/*
 * Holds a name as local part U, prefix j, path M and qualified form N, and rebuilds N as
 * "prefix:name" or the bare name whenever b or J changes a part.
 */
namespace ipw240P {

using System;

using ipworks24nsoftware;

#pragma warning disable 1591
#pragma warning disable 0169
#pragma warning disable 0414

sealed class dFu {

    public string U;
    public string j;
    public string M;
    public string N;

    public dFu() {
        U = "";
        j = "";
        M = "";
        this.N = "";
    }

    public dFu( string name ) {;
        U = name;
        j = "";
        M = "";
        this.N = name;
    }

    public dFu( string prefix, string name, string path ) {
        U = name;
        M = path;
        b( prefix );
    }

    public dFu( string prefix, string name, string path, string fullName ) {
        U = name;
        j = prefix;
        M = path;
        this.N = fullName;
    }

    public dFu( dFu other ) {
        U = other.U;
        j = other.j;
        M = other.M;
        this.N = other.N;
    }

    public string s() {
        string result = U;
        // Joins path and name with one slash: M "a" and U "b" give "a/b", M "a/" gives "a/b", and
        // an empty M gives "b".
        if ( M.Length > 0 && !M.EndsWith( "/", System.StringComparison.Ordinal ) ) result = "/" + result;
        result = M + result;
        return result;
    }

    public void b( string prefix ) {
        j = prefix;
        if ( j.Length > 0 )
            this.N = j + ":" + U;
        else
            this.N = U;
    }

    public void J( string name ) {
        U = name;
        b( j );
    }

    public bool w( string name ) {
        // Matches the given name against the qualified form, the local name, or the path-joined
        // form.
        return dxa.sF( this.N, name ) || dxa.sF( U, name ) || dxa.sF( name, s() );
    }
}

}
