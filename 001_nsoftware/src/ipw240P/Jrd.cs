/*
 * Copies one file to or from a remote host with rcp, built on the dhf base class. t() starts a
 * download and A() an upload; both go through doAction, which allows one transfer at a time,
 * checks both file names, issues the command and reads or sends the C directive. During a download
 * Wh writes incoming data to localFileStream until bytesRemaining reaches zero.
 */
using System;
using System.IO;
using ipw240p;

namespace ipw240p {
internal sealed class Jrd : dhf {
private string rcpMode = "0600";
/// <summary>
/// -1 routes incoming data to the base class; any other value is the count of file bytes still
/// expected.
/// </summary>
private int bytesRemaining = 0;
private string remoteFile = "";
private dqC lines = new dqC();
private dCC localFileStream = null;
private int protocol = 0;
private int actionStatus = 0;

private JkV eventTarget = null;

public Jrd(object sender, object info) : base(info) {
  if(sender is JkV) eventTarget = (JkV)sender;
  init();
}

public override void YL() {
  init();
}

private void init() {
  // called by the constructor and on reset.
  rcpMode = "0600";
  bytesRemaining = 0;
  remoteFile = "";
  lines = new dqC();
  localFileStream = null;
  protocol = 0;
  actionStatus = 0;
  // set timeout default
  KJ(60);
}

public void t() {
  r(1);
}

public void A() {
  r(2);
}

public string c() {
  return rcpMode;
}

public void M(string v) {
  this.rcpMode = (v == null? "": v);
}

public string r() {
  return remoteFile;
}

public void p(string v) {
  this.remoteFile = (v == null? "": v);
}

public string B() {
  return v();
}

public void l(string v) {
  r(v);
}

public string n() {
  return base.c();
}

public void H(string v) {
  s(v);
}

public int M() {
  return protocol;
}

public void v(int v) {
  
  // protocol changes only after vL accepts the value; anything but 0 or 1 throws 202 and leaves it
  // as it was.
  switch(v) {
  case 0:
    vL(512);
    break;
  case 1:
    vL(514);
    break;
  default:
    throw new dqJ(202, "Invalid protocol.");
  }
  
  protocol = v;
}

public bool l() {
  return actionStatus == 0;
}

public void r(int actionCode) {
  doAction(actionCode);
}

// Performs the specified action to or from the remote host.
private void doAction(int actionCode) {
  // Action 0 calls YT and returns without the busy or file checks.
  if(actionCode == 0) {
  YT();
  return;
  }

  // Testing and setting actionStatus under the lock makes a second concurrent call fail with 305
  // instead of starting another transfer.
  lock(abgr) {
  if(actionStatus != 0) {
    throw new dqJ(305, "Busy performing current action.");
  }
  Sz();
  actionStatus = actionCode;
  }

  try {
  if(Pu().Length == 0) {
    throw new dqJ(306, "A valid local file is required for this operation.");
  }
  if(remoteFile.Length == 0) {
    throw new dqJ(307, "A valid remote file is required for this operation.");
  }
  lines.l();
  
  vn(dof.abgh);
  bytesRemaining = -1;

  switch(actionCode) {
  case 1:
    r("rcp -f " + remoteFile, false);

    // seek to first directive/notification
    M(dhf.aazh);
    // One leading D line is skipped by reading another response, so a C line must follow.
    if(yvf.StartsWith("D", System.StringComparison.Ordinal)) M(dhf.aazh);

    if(!yvf.StartsWith("C", System.StringComparison.Ordinal)) {
      string ie = "RCP protocol error. " + (yvf.StartsWith(dhf.T, System.StringComparison.Ordinal)? yvf: this.lines.Q());
      throw new dqJ(311, ie);
    }

    // extract file size
    int start = yvf.IndexOf(' ') + 1;
    int end = yvf.IndexOf(' ', start);
    try {
    bytesRemaining = int.Parse(dqp.s(yvf, start, end));
    }
    catch(System.Exception)
    {
     throw new dqJ(311, "RCP protocol error. Invalid server response");
    }
    
    try {
    localFileStream = new dCC(Pu());
    }
    catch(System.IO.IOException) {
    throw new dqJ(304, "Cannot write to file \"" + Pu() + "\".");
    }

    vn(dof.l);
    vx(dhf.aazh);

    bV(true);
    ((JVw)this).Q();
    break;
  case 2:
    r("rcp -t " + remoteFile, false);
    dqB fsin = new dqB(this.C);
    if(fsin == null) {
    throw new dqJ(305, "Could not open file \"" + this.C + "\".");
    }

    vn(dhf.aazh);

    // set file name/size/mode
    M(dqp.Cw("C" + rcpMode + " " + fsin.A().ToString() + " " + remoteFile + "\n"));

    if(yvf.Length > 0) {
    throw new dqJ(
     311, "RCP protocol error. " + yvf + "."
    );
    }

    this.p(this.C, 2, 1, false);
    PT(false);
    break;
  }
  } catch(dqJ e) {
  PJ(e);
  }
  finally {
  // Runs after success or failure: passes any leftover aazq text to PJ, calls KG on the local
  // stream, captures abgo before D(false, false), and clears actionStatus so l() reports idle
  // before the captured error is rethrown.
  if(aazq.Length > 0) {
    PJ(new dqJ(311, "RCP protocol error. " + aazq + "."));
  }
  lock(abgr) {
    if(localFileStream != null) {
    try {
    localFileStream.KG();
    }
    catch(System.IO.IOException) {
    PJ(new dqJ(304, "Cannot write to local file."));
    }
    }
    dqJ ie = abgo;
    ((JVf)this).D(false, false);
    actionStatus = 0;
    SN();
    if(ie != null) {
    throw ie;
    }
  }
  }
}  // func

public override void WJ(int statusCode, string description) {
  if(eventTarget != null) eventTarget.FireConnected(statusCode, description);
}

public override void JX(string connectionEvent, int statusCode, string description, string info) {
  if(eventTarget != null) {
  eventTarget.FireConnectionStatus(connectionEvent, statusCode, description);
  }
}

public override void Wf(int statusCode, string description) {
  if(eventTarget != null) {
  eventTarget.FireDisconnected(statusCode, description);
  }
}

public override void Wh(byte[] dataBuffer, bool recv) {
  if(bytesRemaining == -1) {
  // let the base class handle the incoming packet
  base.Wh(dataBuffer, recv);
  }
  else {
  // we're handling an incoming file
  if(dataBuffer.Length > bytesRemaining) {
    byte[] part = new byte[Math.Max(bytesRemaining, 0)];
    Array.Copy(dataBuffer, part, part.Length);
    dataBuffer = part;
  }
  try {
    localFileStream.bN(dataBuffer);
  }
  catch(System.IO.IOException) {
    PJ(new dqJ(304, "Cannot write to file."));
    try {
    ((JVf)this).D(false, false);
    }
    catch(dqJ) {
    }
    return;
  }
  bytesRemaining -= dataBuffer.Length;
  // Once the expected size is written, vx and PT run with any dqJ they throw ignored.
  if(bytesRemaining <= 0) {
    // done - check for success
    try {
    vx(dhf.aazh);
    }
    catch(dqJ) {}
	  
    try {
    PT(false);
    }
    catch(dqJ) {}
  }
  }
}

public override void mJ(byte[] dataBuffer, bool supressCRLF) {
  lines.w(dataBuffer);
}

}
} // end namespace
