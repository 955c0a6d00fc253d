/*
 * Resolves XML element and attribute names against namespace declarations, and tracks the scopes
 * in which those declarations apply. The two DocumentLoader state machines drive asynchronous
 * lookups: one splits an attribute name at its colon and resolves its prefix, and the other checks
 * and updates the loader's namespaceFrames stack as elements open and close. QualifiedName holds
 * the resolved parts, and can match a query against any of three textual forms. ScopeStack2 keeps
 * one declaration list per element scope, and NameTable interns character ranges so that repeated
 * names share one string instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
namespace TlsHandshake
{
   internal partial class DocumentLoader : LicenseChecker
   {
      /// <summary>
      /// Resumable body of the attribute-name lookup: State 0 means it is suspended on the
      /// namespace await, -1 means it is running, and -2 means it is finished; any other value is a
      /// fresh start.
      /// </summary>
      [StructLayout(LayoutKind.Auto)]
      private struct GetAttributeValueState : IAsyncStateMachine
      {
         public int State;
         
         public AsyncTaskMethodBuilder<QualifiedName> Builder;
         
         public string Prefix;
         
         public DocumentLoader Owner;
         
         private string first;
         
         private string prefix;
         
         private ConfiguredTaskAwaitable<string>.ConfiguredTaskAwaiter awaiter;
         
         void IAsyncStateMachine.MoveNext()
         {
            int currentState = State;
            DocumentLoader loader = Owner;
            QualifiedName result;
            try
            {
               string namespaceUri;
               int colon;
               ConfiguredTaskAwaitable<string>.ConfiguredTaskAwaiter awaiter;
               if (currentState != 0)
               {
                  first = Prefix;
                  namespaceUri = "";
                  prefix = "";
                  // Only a colon after the first character splits the name. "xml:lang" gives
                  // prefix "xml" and local part from StringUtil._05G, while "lang" or ":x" keep an
                  // empty prefix and the whole text in first.
                  colon = Prefix.IndexOf(':');
                  if (colon > 0)
                  {
                     prefix = StringUtil._Cad(Prefix, 0, colon);
                     if (prefix.Equals("xml"))
                     {
                        namespaceUri = "http://www.w3.org/XML/1998/namespace";
                     }
                     first = StringUtil._05G(Prefix, colon + 1);
                  }
                  // The reserved "xml" prefix is never looked up; the call still runs, but with an
                  // empty prefix.
                  awaiter = loader.ResolveAttributeNamespaceAsync(prefix.Equals("xml") ? "" : prefix).ConfigureAwait(false).GetAwaiter();
                  if (!awaiter.IsCompleted)
                  {
                     // Saving the awaiter in the struct before AwaitUnsafeOnCompleted lets the
                     // resumed MoveNext take the else branch and read it back.
                     int suspended = 0;
                     currentState = suspended;
                     State = suspended;
                     this.awaiter = awaiter;
                     Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                     return;
                  }
               }
               else
               {
                  awaiter = this.awaiter;
                  this.awaiter = default(ConfiguredTaskAwaitable<string>.ConfiguredTaskAwaiter);
                  int running = -1;
                  currentState = running;
                  State = running;
               }
               // For "xml" the fixed W3C namespace replaces whatever the await returned, so an
               // "xml:" attribute always gets that URI.
               namespaceUri = prefix.Equals("xml") ? "http://www.w3.org/XML/1998/namespace" : awaiter.GetResult();
               // The untouched input text is kept as the qualified form, not rebuilt from prefix
               // and local part.
               result = new QualifiedName(prefix, first, namespaceUri, Prefix);
            }
            catch (Exception exception)
            {
               // first and prefix are cleared on both exit paths so the finished machine holds no
               // strings.
               State = -2;
               first = null;
               prefix = null;
               Builder.SetException(exception);
               return;
            }
            State = -2;
            first = null;
            prefix = null;
            Builder.SetResult(result);
         }
         
         [DebuggerHidden]
         void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
         {
            Builder.SetStateMachine(stateMachine);
         }
      }
      /// <summary>
      /// Resumable element-name lookup. With usePeek true it resolves the name and pushes it onto
      /// namespaceFrames. With usePeek false it checks the top frame, as when an element closes.
      /// States 0 and 1 both mean suspended, and they record which mode was active.
      /// </summary>
      [StructLayout(LayoutKind.Auto)]
      private struct ScopeLookupStateMachine : IAsyncStateMachine
      {
         public int state;
         
         public AsyncTaskMethodBuilder<QualifiedName> builder;
         
         public bool usePeek;
         
         public DocumentLoader owner;
         
         public string prefix;
         
         private ConfiguredTaskAwaitable<QualifiedName>.ConfiguredTaskAwaiter awaiter;
         
         void IAsyncStateMachine.MoveNext()
         {
            int currentState = state;
            DocumentLoader loader = owner;
            QualifiedName result;
            try
            {
               QualifiedName name = null;
               ConfiguredTaskAwaitable<QualifiedName>.ConfiguredTaskAwaiter pending = default(ConfiguredTaskAwaitable<QualifiedName>.ConfiguredTaskAwaiter);
               bool push;
               bool done = false;
               if (currentState == 0 || currentState == 1)
               {
                  // The suspended state encodes the mode, because the push flag is a local and
                  // would otherwise be lost across the await.
                  push = currentState == 0;
                  pending = awaiter;
                  awaiter = default(ConfiguredTaskAwaitable<QualifiedName>.ConfiguredTaskAwaiter);
                  int running = -1;
                  currentState = running;
                  state = running;
               }
               else
               {
                  push = usePeek;
                  if (!usePeek)
                  {
                     try
                     {
                        // In the closing mode an empty or failing frame stack is reported as an
                        // unbalanced tag that names the prefix argument.
                        name = loader.namespaceFrames.Peek();
                     }
                     catch (Exception)
                     {
                        throw new MailException(ErrorInvalidState, UnbalancedTagMessage + prefix);
                     }
                     // When the top frame's qualified text equals the requested name, that frame
                     // is popped and returned as is, with no new resolution.
                     if (name.QualifiedName2.Equals(prefix))
                     {
                        loader.namespaceFrames.Pop();
                        done = true;
                     }
                  }
                  if (!done)
                  {
                     // Reached when opening, or when closing a name that is not on top; in the
                     // latter case the name is resolved but the stack is left unchanged.
                     pending = loader.ResolveQualifiedNameAsync(prefix).ConfigureAwait(false).GetAwaiter();
                     if (!pending.IsCompleted)
                     {
                        int suspended = push ? 0 : 1;
                        currentState = suspended;
                        state = suspended;
                        awaiter = pending;
                        builder.AwaitUnsafeOnCompleted(ref pending, ref this);
                        return;
                     }
                  }
               }
               if (!done)
               {
                  name = pending.GetResult();
                  if (push)
                  {
                     // Only the opening mode records the resolved name, so a later close of the
                     // same text can pop it.
                     loader.namespaceFrames.Push(name);
                  }
               }
               result = name;
            }
            catch (Exception exception)
            {
               state = -2;
               builder.SetException(exception);
               return;
            }
            state = -2;
            builder.SetResult(result);
         }
         
         [DebuggerHidden]
         void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
         {
            builder.SetStateMachine(stateMachine);
         }
      }
   }
   /// <summary>
   /// Parts of a resolved XML name; QualifiedName2 is the prefixed text form, such as "a:b".
   /// </summary>
   internal class QualifiedName
   {
      public string LocalName;
      
      public string Prefix;
      
      public string NamespaceUri;
      
      public string QualifiedName2;
      
      public QualifiedName()
      {
         LocalName = "";
         Prefix = "";
         NamespaceUri = "";
         QualifiedName2 = "";
      }
      
      public QualifiedName(string name)
      {
         LocalName = name;
         Prefix = "";
         NamespaceUri = "";
         QualifiedName2 = name;
      }
      
      /// <summary>
      /// Derives QualifiedName2 through SetPrefix, so prefix must be non-null.
      /// </summary>
      public QualifiedName(string prefix, string localName, string namespaceUri)
      {
         LocalName = localName;
         NamespaceUri = namespaceUri;
         SetPrefix(prefix);
      }
      
      /// <summary>
      /// Stores all four parts as given, with no check that the qualified text agrees with prefix
      /// and local name.
      /// </summary>
      public QualifiedName(string prefix, string localName, string namespaceUri, string qualifiedName)
      {
         LocalName = localName;
         Prefix = prefix;
         NamespaceUri = namespaceUri;
         QualifiedName2 = qualifiedName;
      }
      
      public QualifiedName(QualifiedName other)
      {
         LocalName = other.LocalName;
         Prefix = other.Prefix;
         NamespaceUri = other.NamespaceUri;
         QualifiedName2 = other.QualifiedName2;
      }
      
      public string GetFullPath()
      {
         string text = LocalName;
         if (NamespaceUri.Length > 0 && !NamespaceUri.EndsWith("/", StringComparison.Ordinal))
         {
            text = "/" + text;
         }

         text = NamespaceUri + text;
         return text;
      }
      
      /// <summary>
      /// Keeps QualifiedName2 consistent: prefix "p" with local "x" gives "p:x", and an empty
      /// prefix gives "x".
      /// </summary>
      public void SetPrefix(string prefix)
      {
         Prefix = prefix;
         if (Prefix.Length > 0)
         {
            QualifiedName2 = Prefix + ":" + LocalName;
         }
         else
         {
            QualifiedName2 = LocalName;
         }
      }
      
      public void SetLocalName(string localName)
      {
         LocalName = localName;
         // Re-applying the current prefix rebuilds QualifiedName2 for the new local name.
         SetPrefix(Prefix);
      }
      
      /// <summary>
      /// A match on the qualified text, the local name, or the namespace-joined path is accepted.
      /// The case-insensitive branch makes the same three checks through StringUtil._f4b.
      /// </summary>
      public bool Matches(string name, bool caseSensitive)
      {
         if (caseSensitive)
         {
            if (!QualifiedName2.Equals(name) && !LocalName.Equals(name))
            {
               return name.Equals(GetFullPath());
            }
            return true;
         }
         if (!StringUtil._f4b(QualifiedName2, name) && !StringUtil._f4b(LocalName, name))
         {
            return StringUtil._f4b(name, GetFullPath());
         }
         return true;
      }
   }
   /// <summary>
   /// Stack of namespace-declaration lists, one slot per element scope. A scope that declares
   /// nothing holds either a null slot or no slot yet. pendingScopes counts pushed scopes that have
   /// no slot, so elements without declarations cost no list.
   /// </summary>
   internal class ScopeStack2
   {
      private IList<XmlNamespace> currentList;
      
      private int pendingScopes;
      
      private IList<IList<XmlNamespace>> scopes = new List<IList<XmlNamespace>>();
      
      public IList<XmlNamespace> GetCurrentList()
      {
         return currentList;
      }
      
      public void Reset()
      {
         scopes.Clear();
         currentList = null;
         pendingScopes = 0;
      }
      
      public void Add2(XmlNamespace ns)
      {
         if (currentList == null)
         {
            // With no pending scope, a null innermost slot is the placeholder of the scope now open.
            bool fill = pendingScopes == 0 && scopes.Count > 0 && scopes[scopes.Count - 1] == null;
            // Pending scopes are materialised only now: two pushes then an Add2 add one null
            // placeholder plus one new list, leaving one slot per pushed scope.
            if (pendingScopes > 0)
            {
               for (int i = 0; i < pendingScopes - 1; i++)
               {
                  scopes.Add(null);
               }
               pendingScopes = 0;
            }
            currentList = new List<XmlNamespace>();
            if (fill) scopes[scopes.Count - 1] = currentList;
            else scopes.Add(currentList);
         }
         currentList.Add(ns);
      }
      
      /// <summary>
      /// Defers slot creation; the next Add2 in this scope allocates the list.
      /// </summary>
      public void PushScope()
      {
         currentList = null;
         pendingScopes++;
      }
      
      public void PopScope()
      {
         bool flag = false;
         // A pending scope owns no slot, so closing it removes nothing. Only when the last pending
         // scope closes does currentList fall back to the enclosing scope's slot, which may be a
         // null placeholder.
         if (pendingScopes > 0)
         {
            pendingScopes--;
            if (pendingScopes != 0)
            {
               return;
            }
            flag = true;
         }
         int count = scopes.Count;
         // A materialised scope owns the innermost slot, which is removed before falling back to
         // the previous slot.
         if (!flag && count > 0)
         {
            count--;
            scopes.RemoveAt(count);
         }
         currentList = ((count > 0) ? scopes[count - 1] : null);
      }
      
      /// <summary>
      /// Searches from the innermost scope outward, so an inner declaration shadows an outer one
      /// with the same prefix; a null prefix is compared as "". Returns null when no scope declares
      /// it.
      /// </summary>
      public XmlNamespace Find(string prefix)
      {
         if (prefix == null)
         {
            prefix = "";
         }
         for (int index = scopes.Count - 1; index >= 0; index--)
         {
            IList<XmlNamespace> list = scopes[index];
            if (list == null)
            {
               continue;
            }
            for (int i = 0; i < list.Count; i++)
            {
               XmlNamespace ns = list[i];
               if (prefix.Equals(ns.GetPrefix()))
               {
                  return ns;
               }
            }
         }
         return null;
      }
   }
   /// <summary>
   /// Interning table of chained buckets. The bucket count is always a power of two, starting at
   /// 32, so hash &amp; mask picks the bucket, and it is non-negative even for negative hashes.
   /// </summary>
   internal class NameTable
   {
      private Entry[] entries;
      
      private int count;
      
      private int mask;
      
      private int hashSeed;
      
      public NameTable()
      {
         mask = 31;
         entries = new Entry[mask + 1];
         // Seeding from TickCount varies the hash, and so the bucket layout, between table
         // instances.
         hashSeed = Environment.TickCount;
      }
      
      /// <summary>
      /// end is exclusive, and a zero or negative length yields "". A second call over the same
      /// characters, from any builder, returns the same string instance.
      /// </summary>
      public string Intern(StringBuilder text, int start, int end)
      {
         int length = end - start;
         if (length <= 0)
         {
            return "";
         }
         // The integer arithmetic wraps silently on overflow under default unchecked settings. The
         // three trailing shifts mix high bits down into the bits that mask keeps.
         int hash = hashSeed + length;
         hash += (text[start] ^ (hash << 7));
         for (int i = start + 1; i < end; i++)
         {
            hash += (text[i] ^ (hash << 7));
         }
         hash -= hash >> 17;
         hash -= hash >> 11;
         hash -= hash >> 5;
         Entry entry;
         for (entry = entries[hash & mask]; entry != null; entry = entry.Next)
         {
            // The stored hash is compared first so that the character-by-character comparison runs
            // only on likely matches.
            if (entry.HashCode == hash && MatchesRange(entry.Value, text, start, end))
            {
               return entry.Value;
            }
         }
         return AddEntry(text.ToString(start, length), hash);
      }
      
      private string AddEntry(string value, int hash)
      {
         int index = hash & mask;
         Entry newSym = new Entry(value, hash, entries[index]);
         entries[index] = newSym;
         // Grows when the table holds one entry per bucket: with 32 buckets, count is 31 when the
         // 32nd entry is added, so the table doubles to 64.
         if (count++ == mask)
         {
            Grow();
         }
         return value;
      }
      
      /// <summary>
      /// Relinks the existing Entry objects into the larger array without copying them, which
      /// reverses the order within each chain.
      /// </summary>
      private void Grow()
      {
         int newMask = (mask << 1) + 1;
         Entry[] array = new Entry[newMask + 1];
         Entry[] oldEntries = entries;
         foreach (Entry entry in oldEntries)
         {
            Entry current = entry;
            while (current != null)
            {
               int index = current.HashCode & newMask;
               Entry sym = current.Next;
               current.Next = array[index];
               array[index] = current;
               current = sym;
            }
         }
         entries = array;
         mask = newMask;
      }
      
      /// <summary>
      /// Length is checked first, so ranges of different lengths never compare characters.
      /// </summary>
      public static bool MatchesRange(string value, StringBuilder text, int start, int end)
      {
         int length = end - start;
         if (length != value.Length)
         {
            return false;
         }
         for (int i = 0; i < length; i++)
         {
            if (value[i] != text[start + i])
            {
               return false;
            }
         }
         return true;
      }
      
      internal class Entry
      {
         public string Value;
         
         public int HashCode;
         
         public Entry Next;
         
         public Entry(string value, int hashCode, Entry next)
         {
            Value = value;
            HashCode = hashCode;
            Next = next;
         }
      }
   }
}
