using System;
using System.Resources;
using System.Windows.Forms;

namespace App.Transfers
{
  /// <summary>Asks for the account ("domain\user") and password to switch the picker to.</summary>
  class ChangeUserDialog : Form
  {
    private Label accountLabel = new Label { Name = "AccountLabel", Text = "User:", Left = 10, Top = 14, Width = 70 };
    private Label passwordLabel = new Label { Name = "PasswordLabel", Text = "Password:", Left = 10, Top = 44, Width = 70 };
    private TextBox accountText = new TextBox();
    private TextBox passwordText = new TextBox();

    public ChangeUserDialog()
    {
      Name = "ChangeUserDialog";
      Text = "Change User Account";
      FormBorderStyle = FormBorderStyle.FixedDialog;
      StartPosition = FormStartPosition.CenterParent;
      ClientSize = new System.Drawing.Size(300, 120);
      accountText.SetBounds(85, 10, 200, 20);
      passwordText.SetBounds(85, 40, 200, 20);
      passwordText.UseSystemPasswordChar = true;
      Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 125, Top = 80 };
      Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 210, Top = 80 };
      Controls.AddRange(new Control[] { accountLabel, passwordLabel, accountText, passwordText, ok, cancel });
      AcceptButton = ok;
      CancelButton = cancel;
    }

    /// <summary>Takes the captions from the caller's resources, where it has them.</summary>
    public void ApplyCaptions(ResourceManager resources)
    {
      if (resources == null)
        return;
      foreach (Control control in new Control[] { this, accountLabel, passwordLabel })
        control.Text = resources.GetString(control.Name + ".Text") ?? control.Text;
    }

    public string GetAccount() { return accountText.Text; }
    public string GetPassword() { return passwordText.Text; }
  }
}
