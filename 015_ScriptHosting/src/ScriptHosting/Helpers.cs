namespace ScriptHosting
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.IO;
    using System.Text;
    using System.Threading;

    internal static class ThreadHelper
    {
        /// <summary>Waits on the held lock, releasing it meanwhile so the other thread can go on.</summary>
        public static void Wait(object syncObj, int milliseconds)
        {
            Monitor.Wait(syncObj, milliseconds);
        }
    }

    internal static class ConfigHelper
    {
        /// <summary>The node id: this machine's name.</summary>
        public static string w()
        {
            return Environment.MachineName;
        }
    }

    internal class RawList : ArrayList
    {
    }

    /// <summary>The NamedValue arguments of the function being called.</summary>
    internal sealed class FunctionArgumentList : RawList
    {
    }

    internal delegate object ObjectConverter(object o);

    /// <summary>Text to bytes and back in the components' charset.</summary>
    internal static class CharsetCodec
    {
        internal static readonly Encoding Charset = Encoding.UTF8;

        public static byte[] GetBytes(string text)
        {
            return Charset.GetBytes(text);
        }

        public static string GetString(byte[] bytes)
        {
            return Charset.GetString(bytes);
        }
    }

    /// <summary>A file opened for reading.</summary>
    internal sealed class FileReader
    {
        private readonly FileStream stream;

        public FileReader(string path)
        {
            this.stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            return this.stream.Read(buffer, offset, count);
        }

        public void Close()
        {
            this.stream.Close();
        }
    }

    /// <summary>A file's attributes.</summary>
    internal sealed class FileDetails
    {
        private readonly FileInfo info;

        public FileDetails(string path)
        {
            this.info = new FileInfo(path);
        }

        public long GetLength()
        {
            return this.info.Length;
        }
    }

    /// <summary>The About property's editor: there is nothing to edit, the value stays as it is.</summary>
    public abstract class UITypeEditorBase : UITypeEditor
    {
        protected object b(int product, ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            return value;
        }
    }
}
