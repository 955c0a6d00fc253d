namespace nsoftware.InScript {
    using System;

    /// <summary>
    /// Thrown by the script components; carries the engine error's message.
    /// </summary>
    [Serializable]
    public class InScriptException : Exception {
        public InScriptException() : base() { }
        public InScriptException(string msg) : base(msg) { }
        public InScriptException(string msg, Exception e) : base(msg, e) { }
        protected InScriptException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }
        internal InScriptException(ScriptHosting.ComponentException e) : base(e.GetDescription(), e) { }
    }

    [Serializable]
    public class InScriptJavascriptException : InScriptException {
        internal InScriptJavascriptException(ScriptHosting.ComponentException e) : base(e) { }
    }

    public class JavascriptErrorEventArgs : EventArgs {
        internal string Charset = null;
        internal int _ErrorCode = 0;
        internal string _Description = null;
        public int ErrorCode { get { return _ErrorCode; } }
        public string Description { get { return _Description; } }
    }

    public class JavascriptFunctionEventArgs : EventArgs {
        internal string Charset = null;
        internal string _Name = null;
        internal string _ReturnValue = null;
        public string Name { get { return _Name; } }
        public string ReturnValue { get { return _ReturnValue; } set { _ReturnValue = value; } }
    }
}
