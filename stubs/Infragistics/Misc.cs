// Stands in for Infragistics.Win.Misc (UltraButton, UltraGroupBox, UltraPanel) over WinForms controls:
// only the members 028's Form1 uses (Text, Click, Controls, Dock, ISupportInitialize, Appearance.BackColor, ClientArea).
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win
{
    /// <summary>Appearance of a control: BackColor is painted on the owning control.</summary>
    public class Appearance
    {
        private readonly Control owner;
        internal Appearance(Control owner) { this.owner = owner; }

        public Color BackColor
        {
            get { return owner.BackColor; }
            set { owner.BackColor = value; }
        }
    }
}

namespace Infragistics.Win.Misc
{
    public class UltraButton : Button
    {
    }

    public class UltraGroupBox : GroupBox, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>A panel whose child controls live in ClientArea, which fills it.</summary>
    public class UltraPanel : Panel
    {
        private readonly Panel clientArea = new Panel { Dock = DockStyle.Fill, BackColor = Color.Transparent };
        private readonly Infragistics.Win.Appearance appearance;

        public UltraPanel()
        {
            Controls.Add(clientArea);
            appearance = new Infragistics.Win.Appearance(this);
        }

        public Panel ClientArea { get { return clientArea; } }

        public Infragistics.Win.Appearance Appearance { get { return appearance; } }
    }
}
