// Joins names the engine code uses without a namespace to the classes that carry them: the list of the
// runtime helpers (Asn1Support) and the cloneable base of 005 (AeadCipher).
global using ObjectList = Asn1Support.ObjectList;
global using CloneableBase = AeadCipher.CloneableBase;
