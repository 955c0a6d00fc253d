namespace Records {

// Written from its callers (absent from the repo): the engine's list of variable bindings.
internal class ConnectionList : System.Collections.ArrayList {
}
}
