/*
 * Declares GenericFileEntry, an ipz81cl subclass whose four constructors pass their arguments
 * unchanged to the matching base constructors.
 */
namespace nsoftware.core {
/**
 * Internal class.
 */
internal class GenericFileEntry : ipz81cl{

  public GenericFileEntry() : base(){ }

  public GenericFileEntry(string path) : base(path){ }

  public GenericFileEntry(string path, string name) : base(path, name){ }

  public GenericFileEntry(string path, nsoftware.core.j2cs.ipz81i stream) : base(path, stream){ }
}

}
