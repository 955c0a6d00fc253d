/*
 * Holds transfer connection settings: server, user, password, remote and local paths, port and
 * timeout. The string settings sit in ibp50bt holders. a() resets them and restores port 21 and a
 * 60-second timeout.
 */
using System;

namespace nsoftware.core {
  internal class ibp50ie : ICloneable {
    /// <summary>
    /// MemberwiseClone copies the references, so a clone shares the same five ibp50bt holders as
    /// the original.
    /// </summary>
    public Object Clone(){
      return MemberwiseClone();
    }
    private ibp50bt server = new ibp50bt();
    private ibp50bt user = new ibp50bt();
    private ibp50bt password = new ibp50bt();
    private ibp50bt remotePath = new ibp50bt();
    private ibp50bt localPath = new ibp50bt();
    private int port;
    private int timeout;
    public ibp50ie(){
      a();
    }

    /// <summary>
    /// The constructor calls this too. It clears each holder through c() before restoring the
    /// defaults, and it always returns 0.
    /// </summary>
    public int a(){
      server.c();
      user.c();
      password.c();
      remotePath.c();
      localPath.c();
      port = 21;
      timeout = 60;
      return 0;
    }

    public int b(String value){
      return server.d(value);
    }

    public int a(String value){
      return user.d(value);
    }

    public int e(String value){
      return password.d(value);
    }

    public int d(String value){
      return remotePath.d(value);
    }

    public int c(String value){
      return localPath.d(value);
    }

    /// <summary>
    /// The port is stored without any range check.
    /// </summary>
    public int b(int value){
      port = value;
      return 0;
    }

    /// <summary>
    /// Zero or negative values throw ibp50gv with code -1. The stored timeout stays as it was.
    /// </summary>
    public int a(int value){
      if (!(value > 0))
	throw new ibp50gv(-1, "Invalid timeout value.");
      timeout = value;
      return 0;
    }

    public String f(){
      return server.b();
    }

    public String c(){
      return user.b();
    }

    public String g(){
      return password.b();
    }

    public String e(){
      return remotePath.b();
    }

    public String b(){
      return localPath.b();
    }

    public int h(){
      return port;
    }

    public int d(){
      return timeout;
    }
  }
}
