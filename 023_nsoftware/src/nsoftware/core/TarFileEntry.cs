/*
 * Declares TarFileEntry, whose constructors only forward to ipz81cl; TarArchive stores these
 * objects in gt and casts them back when reading.
 */
namespace nsoftware.core {
internal class TarFileEntry : ipz81cl {

  public TarFileEntry() : base(){}

  public TarFileEntry(string path) : base(path){ }

  public TarFileEntry(string path, string name) : base(path, name){}

  public TarFileEntry(string path, nsoftware.core.j2cs.ipz81i stream) : base(path, stream){ }

}

}
