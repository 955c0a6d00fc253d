/*
 * Declares internal interfaces used inside the core, mostly overloads of single-letter names told
 * apart only by parameter types. Aspxcompressor implements ipz60o.
 */
namespace nsoftware.core {
using nsoftware.core.j2cs;

internal interface ipz60ab {
  void a(int value);
  void a(ipz60x handler);
  void a();

  void a(bool value);
  void a(byte[] buffer, int offset, int count);
  void b();
  void c();
  void a(byte[] data);
  void a(ipz60c value);
}

internal interface ipz60ac {
  void a(byte[] buffer, int offset, int count);
}

internal interface ipz60ai {
  void a(int first, int second);
}

internal interface ipz60bl {
  void a();
  void a(ipz60c value);
  void a(bool value);
  void a(byte[] buffer, int offset, int count);
  void a(int value);
  void b();
  void c();
}

internal interface ipz60g {
  void a(byte[] buffer, int offset, int count);
  long a();
}

/// <summary>
/// Shares its name with the Stream class in nsoftware.core.j2cs; the two differ only by namespace.
/// </summary>
internal interface ipz60j {
  void a(byte[] buffer, ipz60c target, int offset, int count);
  void a(ipz60c[] items, bool[] flags);
  void a(ipz60c source, int offset, int count, ipz60c target, bool[] flags);
}

/// <summary>
/// Aspxcompressor implements this explicitly; its FireApplyFilter() raises OnApplyFilter.
/// </summary>
internal interface ipz60o {
  void FireApplyFilter();
}

}
