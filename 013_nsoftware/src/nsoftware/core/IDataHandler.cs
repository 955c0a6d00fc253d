/*
 * Declares three callback contracts, each made of overloaded Handle, Notify, Complete or Dispatch
 * methods that take ips62t values, int indexes, positions or byte arrays. A fourth contract is a
 * predicate that tests an ips62t against an ips62g. Callers choose an overload by argument shape.
 * No call order is imposed here.
 */
namespace nsoftware.core {
    interface IDataHandler {
        /// <summary>
        /// Overloads differ only in parameter types and order. Reordering parameters therefore
        /// changes which member a call binds to.
        /// </summary>
        void Handle(int index, j2cs.ips62t value); void Handle(j2cs.ips62t first, int index, j2cs.ips62t second); void Handle(j2cs.ips62t first, j2cs.ips62t second); void Handle(j2cs.ips62t value, bool[] flags); void Handle(j2cs.ips62t first, j2cs.ips62t second, j2cs.ips62t third, j2cs.ips62t fourth, j2cs.ips62t fifth, bool flag); void Handle(int index, long position, byte[] data); void Notify(int index); void Notify(j2cs.ips62t first, int index, j2cs.ips62t second); void Notify(int index, j2cs.ips62t value); void Complete(int index, j2cs.ips62t value); void Handle(int index); 
    }

    interface IStreamHandler {
        /// <summary>
        /// A class implementing this and the first contract can satisfy identical signatures with
        /// one method, unless it implements them explicitly.
        /// </summary>
        void Handle(j2cs.ips62t first, int index, j2cs.ips62t second); void Handle(int index, j2cs.ips62t value); void Handle(j2cs.ips62t first, j2cs.ips62t second); void Notify(int index, j2cs.ips62t value); void Handle(); void Handle(long position, byte[] data, bool flag); void Handle(int index, j2cs.ips62t value, int count); void Notify(); 
    }

    interface IRecordHandler {
        /// <summary>
        /// The two five-argument Handle overloads stay distinct only because the fourth slot is an
        /// int in one of them.
        /// </summary>
        void Handle(j2cs.ips62t first, int index, j2cs.ips62t second); void Handle(int index, j2cs.ips62t value); void Handle(j2cs.ips62t first, j2cs.ips62t second, j2cs.ips62t third, j2cs.ips62t fourth, j2cs.ips62t fifth); void Handle(j2cs.ips62t first, j2cs.ips62t second, j2cs.ips62t third, int index, j2cs.ips62t fourth); void Handle(j2cs.ips62t first, j2cs.ips62t second, bool[] flags); void Notify(int index, j2cs.ips62t value); void Complete(int index, j2cs.ips62t value); void Dispatch(int index, j2cs.ips62t value); void Handle(j2cs.ips62t value); void Handle(); void Handle(int index); 
    }
}

namespace nsoftware.core.j2cs {
    interface IMatcher {
        /// <summary>
        /// Implementers decide from context whether target matches.
        /// </summary>
        bool Matches(ips62g context, ips62t target); 
    }
}
