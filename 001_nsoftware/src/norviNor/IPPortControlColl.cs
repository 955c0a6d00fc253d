/*
 * Holds one control entry (control name, value, port, status and text) with getter and setter
 * methods, and a shallow copy through Clone.
 */
using System;

namespace norviNor {
internal sealed class IPPortControlColl : ICloneable{
  
  // collection parameter fields
  private string control;
  private string value;
  private int port;
  private int status;
  private string text;
  /// <summary>
  /// Not set by the constructor or any setter here, so it stays 0 unless assigned directly from
  /// within the assembly.
  /// </summary>
  internal long id = 0;


  //constructor
  public IPPortControlColl() {
    // String fields start as empty strings, not null, so the getters return "" on a fresh
    // instance.
    this.control = "";
    value = "";
    this.port = 0;
    status = 0;
    this.text = "";  
  }
  
  #region Indexer Get/Set
  public string Control() {
    return this.control;
  }

  public string Value() {
    return value;
  }

  public int Port() {
    return this.port;
  }

  public int Status() {
    return status;
  }

  public string Text() {
  			return this.text;
  }

  public void SetControl(string value) {
    this.control = value;
  }

  public void SetValue(string value) {
    this.value = value;
  }

  public void SetPort(int value) {
    this.port = value;
  }

  public void SetStatus(int value) {
    status = value;
  }

  public void SetText(string value) {
    this.text = value;
  }

  public object Clone() {
		// MemberwiseClone copies every field, including id, so a clone carries the same id as its
		// source.
		return this.MemberwiseClone();
	}
  #endregion
}
}
