/*
 * Forwards each event callback it overrides to the ipn80ao component that owns it. Every override
 * first checks one condition: bj() above zero, ed set, and ipn80bg.a() not being ed. When it
 * holds, the arguments go to av instead, g() is called and the component is skipped. Otherwise the
 * call reaches the component only if the constructor's owner was an ipn80ao; for any other owner
 * the event is dropped.
 */
using nsoftware.core;

namespace nsoftware.core {
internal class ipn80az : ipn80j {

  /// <summary>
  /// Stays null when the owner is not an ipn80ao, which makes every direct delivery a no-op.
  /// </summary>
  private ipn80ao component;

public ipn80az(object owner, object context) : base(owner, context)
  {
  // The context argument is used only by the base constructor.
  if (owner is ipn80ao)    component = (ipn80ao)owner;
  jg = 1;
    }


public override void aa(byte[] data, int code, int status, string address, string user,
                                   string message, string name, string text) {
   // The condition is checked on every call, so the same handler can take either path from one
   // call to the next as bj() and ipn80bg.a() change.
   if (bj() > 0 && ed != null && !object.ReferenceEquals(ipn80bg.a(),
                                   ed)) {
     av.a(data, code, status, address, user, message, name,
                   text);
     // Returning here keeps a call from reaching both av and the component.
     g();
     return;
 }

    if (component != null)    component.a(data, code, status, address, user, message, name,
                            text);
}


public override void ab(byte[] data, int code, string address,
                                  int port) {
   if (bj() > 0 && ed != null && !object.ReferenceEquals(ipn80bg.a(),
                                   ed)) {
     av.a(data, code, address, port);
     g();
     return;
 }
    if (component != null)    component.a(data, code, address, port);
}


public override void ac(string name, byte[] data,
                               int[] values) {
   if (bj() > 0 && ed != null && !object.ReferenceEquals(ipn80bg.a(),
                                   ed)) {
     av.a(name, data, values);
     g();
     return;
 }

    if (component != null)    component.a(name, data, values);
}

public override void ad(int code, string name, byte[] data,
                          string[] names, int[] values) {
   if (bj() > 0 && ed != null && !object.ReferenceEquals(ipn80bg.a(),
                                   ed)) {
     av.a(code, name, data, names, values);
     g();
     return;
 }

    if (component != null)    component.a(code, name, data, names, values);
}

public override void ae(byte[] data, int code, int status,
                                  string address, int port, string name, int index, bool flag,
                                  bool[] accept) {
   if (bj() > 0 && ed != null && !object.ReferenceEquals(ipn80bg.a(),
                                   ed)) {
     av.a(data, code, status, address, port, name, index, flag,
                   accept);
     g();
     return;
 }

    if (component != null)    component.a(data, code, status, address, port, name, index, flag,
                             accept);
}

public override void af(int code, int status, string address, string user,
                                     int port, string name, int index, string text,
                                     string detail, int count) {
   if (bj() > 0 && ed != null && !object.ReferenceEquals(ipn80bg.a(),
                                   ed)) {
     av.a(code, status, address, user, port, name, index, text,
                   detail, count);
     g();
     return;
 }
    if (component != null)    component.a(code, status, address, user, port, name, index, text, detail, count);
}


public override void ag(int code, int status, string address, string user,
                                         int port, string name, int index, int[] values,
                                         int[] types, string text, bool[] accept) {
   if (bj() > 0 && ed != null && !object.ReferenceEquals(ipn80bg.a(),
                                   ed)) {
     av.a(code, status, address, user, port, name, index, values,
                   types, text, accept);
     g();
     return;
 }

    if (component != null)    component.a(code, status, address, user, port, name, index, values,
                    types, text, accept);
}

public override void a3(int code, string description) {
   if (bj() > 0 && ed != null && !object.ReferenceEquals(ipn80bg.a(),
                                   ed)) {
     av.a(code, description);
     g();
     return;
 }
    if (component != null)    component.a(code, description);
}


public override void ah(byte[] data, string address, int port,
                                   int count, string name, bool[] accept) {
   if (bj() > 0 && ed != null && !object.ReferenceEquals(ipn80bg.a(),
                                   ed)) {
     av.a(data, address, port, count, name,
                   accept);
     g();
     return;
 }

    if (component != null)    component.a(data, address, port, count, name, accept);
}

public override void ai(byte[] data, int code, int status,
                                          string address, int port, string name, int index,
                                          bool[] accept) {
   if (bj() > 0 && ed != null && !object.ReferenceEquals(ipn80bg.a(),
                                   ed)) {
     av.a(data, code, status, address, port, name, index,
                   accept);
     g();
     return;
 }
    if (component != null)    component.a(data, code, status, address, port, name, index, accept);
}


/// <summary>
/// Unlike ai, the diverted path calls av.b rather than av.a, while the direct path reaches the same
/// component.a overload as ai.
/// </summary>
public override void aj(byte[] data, int code, int status,
                                            string address, int port, string name, int index,
                                            bool[] accept) {
   if (bj() > 0 && ed != null && !object.ReferenceEquals(ipn80bg.a(),
                                   ed)) {
     av.b(data, code, status, address, port, name, index,
                   accept);
     g();
     return;
 }

    if (component != null)    component.a(data, code, status, address, port, name, index, accept);
}


public override void ak(string name, int code, string[] values) {
   if (bj() > 0 && ed != null && !object.ReferenceEquals(ipn80bg.a(),
                                   ed)) {
     av.a(name, code, values);
     g();
     return;
 }

    if (component != null)    component.a(name, code, values);
}}
}
