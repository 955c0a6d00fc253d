/*
 * Walks an ObjectListBase by index, starting at -1, before the first item. MoveNext advances and
 * reports whether the position is below Count. Current reads the collection live on each access.
 */
using System;
using System.Collections;
using System.Collections.Generic;
namespace Core {
    public class ObjectListEnumerator : IEnumerator {
        protected internal ObjectListBase Collection;
        protected internal int Position;

        protected internal object GetCurrentItem() {
            object item;
            // Past the end, Current yields null instead of throwing.
            if (Position < Collection.Count) {
                item = Collection[Position];
            } else {
                item = null;
            }
            return item;
        }

        public ObjectListEnumerator(ObjectListBase collection) {
            Collection = collection;
            Position = -1;
        }

        public void Reset() {
            Position = -1;
        }

        public bool MoveNext() {
            // Keeps increasing on repeated calls past the end, so MoveNext keeps returning false
            // until Reset.
            Position++;
            bool hasItem = Position < Collection.Count;
            return hasItem;
        }

        public object Current {
            get {
                return GetCurrentItem();
            }
        }
    }
}
