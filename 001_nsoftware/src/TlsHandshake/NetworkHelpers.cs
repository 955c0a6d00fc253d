/*
 * Static helpers for async chaining, name resolution, locked dictionary access, list searching,
 * socket endpoints, paths and text streams. The async helpers hand a task to an EventCallRunner
 * when the owner is one, and otherwise return it unchanged. Name resolution runs from
 * ResolveHostAddresses, which wraps lookup failures in MailException, through SelectAddress, which
 * picks the first address of the requested family, up to the string and local-host forms. The Sync
 * methods lock on an IDictionary's SyncRoot, and the list methods scan Common.ObjectList linearly
 * with null-aware equality. The rest read socket endpoints, move and combine paths through
 * Common.LocalFile, and wrap Common.StreamAdapter streams in readers and writers; none of the
 * methods keep state of their own.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake
{
    internal class NetworkHelpers
    {
        static public async Task YieldAsync(object owner)
        {
            // Task.Yield makes the caller's await suspend and resume asynchronously, even where
            // everything before it ran synchronously.
            await Task.Yield();
        }

        static public Task DelayAsync(object owner, int milliseconds)
        {
            return ChainTask(owner, Task.Delay(milliseconds));
        }

        static public Task ChainTask(object owner, Task task)
        {
            // Only an EventCallRunner owner changes the outcome; any other object, including null,
            // makes the `as` cast give null, so the task comes back as is.
            EventCallRunner runner = owner as EventCallRunner;
            if (runner == null)
            {
                return task;
            }

            return runner.RunAsync(task);
        }


        static public void ReleaseHandle(object handle)
        {
        }

        static public void ResetHandle(object handle)
        {
        }

        static public bool DictionaryContains<T0, T1>(System.Collections.Concurrent.ConcurrentDictionary<T0, T1> dictionary, T0 key)
        {
            return dictionary.ContainsKey(key);
        }

        static public object DictionaryGet<T0, T1>(System.Collections.Concurrent.ConcurrentDictionary<T0, T1> dictionary, T0 key)
        {
            // TryGetValue leaves value at default(T1) when the key is missing, so a missing key
            // and a stored default look the same to the caller; for int values both come back as a
            // boxed 0.
            T1 value = default(T1);
            dictionary.TryGetValue(key, out value);
            return value;
        }

        static public void DictionarySet<T0, T1>(System.Collections.Concurrent.ConcurrentDictionary<T0, T1> dictionary, T0 key, T1 value)
        {
            // The indexer adds the key or overwrites an existing value, so a duplicate key never
            // throws.
            dictionary[key] = value;
        }

        static public void DictionaryRemove<T0, T1>(System.Collections.Concurrent.ConcurrentDictionary<T0, T1> dictionary, T0 key)
        {
            T1 value;
            // TryRemove makes removing an absent key a silent no-op, and the removed value is
            // discarded.
            dictionary.TryRemove(key, out value);
        }

        static public void DictionaryClear<T0, T1>(System.Collections.Concurrent.ConcurrentDictionary<T0, T1> dictionary)
        {
            dictionary.Clear();
        }

        static public long GetUnixTimeMilliseconds()
        {
            // Ticks are 100-nanosecond units, so after the fixed offset is subtracted, dividing by
            // 10000 gives whole milliseconds; integer division drops the remainder, e.g. 25,000
            // ticks past the offset give 2.
            return (DateTime.UtcNow.Ticks - 621355968000000000L) / 10000;
        }

        static public void CopyBytes(byte[] source, int sourceIndex, byte[] destination, int destinationIndex, int length)
        {
            // Array.Copy throws when either range runs past its array, and it copies correctly
            // when source and destination are the same array with overlapping ranges.
            Array.Copy((System.Array)source, sourceIndex, (System.Array)destination, destinationIndex, length);
        }
        static public Thread GetCurrentThread()
        {
            return Thread.CurrentThread;
        }


        static public string GetLocalHostName()
        {
            return System.Net.Dns.GetHostName();
        }
        static public bool IsIPv6Address(System.Net.IPAddress address)
        {
            // Every family other than InterNetworkV6 counts as not IPv6 here, which the IPv4
            // branch of SelectAddress relies on.
            return address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6;
        }

        static public bool IsIPv6String(string address)
        {
            try
            {
                IPAddress ip = null;
                // Unparseable text returns false instead of throwing, and the catch turns any
                // other exception into false too.
                if (!IPAddress.TryParse(address, out ip))
                {
                    return false;
                }

                return ip.AddressFamily == AddressFamily.InterNetworkV6;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        static public IPAddress[] ResolveHostAddresses(string hostName)
        {
            IPAddress[] addresses = null;
            try
            {
                // Any failure of the DNS lookup, such as an unknown host, reaches callers only as
                // a MailException wrapping the original exception.
                addresses = System.Net.Dns.GetHostAddresses(hostName);
            }
            catch (System.Exception ex)
            {
                throw new MailException((System.Exception)ex);
            }

            return addresses;
        }

        static public IPAddress SelectAddress(IPAddress[] addresses, bool ipv6)
        {
            // Addresses are checked in the order DNS returned them and the first of the requested
            // family wins; with ipv6 false, any non-IPv6 address matches.
            for (int i = 0; i < addresses.Length; ++i)
            {
                if (ipv6 && IsIPv6Address(addresses[i]))
                {
                    return addresses[i];
                }
                else if (!ipv6 && !IsIPv6Address(addresses[i]))
                {
                    return addresses[i];
                }
            }

            // Reached for an empty array or when no address has the wanted family.
            return null;
        }

        static public IPAddress ResolveHostAddress(string hostName, bool ipv6)
        {
            // A null here means the host resolved but had no address of the wanted family, and it
            // becomes a MailException with code 0 that names the family.
            IPAddress ip = SelectAddress(ResolveHostAddresses(hostName), ipv6);
            if (ip != null)
            {
                return ip;
            }

            throw new MailException(0, "Could not detect an IPv" + (ipv6 ? "6" : "4") + " address for hostname \"" + hostName + "\".");
        }

        static public string ResolveHostAddressString(string hostName, bool ipv6)
        {
            return ResolveHostAddress(hostName, ipv6).ToString();
        }

        static public string[] ResolveHostAddressStrings(string hostName)
        {
            // The one-element array holding an empty string is the result both when the lookup
            // throws and when it finds no addresses, so callers always get at least one element.
            string[] ary = new string[1] { "" };
            try
            {
                IPAddress[] ips = null;
                ips = System.Net.Dns.GetHostAddresses(hostName);

                if (ips.Length > 0)
                {
                    ary = new string[ips.Length];
                }

                for (int i = 0; i < ips.Length; ++i)
                {
                    ary[i] = ips[i].ToString();
                }
            }
            catch (System.Exception)
            {
                ary = new string[1] { "" };
            }
            return ary;
        }

        static public string GetLocalAddress(bool ipv6)
        {
            // Resolves the machine's own host name through DNS, so it throws MailException when
            // the host has no address of the requested family.
            return ResolveHostAddressString(GetLocalHostName(), ipv6);
        }

        static public string GetLocalIPv4Address()
        {
            return GetLocalAddress(false);
        }



        // Synchronization
        static public object SyncGet(IDictionary dictionary, object key)
        {
            // Each Sync method holds the dictionary's SyncRoot only for this single call,
            // serializing it with any other code that locks the same root.
            lock (dictionary.SyncRoot) { return dictionary[key]; }
        }

        static public void SyncSet(IDictionary dictionary, object key, object value)
        {
            lock (dictionary.SyncRoot) { dictionary[key] = value; }
        }

        static public void SyncRemove(IDictionary dictionary, object key)
        {
            lock (dictionary.SyncRoot) { dictionary.Remove(key); }
        }

        static public void SyncClear(IDictionary dictionary)
        {
            lock (dictionary.SyncRoot) { dictionary.Clear(); }
        }

        static public bool SyncContains(IDictionary dictionary, object key)
        {
            lock (dictionary.SyncRoot) { return dictionary.Contains(key); }
        }

        // list helpers
        static public void ListInsertAt(Common.ObjectList list, int index, object item)
        {
            list.Insert(index, item);
        }

        static public int ListIndexOf(Common.ObjectList list, object item)
        {
            return ListIndexOfFrom(list, item, 0);
        }

        static public int ListIndexOfFrom(Common.ObjectList list, object item, int startIndex)
        {
            // A startIndex at or past Count returns -1 without comparing. Null matches only null;
            // otherwise the stored element's Equals decides, e.g. searching for null in [a, null,
            // null] from 0 gives 1.
            for (int i = startIndex; i < list.Count; ++i)
            {
                object current = list[i];
                if ((current == null && item == null) || (current != null && current.Equals(item)))
                {
                    return i;
                }
            }

            return -1;
        }

        static public int ListLastIndexOf(Common.ObjectList list, object item)
        {
            // Uses the same matching rule as ListIndexOfFrom but scans from the end, so for [a, b,
            // a] and a the result is 2; an empty list gives -1.
            for (int i = list.Count - 1; i >= 0; --i)
            {
                object current = list[i];
                if ((current == null && item == null) || (current != null && current.Equals(item)))
                {
                    return i;
                }
            }

            return -1;
        }

        static public System.Collections.IEnumerator GetKeysEnumerator(System.Collections.IDictionary dictionary)
        {
            // A Hashtable is shallow-cloned first, so the returned enumerator walks a snapshot of
            // its keys and is not invalidated when the original changes during enumeration; other
            // dictionaries are enumerated live.
            if (dictionary is System.Collections.Hashtable)
            {
                dictionary = (System.Collections.Hashtable)((System.Collections.Hashtable)dictionary).Clone();
            }

            return GetEnumeratorOf(dictionary.Keys);
        }

        static public System.Collections.IEnumerator GetEnumeratorOf(System.Collections.ICollection collection)
        {
            return collection.GetEnumerator();
        }

        static public int GetCount(System.Collections.IDictionary dictionary)
        {
            return dictionary.Count;
        }

        static public int GetLocalPort(System.Net.Sockets.Socket socket)
        {
            // A null socket or one without a local endpoint yields 0 instead of throwing;
            // otherwise the endpoint must be an IPEndPoint, or the cast throws.
            if (socket == null)
            {
                return 0;
            }
            if (socket.LocalEndPoint == null)
            {
                return 0;
            }

            System.Net.IPEndPoint ip = (IPEndPoint)socket.LocalEndPoint;
            return ip.Port;
        }

        static public string GetLocalAddressString(System.Net.Sockets.Socket socket)
        {
            // Same rule as GetLocalPort, with an empty string as the result when there is no
            // socket or local endpoint.
            if (socket == null)
            {
                return "";
            }
            if (socket.LocalEndPoint == null)
            {
                return "";
            }

            System.Net.IPEndPoint ip = (IPEndPoint)socket.LocalEndPoint;
            return ip.Address.ToString();
        }

        static public bool MovePathObjects(Common.LocalFile source, Common.LocalFile destination)
        {
            return MovePath(source.GetPath(), destination.GetPath());
        }

        static public bool MovePath(string sourcePath, string destinationPath)
        {
            Common.LocalFile dest = new Common.LocalFile(destinationPath);
            Common.LocalFile file = new Common.LocalFile(sourcePath);
            // A source directory is moved inside destinationPath under its own name. A source file
            // with an existing destination directory is renamed into it under its own name, e.g.
            // a/b.txt into c gives c/b.txt. Anything else is renamed to destinationPath itself.
            if (file.IsDirectory())
            {
                // Directory.Move throws rather than reporting failure, so this branch returns true
                // whenever it returns at all.
                System.IO.Directory.Move(sourcePath, System.IO.Path.Combine(destinationPath, file.GetName()));
                return true;
            }
            else if (dest.IsDirectory())
            {
                return file.RenameTo(new Common.LocalFile(System.IO.Path.Combine(destinationPath, file.GetName())));
            }

            return file.RenameTo(dest);
        }

        static public string CombinePaths(string basePath, string relativePath)
        {
            // A null or empty side returns the other one unchanged, and a relative path starting
            // with a slash or backslash is treated as rooted and returned without the base.
            if (basePath == null || basePath.Length == 0) { return relativePath; }
            if (relativePath == null || relativePath.Length == 0) { return basePath; }
            if (relativePath.StartsWith("\\", StringComparison.Ordinal) || relativePath.StartsWith("/", StringComparison.Ordinal)) { return relativePath; }
            basePath = basePath.Replace("\\\\", "/");
            relativePath = relativePath.Replace("\\\\", "/");

            string path = basePath;
            // Exactly one / joins the parts, e.g. dir and x.txt give dir/x.txt before the
            // replacement below; a base that already ends in / gets no second one.
            if (!path.EndsWith("/", StringComparison.Ordinal)) { path += "/"; }
            path += relativePath;
            // Every / in the joined path, including any that came from the inputs, is replaced
            // with a value derived from Common.LocalFile.Separator.
            return path.Replace("/", Common.LocalFile.Separator.Replace("\\\\", "\\\\\\\\"));
        }

        static public string GetRemoteAddressString(System.Net.Sockets.Socket socket)
        {
            // An unconnected socket has no remote endpoint and yields an empty string, as does a
            // null socket.
            if (socket == null || socket.RemoteEndPoint == null)
            {
                return "";
            }

            return ((IPEndPoint)socket.RemoteEndPoint).Address.ToString();
        }

        static public int GetRemotePort(System.Net.Sockets.Socket socket)
        {
            // Yields 0 for a null or unconnected socket; otherwise the endpoint is cast to
            // IPEndPoint.
            if (socket == null || socket.RemoteEndPoint == null)
            {
                return 0;
            }

            return ((IPEndPoint)socket.RemoteEndPoint).Port;
        }

        static public bool IsValidPathSafe(string path)
        {
            // Any exception while building or validating the LocalFile counts as an invalid path,
            // so this method returns false instead of throwing.
            try
            {
                Common.LocalFile file = new Common.LocalFile(path);
                return file.IsValid();
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        static public TextReader CreateTextReader(Common.StreamAdapter adapter)
        {
            // A StreamReader built without an encoding reads UTF-8 and honours a byte-order mark
            // at the start of the stream.
            return new System.IO.StreamReader(Common.StreamAdapter.GetStream(adapter));
        }

        static public TextReader CreateTextReaderWithEncoding(Common.StreamAdapter adapter, string charset)
        {
            try
            {
                // Encoding.GetEncoding throws for an unknown charset name, and the catch then
                // falls back to the default reader, so a bad charset never fails the call.
                return new System.IO.StreamReader(Common.StreamAdapter.GetStream(adapter), Encoding.GetEncoding(charset));
            }
            catch
            {
                return new System.IO.StreamReader(Common.StreamAdapter.GetStream(adapter));
            }
        }

        static public TextWriter CreateTextWriter(Common.StreamAdapter adapter)
        {
            return new System.IO.StreamWriter(Common.StreamAdapter.GetStream(adapter));
        }

        static public TextWriter CreateTextWriterWithEncoding(Common.StreamAdapter adapter, string charset)
        {
            try
            {
                // An unknown charset falls back to StreamWriter's default UTF-8 encoding instead
                // of failing.
                return new System.IO.StreamWriter(Common.StreamAdapter.GetStream(adapter), Encoding.GetEncoding(charset));
            }
            catch
            {
                return new System.IO.StreamWriter(Common.StreamAdapter.GetStream(adapter));
            }
        }

        static public long GetRemainingLength(Common.StreamAdapter adapter)
        {
            // Length minus Position is tried first. If that throws IOException or
            // NotSupportedException (a stream that cannot seek), Available() is used, and 0 is
            // returned when both fail.
            try
            {
                var stream = adapter.baseStream;
                // For a seekable stream with Length 100 at Position 40, this gives 60.
                return stream.Length - stream.Position;
            }
            catch (System.IO.IOException)
            {
            }
            catch (System.NotSupportedException)
            {
            }

            try
            {
                return adapter.Available();
            }
            catch (System.IO.IOException)
            {
            }
            catch (System.NotSupportedException)
            {
            }

            return 0;
        }

        static public bool IsValidPath(string path)
        {
            // Unlike IsValidPathSafe, null, empty and NUL-containing paths are rejected before a
            // LocalFile is built, and exceptions from LocalFile are not caught.
            if (path == null || path.Length == 0) { return false; }
            if (path.IndexOf('\u0000') >= 0) { return false; }
            return new Common.LocalFile(path).IsValid();
        }
    }
}
