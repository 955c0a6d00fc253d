namespace Archiving {
  // Types named only in the signatures of the built interfaces (interfaces.cs, ralnolor_net.cs);
  // the engines that would fill them are left out of the build.
  internal class ArchiveHeader {}
  internal class CipherKey {}
  internal interface IArchiveItem {}
  internal interface IAsymmetricKey {}
}
