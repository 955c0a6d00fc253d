/*
 * Exposes three fixed type codes and passes every constructor argument unchanged to the base.
 */
namespace ibp60R { internal sealed class RF : QT {
public static readonly int FirstType; public static readonly int SecondType; public static readonly int ThirdType;
 /// <summary>
 /// Runs once, before first use, setting the codes to 0, 1 and 2.
 /// </summary>
 static RF() { FirstType = 0; SecondType = 1; ThirdType = 2; }
 public RF(string first, string second, int number, bool flag) : base(first, second, number, flag) { } } }
