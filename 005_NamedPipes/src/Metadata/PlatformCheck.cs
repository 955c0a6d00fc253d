namespace Metadata {
  // The names NamedPipeClient calls the platform check and the text encoder by.
  internal class PlatformCheck : NamedPipes.FipsState { }
  internal class ByteHelper : NamedPipes.StringHelper { }
}
