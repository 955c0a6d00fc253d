namespace ScriptHosting
{
    using System;

    /// <summary>
    /// Base of the script engines: the component's sync object and the Config() dispatch to ReadSetting.
    /// </summary>
    internal abstract class ComponentBase
    {
        private object syncRoot;
        private ComponentException lastError;

        protected ComponentBase(object syncRoot)
        {
            this.syncRoot = syncRoot;
        }

        /// <summary>Whether the licence check may be skipped: never.</summary>
        internal static bool A()
        {
            return false;
        }

        internal object GetSyncRoot()
        {
            return this.syncRoot;
        }

        internal void SetSyncRoot(object value)
        {
            this.syncRoot = value;
        }

        /// <summary>The charset of the component's text, the one CharsetCodec uses.</summary>
        internal string GetCharset()
        {
            return CharsetCodec.Charset.WebName;
        }

        /// <summary>Keeps an error raised by an event handler, which must not reach the script.</summary>
        internal void RecordError(ComponentException e)
        {
            this.lastError = e;
        }

        /// <summary>Config("name") reads a setting, Config("name=value") writes it.</summary>
        internal string Config(string setting)
        {
            return this.ReadSetting(new SettingRequest(setting));
        }

        protected internal virtual string ReadSetting(SettingRequest request)
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// The engine base: stopping, releasing and error reporting, overridden by each engine.
    /// </summary>
    internal abstract class ScriptEngineBase : ComponentBase, IDisposable
    {
        protected ScriptEngineBase(object syncRoot) : base(syncRoot)
        {
        }

        public virtual void Stop()
        {
        }

        public virtual void Release(bool flag)
        {
        }

        public virtual void FireError(int n, string p2)
        {
        }

        public void Dispose()
        {
            this.Release(true);
        }
    }

    internal class ComponentException : Exception
    {
        private readonly int code;

        public ComponentException(int code, string message) : base(message)
        {
            this.code = code;
        }

        public ComponentException(Exception inner, int code, string message) : base(message, inner)
        {
            this.code = code;
        }

        public int GetCode()
        {
            return this.code;
        }

        public string GetDescription()
        {
            return this.Message;
        }
    }

    /// <summary>An engine error with its code.</summary>
    internal sealed class EngineException : ComponentException
    {
        public EngineException(int code, string message) : base(code, message)
        {
        }
    }

    /// <summary>
    /// One Config() string: "name" reads the setting, "name=value" writes it.
    /// </summary>
    internal sealed class SettingRequest
    {
        private readonly string name;
        private readonly string value;

        public SettingRequest(string setting)
        {
            int i = setting.IndexOf('=');
            this.name = (i < 0 ? setting : setting.Substring(0, i)).Trim();
            this.value = i < 0 ? null : setting.Substring(i + 1).Trim();
        }

        public bool IsName(string key)
        {
            return string.Equals(this.name, key, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>True for a read.</summary>
        public bool IsQuery()
        {
            return this.value == null;
        }

        public string GetValue()
        {
            return this.value;
        }

        public bool GetBool()
        {
            return this.value == "1" || string.Equals(this.value, "true", StringComparison.OrdinalIgnoreCase);
        }
    }
}
