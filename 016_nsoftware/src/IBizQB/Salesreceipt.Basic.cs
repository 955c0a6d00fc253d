/*
 * Passes event callbacks from the core implementation on to the public OnError, OnStatus and
 * OnWarning events. Each Fire method does nothing unless a handler is attached. Otherwise it
 * decodes its byte-array text as UTF-16 into a new args object and calls the handler. An exception
 * thrown by the handler is wrapped in IBizQBException and rethrown, unless obj reports design
 * mode.
 */
namespace nsoftware.IBizQB {
using nsoftware.core;

using System;
using System.Drawing.Design;
using System.Resources;
using System.Text;
using System.Web;
using System.Web.UI;

public partial class Salesreceipt {
  /// <summary>
  ///   Fired when information is available about errors during data delivery.
  /// </summary>
  public delegate void OnErrorHandler(object sender, SalesreceiptErrorEventArgs e);
  /// <summary>
  ///   Fired during QuickBooks calls to show the status of the connection.
  /// </summary>
  public delegate void OnStatusHandler(object sender, SalesreceiptStatusEventArgs e);
  /// <summary>
  ///   Fired when a runtime warning from the component occurs.
  /// </summary>
  public delegate void OnWarningHandler(object sender, SalesreceiptWarningEventArgs e);
  
  void nsoftware.core.iSalesreceipt.FireError(int errorCode, Object description) {
    if (OnError != null) {
      SalesreceiptErrorEventArgs e = new SalesreceiptErrorEventArgs();
      e._ErrorCode = errorCode;
      // The description arrives as an Object and must be a UTF-16 byte array, because any other
      // type fails this cast before the handler runs.
      e._Description = Encoding.Unicode.GetString((byte[])description);
	    try {
	      OnError(this, e);
	    } catch (Exception eobj) {
	      IBizQBException ex = new IBizQBException(eobj);
	      // When obj reports design mode, the wrapped exception is discarded and the Fire call
	      // returns normally.
	      if (!obj.DesignMode()) throw ex;
	    }
    }
  }

  void nsoftware.core.iSalesreceipt.FireStatus(Object message) {
    if (OnStatus != null) {
      SalesreceiptStatusEventArgs e = new SalesreceiptStatusEventArgs();
      // Status events carry no code, only the decoded message text.
      e._Message = Encoding.Unicode.GetString((byte[])message);
	    try {
	      OnStatus(this, e);
	    } catch (Exception eobj) {
	      IBizQBException ex = new IBizQBException(eobj);
	      if (!obj.DesignMode()) throw ex;
	    }
    }
  }

  void nsoftware.core.iSalesreceipt.FireWarning(int code, Object description) {
    if (OnWarning != null) {
      SalesreceiptWarningEventArgs e = new SalesreceiptWarningEventArgs();
      e._Code = code;
      e._Description = Encoding.Unicode.GetString((byte[])description);
	    try {
	      OnWarning(this, e);
	    } catch (Exception eobj) {
	      IBizQBException ex = new IBizQBException(eobj);
	      if (!obj.DesignMode()) throw ex;
	    }
    }
  }
}

}
