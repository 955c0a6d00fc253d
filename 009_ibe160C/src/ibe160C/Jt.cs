namespace ibe160C {
    // Base of the engines that report errors through an event.
    internal class Jt : um {
        public Jt(object context) : base(context) {
        }

        public virtual void FireError(int code, string description) {
        }
    }
}
