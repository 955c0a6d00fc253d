namespace ibe160C {
    // InSitu step kinds: v a step not reported on success, x a step whose data is the data sent or received.
    internal enum ICO {
        w,
        v,
        x
    }
}
