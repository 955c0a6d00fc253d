namespace ScriptHosting
{
    /// <summary>
    /// What an engine assembly loaded by JavaScriptEngineHost exports: its first public type that
    /// implements this interface is created.
    /// </summary>
    public interface IJavaScriptEngine
    {
        void SetSink(IJavaScriptEngineSink sink);
        string Config(string setting);
        string Eval(string script, string sourceName);
        void AddFunction(string name);
        void AddVariable(string name, string value);
        void Interrupt();
        void GarbageCollect();
        void Close();
    }

    /// <summary>The way back from the engine: script calls of added functions, and errors.</summary>
    public interface IJavaScriptEngineSink
    {
        string FireFunction(string name, string[] paramsNames, string[] paramsValues);
        void FireError(int ErrorCode, string msg);
    }
}
