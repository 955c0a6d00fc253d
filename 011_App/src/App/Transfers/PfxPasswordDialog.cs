using System;
using System.Windows.Forms;

namespace App.Transfers
{
  /// <summary>Asks for the password of a PFX file the picker could not open.</summary>
  class PfxPasswordDialog : Form
  {
    private TextBox passwordText = new TextBox();

    public PfxPasswordDialog()
    {
      Text = "PFX File Password";
      FormBorderStyle = FormBorderStyle.FixedDialog;
      StartPosition = FormStartPosition.CenterParent;
      ClientSize = new System.Drawing.Size(300, 90);
      Controls.Add(new Label { Text = "Password:", Left = 10, Top = 14, Width = 70 });
      passwordText.SetBounds(85, 10, 200, 20);
      passwordText.UseSystemPasswordChar = true;
      Controls.Add(passwordText);
      Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 125, Top = 50 };
      Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 210, Top = 50 };
      Controls.Add(ok);
      Controls.Add(cancel);
      AcceptButton = ok;
      CancelButton = cancel;
    }

    public string GetPfxPassword() { return passwordText.Text; }
  }
}
