namespace ibe160C {
    // Thread helpers of the components.
    internal static class wx {
        /// <summary>Waits up to ms milliseconds on the locked object, letting others take the lock meanwhile.</summary>
        public static void J(object locked, int ms) {
            System.Threading.Monitor.Wait(locked, ms);
        }
    
        /// <summary>Keys of the table.</summary>
        public static System.Collections.IEnumerator A(System.Collections.IDictionary table) {
            return new System.Collections.ArrayList(table.Keys).GetEnumerator();
        }

        /// <summary>Number of entries in the table.</summary>
        public static int l(System.Collections.Hashtable table) {
            return table.Count;
        }

        /// <summary>Value stored under the key; null when none.</summary>
        public static object M(System.Collections.IDictionary table, object key) {
            return table[key];
        }

        /// <summary>Stores the value under the key; returns the value stored before.</summary>
        public static object M(System.Collections.Hashtable table, string key, object value) {
            object old = table[key];
            table[key] = value;
            return old;
        }

        /// <summary>The running thread.</summary>
        public static System.Threading.Thread o() {
            return System.Threading.Thread.CurrentThread;
        }

        /// <summary>Moves a file (replacing the target); whether it was moved.</summary>
        public static bool W(FilePath source, FilePath target) {
            try {
                if (System.IO.File.Exists(target.ww())) System.IO.File.Delete(target.ww());
                System.IO.File.Move(source.ww(), target.ww());
                return true;
            } catch (System.Exception ex) when (ex is System.IO.IOException || ex is System.UnauthorizedAccessException) {
                return false;
            }
        }

        /// <summary>Wakes the threads waiting (J) on the object.</summary>
        public static void i(object locked) {
            lock (locked) System.Threading.Monitor.PulseAll(locked);
        }
    
        /// <summary>A text reader over the stream in the named character set.</summary>
        public static System.IO.StreamReader cs(EngineStream stream, string encoding) {
            return new System.IO.StreamReader((System.IO.Stream)stream, string.IsNullOrEmpty(encoding) ? System.Text.Encoding.UTF8 : System.Text.Encoding.GetEncoding(encoding));
        }
    }
}
