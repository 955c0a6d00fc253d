/*
 * Collects redirect notifications and delivers them later to the client's HandleRedirect. Each
 * notification is a connection id, a URL and a body, kept at one index across three parallel
 * lists. Enqueue records an entry and marks the queue pending. Flush runs under the shared lock:
 * it replays pending entries in arrival order, empties the lists and wakes any threads waiting on
 * that lock.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Asn1Support;

namespace CertificateTools {
  internal class DeferredSendQueue
  {
      private OAuthClient client;
      private Object syncRoot;

      /// <summary>
      /// Holds StateIdle or StatePending. The literals 0 and 1 used in the methods below mean the
      /// same values.
      /// </summary>
      private int state;

      private const int StateIdle = 0;

      private const int StatePending = 1;

      private ObjectList connectionIds = new ObjectList();
      private ObjectList urls = new ObjectList();
      private ObjectList bodies = new ObjectList();

      internal DeferredSendQueue(OAuthClient owner, Object lockObject)
      {
          client = owner;
          syncRoot = lockObject;
      }

      internal void Flush()
      {
          lock (syncRoot)
          {
              int previousState = state;
              // The state is reset before the handlers run, so anything that reads IsEmpty during
              // the replay already sees the queue as idle.
              state = 0;
              if (previousState == 1)
              {
                for (int i = 0; i < urls.Count; i++) {
                  client.HandleRedirect(connectionIds[i].ToString(), urls[i].ToString(), bodies[i].ToString());
                }
                urls.Clear();
                bodies.Clear();
                connectionIds.Clear();
              }
              // Waiters are woken on every Flush, even when nothing was pending.
              ThreadWaiter.NotifyAll(syncRoot);
          }
      }

      internal bool IsEmpty()
      {
          return state == 0;
      }

      /// <summary>
      /// The three Add calls must stay together and in this order so that index i refers to the
      /// same notification in all three lists.
      /// </summary>
      internal void Enqueue(String connectionId, String url, String body)
      {
          state = 1;
          connectionIds.Add(connectionId);
          urls.Add(url);
          bodies.Add(body);
      }

  }
}
