namespace AeadCipher {
  internal delegate object ObjectFilterCallback(object value);
}
