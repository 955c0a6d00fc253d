/*
 * Lets the user pick a certificate or key from several sources, one per tab: the system and user
 * certificate stores, PFX, PEM and PPK files, public key and SSH public key data, a generic key
 * file, and a PKCS#11 security key. Each tab keeps its currently loaded Certificate2 in its Tag,
 * and AdjustButtons copies the selected tab's Tag into m_certificate, which GetSelectedCertificate
 * returns. Store and certificate lists are filled indirectly: the form configures a
 * CertificateEngine, calls one of its Enum methods, and the engine calls back through
 * ICertificateEvents to append to m_strList or m_certList. Each caller then copies those lists
 * into the controls. SetSelectedCertificate reverses the flow, choosing the tab from the
 * certificate type and reloading the file, store or security key it came from.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace Records {
	/// <summary>
	/// Implements ICertificateEvents so the CertificateEngine created in the constructor can report
	/// stores and certificates back into this form's shared lists while an enumeration runs.
	/// </summary>
	internal class CertificateSelectorForm2 : System.Windows.Forms.Form, ICertificateEvents {
		protected System.Windows.Forms.CheckBox PfxShowPassword;
		protected System.Windows.Forms.CheckBox PpkShowPassword;
		protected System.Windows.Forms.CheckBox PemShowPassword;
		protected System.Windows.Forms.CheckBox KeyFileShowPassword;
		protected System.Windows.Forms.Label KeyFileDescription;
		protected System.Windows.Forms.Timer RefreshTimer;
		protected System.Windows.Forms.Button CancelActionButton;
		protected System.Windows.Forms.Button OkButton;
		protected System.Windows.Forms.Button ClearButton;
		protected System.Windows.Forms.TabControl MainTabControl;
		protected System.Windows.Forms.TabPage SystemStoreTab;
		protected System.Windows.Forms.TabPage UserStoreTab;
		protected System.Windows.Forms.TabPage PfxFileTab;
		protected System.Windows.Forms.TabPage PemFileTab;
		protected System.Windows.Forms.TabPage PpkFileTab;
		protected System.Windows.Forms.TabPage PublicKeyTab;
		protected System.Windows.Forms.TabPage SshPublicKeyTab;
		protected System.Windows.Forms.TabPage KeyFileTab;
		protected System.Windows.Forms.GroupBox SystemStoreGroup;
		protected System.Windows.Forms.GroupBox SystemCertificatesGroup;
		protected System.Windows.Forms.ComboBox SystemStoreSelector;
		protected System.Windows.Forms.ListView SystemCertificatesList;
		protected System.Windows.Forms.ColumnHeader SystemIssuedToColumn;
		protected System.Windows.Forms.ColumnHeader SystemIssuedByColumn;
		protected System.Windows.Forms.ColumnHeader SystemExpirationColumn;
		protected System.Windows.Forms.ColumnHeader SystemThumbprintColumn;
		protected System.Windows.Forms.GroupBox UserCertificatesGroup;
		protected System.Windows.Forms.ListView UserCertificatesList;
		protected System.Windows.Forms.ColumnHeader UserIssuedToColumn;
		protected System.Windows.Forms.ColumnHeader UserIssuedByColumn;
		protected System.Windows.Forms.ColumnHeader UserExpirationColumn;
		protected System.Windows.Forms.ColumnHeader UserThumbprintColumn;
		protected System.Windows.Forms.GroupBox UserStoreGroup;
		protected System.Windows.Forms.ComboBox UserStoreSelector;
		protected System.Windows.Forms.GroupBox UserAccountGroup;
		protected System.Windows.Forms.GroupBox PfxCertificatesGroup;
		protected System.Windows.Forms.ListView PfxCertificatesList;
		protected System.Windows.Forms.ColumnHeader PfxIssuedToColumn;
		protected System.Windows.Forms.ColumnHeader PfxIssuedByColumn;
		protected System.Windows.Forms.ColumnHeader PfxExpirationColumn;
		protected System.Windows.Forms.ColumnHeader PfxThumbprintColumn;
		protected System.Windows.Forms.GroupBox PfxFileGroup;
		protected System.Windows.Forms.Button PfxBrowseButton;
		protected System.Windows.Forms.Button PfxOpenButton;
		protected System.Windows.Forms.GroupBox PemKeyGroup;
		protected System.Windows.Forms.TextBox PemKeyText;
		protected System.Windows.Forms.GroupBox PpkKeyGroup;
		protected System.Windows.Forms.TextBox PpkKeyText;
		protected System.Windows.Forms.TextBox PfxFilePath;
		protected System.Windows.Forms.GroupBox PublicKeyDataGroup;
		protected System.Windows.Forms.TextBox PublicKeyDataText;
		protected System.Windows.Forms.GroupBox PublicKeyFileGroup;
		protected System.Windows.Forms.Button PublicKeyOpenButton;
		protected System.Windows.Forms.Button PublicKeyBrowseButton;
		protected System.Windows.Forms.TextBox PublicKeyFilePath;
		protected System.Windows.Forms.OpenFileDialog KeyFileDialog;
		protected System.Windows.Forms.Label UserCurrentLabel;
		protected System.Windows.Forms.Button UserChangeButton;
		protected System.Windows.Forms.Label PfxPasswordLabel;
		protected System.Windows.Forms.TextBox PfxPasswordText;
		protected System.Windows.Forms.Label PfxFileLabel;
		protected System.Windows.Forms.GroupBox PemFileGroup;
		protected System.Windows.Forms.Label PemPasswordLabel;
		protected System.Windows.Forms.TextBox PemPasswordText;
		protected System.Windows.Forms.Label PemFileLabel;
		protected System.Windows.Forms.Button PemOpenButton;
		protected System.Windows.Forms.TextBox PemFilePath;
		protected System.Windows.Forms.Button PemBrowseButton;
		protected System.Windows.Forms.GroupBox PpkFileGroup;
		protected System.Windows.Forms.Label PpkPasswordLabel;
		protected System.Windows.Forms.TextBox PpkPasswordText;
		protected System.Windows.Forms.Label PpkFileLabel;
		protected System.Windows.Forms.Button PpkOpenButton;
		protected System.Windows.Forms.TextBox PpkFilePath;
		protected System.Windows.Forms.Button PpkBrowseButton;
		protected System.Windows.Forms.GroupBox SshKeyDataGroup;
		protected System.Windows.Forms.TextBox SshKeyDataText;
		protected System.Windows.Forms.GroupBox SshKeyFileGroup;
		protected System.Windows.Forms.Button SshOpenButton;
		protected System.Windows.Forms.Button SshBrowseButton;
		protected System.Windows.Forms.TextBox SshFilePath;
		protected System.Windows.Forms.GroupBox KeyFileGroup;
		protected System.Windows.Forms.Label KeyFilePasswordLabel;
		protected System.Windows.Forms.TextBox KeyFilePasswordText;
		protected System.Windows.Forms.Label KeyFileLocationLabel;
		protected System.Windows.Forms.Button KeyFileOpenButton;
		protected System.Windows.Forms.TextBox KeyFilePath;
		protected System.Windows.Forms.Button KeyFileBrowseButton;
		protected System.Windows.Forms.GroupBox KeyDataGroup;
		protected System.Windows.Forms.Label KeyFormatLabel;
		protected System.Windows.Forms.TextBox KeyFormatText;
		protected System.Windows.Forms.TextBox KeyDataText;
		protected System.Windows.Forms.TabPage SecurityKeyTab;
		protected System.Windows.Forms.GroupBox SecurityKeyGroup;
		protected System.Windows.Forms.GroupBox SecurityKeyCertificatesGroup;
		protected System.Windows.Forms.Label PkcsLibraryLabel;
		protected System.Windows.Forms.TextBox PkcsLibraryPath;
		protected System.Windows.Forms.Button PkcsBrowseButton;
		protected System.Windows.Forms.Label PkcsSlotLabel;
		protected System.Windows.Forms.ComboBox PkcsSlotSelector;
		protected System.Windows.Forms.Label PkcsPinLabel;
		protected System.Windows.Forms.TextBox PkcsPinText;
		protected System.Windows.Forms.Button PkcsOpenButton;
		protected System.Windows.Forms.ListView PkcsCertificatesList;
		protected System.Windows.Forms.ColumnHeader PkcsIssuedToColumn;
		protected System.Windows.Forms.ColumnHeader PkcsIssuedByColumn;
		protected System.Windows.Forms.ColumnHeader PkcsExpirationColumn;
		protected System.Windows.Forms.ColumnHeader PkcsThumbprintColumn;

		/// <summary>
		/// Returned by GetResourceManager and handed to UserChangeDialog.
		/// </summary>
		private System.Resources.ResourceManager m_resources;

		/// <summary>
		/// Parses the engine's expiry text in the fixed invariant pattern day-monthname-year
		/// hour:minute:second and reformats it as a short date in the current culture. Input in any
		/// other shape throws a FormatException. The per-item catch in PopulateCertListView drops
		/// that row; in PKCS11ListSecureCertificates the whole list is cleared instead.
		/// </summary>
		private static string FormatDate(string date)
		{
			return System.DateTime.ParseExact(date, "dd-MMM-yyyy HH:mm:ss", s_invariantCulture).ToShortDateString();
		}

		public CertificateSelectorForm2() : this(false, false)
		{

		}

		/// <summary>
		/// Mirror of the selected tab's Tag, refreshed by every AdjustButtons call. Null means
		/// nothing is loaded on the current tab.
		/// </summary>
		private Certificate2 m_certificate = null;
		/// <summary>
		/// Single engine shared by all tabs. Its store type, store and password are overwritten
		/// before each enumeration, so those settings must be made immediately before EnumCerts.
		/// </summary>
		private CertificateEngine m_engine = null;
		private UserAccountManager m_userAccount = null;
		/// <summary>
		/// Scratch buffer appended to by FireCertList during EnumCerts. Callers clear it before
		/// enumerating so entries from a previous store do not leak into the view.
		/// </summary>
		private ArrayList m_certList = new ArrayList();
		/// <summary>
		/// Scratch buffer appended to by FireStoreList during store enumeration. PopulateCertList
		/// clears it before and after use.
		/// </summary>
		private ArrayList m_strList = new ArrayList();
		private System.Collections.Generic.Dictionary<string, string> m_tblUserCred = null;
		/// <summary>
		/// When true, FireCertList keeps only certificates that have a private key, and the public
		/// key and SSH tabs are removed.
		/// </summary>
		private bool m_bPrivate = false;
		private bool m_bNoPFXMode = false;
		private bool m_bIncludePublicKey = false;

		/// <summary>
		/// Builds the controls, then wires the engine with this form as its event sink. Removing
		/// tabs must happen after InitializeComponent because the tab pages do not exist before it.
		/// </summary>
		public CertificateSelectorForm2(bool privateKey, bool includeKeyFile)
		{
			m_bPrivate = privateKey;

			InitializeComponent();

			m_engine = new CertificateEngine(this, this);

			this.m_userAccount = new UserAccountManager();

			if (!includeKeyFile)
			{
				// The key file tab is only offered when includeKeyFile is set.
				MainTabControl.TabPages.Remove(this.KeyFileTab);
			}

			if (m_bPrivate)
			{
				this.Name = "PrivateKeySelectorForm";
				this.Text = "Select a Private Key";

				MainTabControl.TabPages.Remove(PublicKeyTab);
				MainTabControl.TabPages.Remove(this.SshPublicKeyTab);
			}

			// Starts on the user store tab. The handler is then called directly so the store list,
			// certificate list and button states are filled before the form is shown.
			MainTabControl.SelectedTab = UserStoreTab;
			MainTabControl_SelectedIndexChanged(null, null);

			// Polls every 500 ms so the slot selector follows security keys being inserted or
			// removed while the dialog is open.
			this.RefreshTimer = new System.Windows.Forms.Timer();
			this.RefreshTimer.Interval = 500;
			this.RefreshTimer.Tick += new System.EventHandler(RefreshTimer_Tick);
			this.RefreshTimer.Start();
		}

		private void RefreshTimer_Tick(object o, System.EventArgs e)
		{
			// Polling only happens while the security key tab is visible and a library path has
			// been typed, since listing slots goes through the engine to that library.
			if (MainTabControl.SelectedTab == SecurityKeyTab && PkcsLibraryPath.Text.Length > 0)
			{
				try
				{
					ArrayList found_slots = PKCS11ListSlots();
					// Rebuilds the selector only if the slot list differs, by count or by any
					// description in order, so the user's current choice is not reset on every
					// tick. With no slots found, the placeholder item makes the counts 1 versus 0,
					// so the selector is rebuilt and the placeholder restored on each such tick.
					bool changed = (PkcsSlotSelector.Items.Count != found_slots.Count);

					if (!changed)
					{
						int ctr = 0;
						foreach (string[] found in found_slots)
						{
							string desc = SlotDescriptionFromSlotInfo(found);
							if ((string)PkcsSlotSelector.Items[ctr] != desc)
							{
								changed = true;
								break;
							}
							ctr++;
						}
					}

					if (changed)
					{
						PopulatePKCS11Slots(found_slots);
					}
				}
				catch (System.Exception)
				{
					// Any failure while listing, including a reply line with too few fields,
					// empties the selector. The check then re-adds the placeholder and disables
					// the PIN and Open controls.
					PkcsSlotSelector.Items.Clear();
					PKCS11KeyFoundCheckAndAdjust();
				}
			}
		}

		/// <summary>
		/// Designer-style layout of all tabs and controls. OK and Clear start disabled, and the
		/// slot selector starts disabled holding only the "(No security key found)" placeholder.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CertificateSelectorForm2));
			this.CancelActionButton = new System.Windows.Forms.Button();
			this.OkButton = new System.Windows.Forms.Button();
			this.ClearButton = new System.Windows.Forms.Button();
			this.KeyFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.MainTabControl = new System.Windows.Forms.TabControl();
			this.SystemStoreTab = new System.Windows.Forms.TabPage();
			this.SystemCertificatesGroup = new System.Windows.Forms.GroupBox();
			this.SystemCertificatesList = new System.Windows.Forms.ListView();
			this.SystemIssuedToColumn = new System.Windows.Forms.ColumnHeader();
			this.SystemIssuedByColumn = new System.Windows.Forms.ColumnHeader();
			this.SystemExpirationColumn = new System.Windows.Forms.ColumnHeader();
			this.SystemThumbprintColumn = new System.Windows.Forms.ColumnHeader();
			this.SystemStoreGroup = new System.Windows.Forms.GroupBox();
			this.SystemStoreSelector = new System.Windows.Forms.ComboBox();
			this.UserStoreTab = new System.Windows.Forms.TabPage();
			this.UserAccountGroup = new System.Windows.Forms.GroupBox();
			this.UserCurrentLabel = new System.Windows.Forms.Label();
			this.UserChangeButton = new System.Windows.Forms.Button();
			this.UserCertificatesGroup = new System.Windows.Forms.GroupBox();
			this.UserCertificatesList = new System.Windows.Forms.ListView();
			this.UserIssuedToColumn = new System.Windows.Forms.ColumnHeader();
			this.UserIssuedByColumn = new System.Windows.Forms.ColumnHeader();
			this.UserExpirationColumn = new System.Windows.Forms.ColumnHeader();
			this.UserThumbprintColumn = new System.Windows.Forms.ColumnHeader();
			this.UserStoreGroup = new System.Windows.Forms.GroupBox();
			this.UserStoreSelector = new System.Windows.Forms.ComboBox();
			this.PfxFileTab = new System.Windows.Forms.TabPage();
			this.PfxCertificatesGroup = new System.Windows.Forms.GroupBox();
			this.PfxCertificatesList = new System.Windows.Forms.ListView();
			this.PfxIssuedToColumn = new System.Windows.Forms.ColumnHeader();
			this.PfxIssuedByColumn = new System.Windows.Forms.ColumnHeader();
			this.PfxExpirationColumn = new System.Windows.Forms.ColumnHeader();
			this.PfxThumbprintColumn = new System.Windows.Forms.ColumnHeader();
			this.PfxFileGroup = new System.Windows.Forms.GroupBox();
			this.PfxOpenButton = new System.Windows.Forms.Button();
			this.PfxShowPassword = new System.Windows.Forms.CheckBox();
			this.PfxPasswordLabel = new System.Windows.Forms.Label();
			this.PfxFilePath = new System.Windows.Forms.TextBox();
			this.PfxPasswordText = new System.Windows.Forms.TextBox();
			this.PfxBrowseButton = new System.Windows.Forms.Button();
			this.PfxFileLabel = new System.Windows.Forms.Label();
			this.PemFileTab = new System.Windows.Forms.TabPage();
			this.PemFileGroup = new System.Windows.Forms.GroupBox();
			this.PemShowPassword = new System.Windows.Forms.CheckBox();
			this.PemPasswordLabel = new System.Windows.Forms.Label();
			this.PemPasswordText = new System.Windows.Forms.TextBox();
			this.PemFileLabel = new System.Windows.Forms.Label();
			this.PemOpenButton = new System.Windows.Forms.Button();
			this.PemFilePath = new System.Windows.Forms.TextBox();
			this.PemBrowseButton = new System.Windows.Forms.Button();
			this.PemKeyGroup = new System.Windows.Forms.GroupBox();
			this.PemKeyText = new System.Windows.Forms.TextBox();
			this.PpkFileTab = new System.Windows.Forms.TabPage();
			this.PpkFileGroup = new System.Windows.Forms.GroupBox();
			this.PpkShowPassword = new System.Windows.Forms.CheckBox();
			this.PpkPasswordLabel = new System.Windows.Forms.Label();
			this.PpkPasswordText = new System.Windows.Forms.TextBox();
			this.PpkFileLabel = new System.Windows.Forms.Label();
			this.PpkOpenButton = new System.Windows.Forms.Button();
			this.PpkFilePath = new System.Windows.Forms.TextBox();
			this.PpkBrowseButton = new System.Windows.Forms.Button();
			this.PpkKeyGroup = new System.Windows.Forms.GroupBox();
			this.PpkKeyText = new System.Windows.Forms.TextBox();
			this.PublicKeyTab = new System.Windows.Forms.TabPage();
			this.PublicKeyDataGroup = new System.Windows.Forms.GroupBox();
			this.PublicKeyDataText = new System.Windows.Forms.TextBox();
			this.PublicKeyFileGroup = new System.Windows.Forms.GroupBox();
			this.PublicKeyOpenButton = new System.Windows.Forms.Button();
			this.PublicKeyFilePath = new System.Windows.Forms.TextBox();
			this.PublicKeyBrowseButton = new System.Windows.Forms.Button();
			this.SshPublicKeyTab = new System.Windows.Forms.TabPage();
			this.SshKeyFileGroup = new System.Windows.Forms.GroupBox();
			this.SshOpenButton = new System.Windows.Forms.Button();
			this.SshFilePath = new System.Windows.Forms.TextBox();
			this.SshBrowseButton = new System.Windows.Forms.Button();
			this.SshKeyDataGroup = new System.Windows.Forms.GroupBox();
			this.SshKeyDataText = new System.Windows.Forms.TextBox();
			this.KeyFileTab = new System.Windows.Forms.TabPage();
			this.KeyFileGroup = new System.Windows.Forms.GroupBox();
			this.KeyFileShowPassword = new System.Windows.Forms.CheckBox();
			this.KeyFilePasswordLabel = new System.Windows.Forms.Label();
			this.KeyFilePasswordText = new System.Windows.Forms.TextBox();
			this.KeyFileLocationLabel = new System.Windows.Forms.Label();
			this.KeyFileOpenButton = new System.Windows.Forms.Button();
			this.KeyFilePath = new System.Windows.Forms.TextBox();
			this.KeyFileBrowseButton = new System.Windows.Forms.Button();
			this.KeyDataGroup = new System.Windows.Forms.GroupBox();
			this.KeyFormatLabel = new System.Windows.Forms.Label();
			this.KeyFormatText = new System.Windows.Forms.TextBox();
			this.KeyDataText = new System.Windows.Forms.TextBox();
			this.KeyFileDescription = new System.Windows.Forms.Label();
			this.SecurityKeyTab = new System.Windows.Forms.TabPage();
			this.SecurityKeyGroup = new System.Windows.Forms.GroupBox();
			this.SecurityKeyCertificatesGroup = new System.Windows.Forms.GroupBox();
			this.PkcsLibraryLabel = new System.Windows.Forms.Label();
			this.PkcsLibraryPath = new System.Windows.Forms.TextBox();
			this.PkcsBrowseButton = new System.Windows.Forms.Button();
			this.PkcsSlotLabel = new System.Windows.Forms.Label();
			this.PkcsSlotSelector = new System.Windows.Forms.ComboBox();
			this.PkcsPinLabel = new System.Windows.Forms.Label();
			this.PkcsPinText = new System.Windows.Forms.TextBox();
			this.PkcsOpenButton = new System.Windows.Forms.Button();
			this.PkcsCertificatesList = new System.Windows.Forms.ListView();
			this.PkcsIssuedToColumn = new System.Windows.Forms.ColumnHeader();
			this.PkcsIssuedByColumn = new System.Windows.Forms.ColumnHeader();
			this.PkcsExpirationColumn = new System.Windows.Forms.ColumnHeader();
			this.PkcsThumbprintColumn = new System.Windows.Forms.ColumnHeader();
			this.MainTabControl.SuspendLayout();
			this.SystemStoreTab.SuspendLayout();
			this.SystemCertificatesGroup.SuspendLayout();
			this.SystemStoreGroup.SuspendLayout();
			this.UserStoreTab.SuspendLayout();
			this.UserAccountGroup.SuspendLayout();
			this.UserCertificatesGroup.SuspendLayout();
			this.UserStoreGroup.SuspendLayout();
			this.PfxFileTab.SuspendLayout();
			this.PfxCertificatesGroup.SuspendLayout();
			this.PfxFileGroup.SuspendLayout();
			this.PemFileTab.SuspendLayout();
			this.PemFileGroup.SuspendLayout();
			this.PemKeyGroup.SuspendLayout();
			this.PpkFileTab.SuspendLayout();
			this.PpkFileGroup.SuspendLayout();
			this.PpkKeyGroup.SuspendLayout();
			this.PublicKeyTab.SuspendLayout();
			this.PublicKeyDataGroup.SuspendLayout();
			this.PublicKeyFileGroup.SuspendLayout();
			this.SshPublicKeyTab.SuspendLayout();
			this.SshKeyFileGroup.SuspendLayout();
			this.SshKeyDataGroup.SuspendLayout();
			this.KeyFileTab.SuspendLayout();
			this.KeyFileGroup.SuspendLayout();
			this.KeyDataGroup.SuspendLayout();
			this.SecurityKeyTab.SuspendLayout();
			this.SecurityKeyGroup.SuspendLayout();
			this.SecurityKeyCertificatesGroup.SuspendLayout();
			this.SuspendLayout();
			// 
			// CancelActionButton
			// 
			this.CancelActionButton.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.CancelActionButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelActionButton.Location = new System.Drawing.Point(525, 334);
			this.CancelActionButton.Name = "CancelActionButton";
			this.CancelActionButton.Size = new System.Drawing.Size(75, 23);
			this.CancelActionButton.TabIndex = 6;
			this.CancelActionButton.Text = "&Cancel";
			// 
			// OkButton
			// 
			this.OkButton.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OkButton.Enabled = false;
			this.OkButton.Location = new System.Drawing.Point(444, 334);
			this.OkButton.Name = "OkButton";
			this.OkButton.Size = new System.Drawing.Size(75, 23);
			this.OkButton.TabIndex = 5;
			this.OkButton.Text = "&OK";
			this.OkButton.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// ClearButton
			// 
			this.ClearButton.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.ClearButton.Enabled = false;
			this.ClearButton.Location = new System.Drawing.Point(12, 334);
			this.ClearButton.Name = "ClearButton";
			this.ClearButton.Size = new System.Drawing.Size(75, 23);
			this.ClearButton.TabIndex = 6;
			this.ClearButton.Text = "Clea&r";
			this.ClearButton.Click += new System.EventHandler(this.btnClear_Click);
			// 
			// MainTabControl
			// 
			this.MainTabControl.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
				| System.Windows.Forms.AnchorStyles.Left
				| System.Windows.Forms.AnchorStyles.Right);
			this.MainTabControl.Controls.Add(this.SystemStoreTab);
			this.MainTabControl.Controls.Add(this.UserStoreTab);
			this.MainTabControl.Controls.Add(this.PfxFileTab);
			this.MainTabControl.Controls.Add(this.PemFileTab);
			this.MainTabControl.Controls.Add(this.PpkFileTab);
			this.MainTabControl.Controls.Add(this.PublicKeyTab);
			this.MainTabControl.Controls.Add(this.SshPublicKeyTab);
			this.MainTabControl.Controls.Add(this.KeyFileTab);
			this.MainTabControl.Controls.Add(this.SecurityKeyTab);
			this.MainTabControl.Location = new System.Drawing.Point(12, 12);
			this.MainTabControl.Name = "MainTabControl";
			this.MainTabControl.SelectedIndex = 0;
			this.MainTabControl.Size = new System.Drawing.Size(588, 316);
			this.MainTabControl.TabIndex = 7;
			this.MainTabControl.SelectedIndexChanged += new System.EventHandler(this.MainTabControl_SelectedIndexChanged);
			// 
			// SystemStoreTab
			// 
			this.SystemStoreTab.Controls.Add(this.SystemCertificatesGroup);
			this.SystemStoreTab.Controls.Add(this.SystemStoreGroup);
			this.SystemStoreTab.Location = new System.Drawing.Point(4, 22);
			this.SystemStoreTab.Name = "SystemStoreTab";
			this.SystemStoreTab.Size = new System.Drawing.Size(580, 290);
			this.SystemStoreTab.TabIndex = 0;
			this.SystemStoreTab.Text = "System Store";
			// 
			// SystemCertificatesGroup
			// 
			this.SystemCertificatesGroup.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
				| System.Windows.Forms.AnchorStyles.Left
				| System.Windows.Forms.AnchorStyles.Right);
			this.SystemCertificatesGroup.Controls.Add(this.SystemCertificatesList);
			this.SystemCertificatesGroup.Location = new System.Drawing.Point(3, 55);
			this.SystemCertificatesGroup.Name = "SystemCertificatesGroup";
			this.SystemCertificatesGroup.Size = new System.Drawing.Size(574, 232);
			this.SystemCertificatesGroup.TabIndex = 1;
			this.SystemCertificatesGroup.TabStop = false;
			this.SystemCertificatesGroup.Text = "Certificates";
			// 
			// SystemCertificatesList
			// 
			this.SystemCertificatesList.AllowColumnReorder = true;
			this.SystemCertificatesList.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
				| System.Windows.Forms.AnchorStyles.Left
				| System.Windows.Forms.AnchorStyles.Right);
			this.SystemCertificatesList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							this.SystemIssuedToColumn,
																							this.SystemIssuedByColumn,
																							this.SystemExpirationColumn,
																							this.SystemThumbprintColumn});
			this.SystemCertificatesList.FullRowSelect = true;
			this.SystemCertificatesList.HideSelection = false;
			this.SystemCertificatesList.Location = new System.Drawing.Point(6, 19);
			this.SystemCertificatesList.MultiSelect = false;
			this.SystemCertificatesList.Name = "SystemCertificatesList";
			this.SystemCertificatesList.Size = new System.Drawing.Size(562, 207);
			this.SystemCertificatesList.TabIndex = 0;
			this.SystemCertificatesList.UseCompatibleStateImageBehavior = false;
			this.SystemCertificatesList.View = System.Windows.Forms.View.Details;
			this.SystemCertificatesList.Click += new System.EventHandler(this.cmCertList_Click);
			// 
			// SystemIssuedToColumn
			// 
			this.SystemIssuedToColumn.Text = "Issued To";
			this.SystemIssuedToColumn.Width = 178;
			// 
			// SystemIssuedByColumn
			// 
			this.SystemIssuedByColumn.Text = "Issued By";
			this.SystemIssuedByColumn.Width = 178;
			// 
			// SystemExpirationColumn
			// 
			this.SystemExpirationColumn.Text = "Expiration Date";
			this.SystemExpirationColumn.Width = 85;
			// 
			// SystemThumbprintColumn
			// 
			this.SystemThumbprintColumn.Text = "Thumbprint";
			this.SystemThumbprintColumn.Width = 120;
			// 
			// SystemStoreGroup
			// 
			this.SystemStoreGroup.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
				| System.Windows.Forms.AnchorStyles.Right);
			this.SystemStoreGroup.Controls.Add(this.SystemStoreSelector);
			this.SystemStoreGroup.Location = new System.Drawing.Point(3, 3);
			this.SystemStoreGroup.Name = "SystemStoreGroup";
			this.SystemStoreGroup.Size = new System.Drawing.Size(574, 46);
			this.SystemStoreGroup.TabIndex = 0;
			this.SystemStoreGroup.TabStop = false;
			this.SystemStoreGroup.Text = "Store";
			// 
			// SystemStoreSelector
			// 
			this.SystemStoreSelector.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
				| System.Windows.Forms.AnchorStyles.Right);
			this.SystemStoreSelector.Location = new System.Drawing.Point(6, 19);
			this.SystemStoreSelector.Name = "SystemStoreSelector";
			this.SystemStoreSelector.Size = new System.Drawing.Size(562, 21);
			this.SystemStoreSelector.TabIndex = 0;
			this.SystemStoreSelector.SelectedIndexChanged += new System.EventHandler(this.lstLocalStore_SelectedIndexChanged);
			// 
			// UserStoreTab
			// 
			this.UserStoreTab.Controls.Add(this.UserAccountGroup);
			this.UserStoreTab.Controls.Add(this.UserCertificatesGroup);
			this.UserStoreTab.Controls.Add(this.UserStoreGroup);
			this.UserStoreTab.Location = new System.Drawing.Point(4, 22);
			this.UserStoreTab.Name = "UserStoreTab";
			this.UserStoreTab.Size = new System.Drawing.Size(580, 290);
			this.UserStoreTab.TabIndex = 1;
			this.UserStoreTab.Text = "User Store";
			// 
			// UserAccountGroup
			// 
			this.UserAccountGroup.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.UserAccountGroup.Controls.Add(this.UserCurrentLabel);
			this.UserAccountGroup.Controls.Add(this.UserChangeButton);
			this.UserAccountGroup.Location = new System.Drawing.Point(329, 3);
			this.UserAccountGroup.Name = "UserAccountGroup";
			this.UserAccountGroup.Size = new System.Drawing.Size(248, 46);
			this.UserAccountGroup.TabIndex = 1;
			this.UserAccountGroup.TabStop = false;
			this.UserAccountGroup.Text = "User Account";
			// 
			// UserCurrentLabel
			// 
			this.UserCurrentLabel.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
				| System.Windows.Forms.AnchorStyles.Right);
			this.UserCurrentLabel.Location = new System.Drawing.Point(6, 22);
			this.UserCurrentLabel.Name = "UserCurrentLabel";
			this.UserCurrentLabel.Size = new System.Drawing.Size(155, 18);
			this.UserCurrentLabel.TabIndex = 0;
			this.UserCurrentLabel.Text = "Current User";
			// 
			// UserChangeButton
			// 
			this.UserChangeButton.Location = new System.Drawing.Point(167, 17);
			this.UserChangeButton.Name = "UserChangeButton";
			this.UserChangeButton.Size = new System.Drawing.Size(75, 23);
			this.UserChangeButton.TabIndex = 1;
			this.UserChangeButton.Text = "Change...";
			this.UserChangeButton.Click += new System.EventHandler(this.btnChangeUser_Click);
			// 
			// UserCertificatesGroup
			// 
			this.UserCertificatesGroup.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
				| System.Windows.Forms.AnchorStyles.Left
				| System.Windows.Forms.AnchorStyles.Right);
			this.UserCertificatesGroup.Controls.Add(this.UserCertificatesList);
			this.UserCertificatesGroup.Location = new System.Drawing.Point(3, 55);
			this.UserCertificatesGroup.Name = "UserCertificatesGroup";
			this.UserCertificatesGroup.Size = new System.Drawing.Size(574, 232);
			this.UserCertificatesGroup.TabIndex = 2;
			this.UserCertificatesGroup.TabStop = false;
			this.UserCertificatesGroup.Text = "Certificates";
			// 
			// UserCertificatesList
			// 
			this.UserCertificatesList.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
				| System.Windows.Forms.AnchorStyles.Left
				| System.Windows.Forms.AnchorStyles.Right);
			this.UserCertificatesList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						   this.UserIssuedToColumn,
																						   this.UserIssuedByColumn,
																						   this.UserExpirationColumn,
																						   this.UserThumbprintColumn});
			this.UserCertificatesList.FullRowSelect = true;
			this.UserCertificatesList.HideSelection = false;
			this.UserCertificatesList.Location = new System.Drawing.Point(6, 19);
			this.UserCertificatesList.MultiSelect = false;
			this.UserCertificatesList.Name = "UserCertificatesList";
			this.UserCertificatesList.Size = new System.Drawing.Size(562, 207);
			this.UserCertificatesList.TabIndex = 0;
			this.UserCertificatesList.UseCompatibleStateImageBehavior = false;
			this.UserCertificatesList.View = System.Windows.Forms.View.Details;
			this.UserCertificatesList.Click += new System.EventHandler(this.cmCertList_Click);
			// 
			// UserIssuedToColumn
			// 
			this.UserIssuedToColumn.Text = "Issued To";
			this.UserIssuedToColumn.Width = 178;
			// 
			// UserIssuedByColumn
			// 
			this.UserIssuedByColumn.Text = "Issued By";
			this.UserIssuedByColumn.Width = 178;
			// 
			// UserExpirationColumn
			// 
			this.UserExpirationColumn.Text = "Expiration Date";
			this.UserExpirationColumn.Width = 85;
			// 
			// UserThumbprintColumn
			// 
			this.UserThumbprintColumn.Text = "Thumbprint";
			this.UserThumbprintColumn.Width = 120;
			// 
			// UserStoreGroup
			// 
			this.UserStoreGroup.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
				| System.Windows.Forms.AnchorStyles.Right);
			this.UserStoreGroup.Controls.Add(this.UserStoreSelector);
			this.UserStoreGroup.Location = new System.Drawing.Point(3, 3);
			this.UserStoreGroup.Name = "UserStoreGroup";
			this.UserStoreGroup.Size = new System.Drawing.Size(320, 46);
			this.UserStoreGroup.TabIndex = 0;
			this.UserStoreGroup.TabStop = false;
			this.UserStoreGroup.Text = "Store";
			// 
			// UserStoreSelector
			// 
			this.UserStoreSelector.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
				| System.Windows.Forms.AnchorStyles.Right);
			this.UserStoreSelector.Location = new System.Drawing.Point(6, 19);
			this.UserStoreSelector.Name = "UserStoreSelector";
			this.UserStoreSelector.Size = new System.Drawing.Size(308, 21);
			this.UserStoreSelector.TabIndex = 0;
			this.UserStoreSelector.SelectedIndexChanged += new System.EventHandler(this.lstUserStore_SelectedIndexChanged);
			// 
			// PfxFileTab
			// 
			this.PfxFileTab.Controls.Add(this.PfxCertificatesGroup);
			this.PfxFileTab.Controls.Add(this.PfxFileGroup);
			this.PfxFileTab.Location = new System.Drawing.Point(4, 22);
			this.PfxFileTab.Name = "PfxFileTab";
			this.PfxFileTab.Size = new System.Drawing.Size(580, 290);
			this.PfxFileTab.TabIndex = 2;
			this.PfxFileTab.Text = "PFX File";
			// 
			// PfxCertificatesGroup
			// 
			this.PfxCertificatesGroup.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
				| System.Windows.Forms.AnchorStyles.Left
				| System.Windows.Forms.AnchorStyles.Right);
			this.PfxCertificatesGroup.Controls.Add(this.PfxCertificatesList);
			this.PfxCertificatesGroup.Location = new System.Drawing.Point(3, 83);
			this.PfxCertificatesGroup.Name = "PfxCertificatesGroup";
			this.PfxCertificatesGroup.Size = new System.Drawing.Size(574, 204);
			this.PfxCertificatesGroup.TabIndex = 1;
			this.PfxCertificatesGroup.TabStop = false;
			this.PfxCertificatesGroup.Text = "Certificates";
			// 
			// PfxCertificatesList
			// 
			this.PfxCertificatesList.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
				| System.Windows.Forms.AnchorStyles.Left
				| System.Windows.Forms.AnchorStyles.Right);
			this.PfxCertificatesList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							  this.PfxIssuedToColumn,
																							  this.PfxIssuedByColumn,
																							  this.PfxExpirationColumn,
																							  this.PfxThumbprintColumn});
			this.PfxCertificatesList.FullRowSelect = true;
			this.PfxCertificatesList.HideSelection = false;
			this.PfxCertificatesList.Location = new System.Drawing.Point(6, 19);
			this.PfxCertificatesList.MultiSelect = false;
			this.PfxCertificatesList.Name = "PfxCertificatesList";
			this.PfxCertificatesList.Size = new System.Drawing.Size(562, 179);
			this.PfxCertificatesList.TabIndex = 0;
			this.PfxCertificatesList.UseCompatibleStateImageBehavior = false;
			this.PfxCertificatesList.View = System.Windows.Forms.View.Details;
			this.PfxCertificatesList.Click += new System.EventHandler(this.cmCertList_Click);
			// 
			// PfxIssuedToColumn
			// 
			this.PfxIssuedToColumn.Text = "Issued To";
			this.PfxIssuedToColumn.Width = 178;
			// 
			// PfxIssuedByColumn
			// 
			this.PfxIssuedByColumn.Text = "Issued By";
			this.PfxIssuedByColumn.Width = 178;
			// 
			// PfxExpirationColumn
			// 
			this.PfxExpirationColumn.Text = "Expiration Date";
			this.PfxExpirationColumn.Width = 85;
			// 
			// PfxThumbprintColumn
			// 
			this.PfxThumbprintColumn.Text = "Thumbprint";
			this.PfxThumbprintColumn.Width = 120;
			// 
			// PfxFileGroup
			// 
			this.PfxFileGroup.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
				| System.Windows.Forms.AnchorStyles.Right);
			this.PfxFileGroup.Controls.Add(this.PfxOpenButton);
			this.PfxFileGroup.Controls.Add(this.PfxShowPassword);
			this.PfxFileGroup.Controls.Add(this.PfxPasswordLabel);
			this.PfxFileGroup.Controls.Add(this.PfxFilePath);
			this.PfxFileGroup.Controls.Add(this.PfxPasswordText);
			this.PfxFileGroup.Controls.Add(this.PfxBrowseButton);
			this.PfxFileGroup.Controls.Add(this.PfxFileLabel);
			this.PfxFileGroup.Location = new System.Drawing.Point(3, 3);
			this.PfxFileGroup.Name = "PfxFileGroup";
			this.PfxFileGroup.Size = new System.Drawing.Size(574, 74);
			this.PfxFileGroup.TabIndex = 0;
			this.PfxFileGroup.TabStop = false;
			this.PfxFileGroup.Text = "PFX File";
			// 
			// PfxOpenButton
			// 
			this.PfxOpenButton.Location = new System.Drawing.Point(493, 45);
			this.PfxOpenButton.Name = "PfxOpenButton";
			this.PfxOpenButton.Size = new System.Drawing.Size(75, 23);
			this.PfxOpenButton.TabIndex = 6;
			this.PfxOpenButton.Text = "Op&en";
			this.PfxOpenButton.UseVisualStyleBackColor = true;
			this.PfxOpenButton.Click += new System.EventHandler(this.btnOpenFile_Click);
			// 
			// PfxShowPassword
			// 
			this.PfxShowPassword.AutoSize = true;
			this.PfxShowPassword.Location = new System.Drawing.Point(385, 49);
			this.PfxShowPassword.Name = "PfxShowPassword";
			this.PfxShowPassword.Size = new System.Drawing.Size(102, 17);
			this.PfxShowPassword.TabIndex = 5;
			this.PfxShowPassword.Text = "S&how Password";
			this.PfxShowPassword.UseVisualStyleBackColor = true;
			this.PfxShowPassword.CheckedChanged += new System.EventHandler(this.chkPasswordCheck_CheckedChanged);
			// 
			// PfxPasswordLabel
			// 
			this.PfxPasswordLabel.Location = new System.Drawing.Point(6, 50);
			this.PfxPasswordLabel.Name = "PfxPasswordLabel";
			this.PfxPasswordLabel.Size = new System.Drawing.Size(120, 13);
			this.PfxPasswordLabel.TabIndex = 3;
			this.PfxPasswordLabel.Text = "&Password (Optional):";
			// 
			// PfxFilePath
			// 
			this.PfxFilePath.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
				| System.Windows.Forms.AnchorStyles.Right);
			this.PfxFilePath.Location = new System.Drawing.Point(132, 18);
			this.PfxFilePath.Name = "PfxFilePath";
			this.PfxFilePath.Size = new System.Drawing.Size(355, 20);
			this.PfxFilePath.TabIndex = 1;
			this.PfxFilePath.TextChanged += new System.EventHandler(this.txtPFXFilePath_TextChanged);
			// 
			// PfxPasswordText
			// 
			this.PfxPasswordText.Location = new System.Drawing.Point(132, 47);
			this.PfxPasswordText.Name = "PfxPasswordText";
			this.PfxPasswordText.Size = new System.Drawing.Size(200, 20);
			this.PfxPasswordText.TabIndex = 4;
			this.PfxPasswordText.UseSystemPasswordChar = true;
			// 
			// PfxBrowseButton
			// 
			this.PfxBrowseButton.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.PfxBrowseButton.Location = new System.Drawing.Point(493, 16);
			this.PfxBrowseButton.Name = "PfxBrowseButton";
			this.PfxBrowseButton.Size = new System.Drawing.Size(75, 23);
			this.PfxBrowseButton.TabIndex = 2;
			this.PfxBrowseButton.Text = "&Browse...";
			this.PfxBrowseButton.Click += new System.EventHandler(this.btnBrowseFile_Click);
			// 
			// PfxFileLabel
			// 
			this.PfxFileLabel.Location = new System.Drawing.Point(6, 21);
			this.PfxFileLabel.Name = "PfxFileLabel";
			this.PfxFileLabel.Size = new System.Drawing.Size(120, 13);
			this.PfxFileLabel.TabIndex = 0;
			this.PfxFileLabel.Text = "PFX &File Location:";
			// 
			// PemFileTab
			// 
			this.PemFileTab.Controls.Add(this.PemFileGroup);
			this.PemFileTab.Controls.Add(this.PemKeyGroup);
			this.PemFileTab.Location = new System.Drawing.Point(4, 22);
			this.PemFileTab.Name = "PemFileTab";
			this.PemFileTab.Size = new System.Drawing.Size(580, 290);
			this.PemFileTab.TabIndex = 3;
			this.PemFileTab.Text = "PEM";
			// 
			// PemFileGroup
			// 
			this.PemFileGroup.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
				| System.Windows.Forms.AnchorStyles.Right);
			this.PemFileGroup.Controls.Add(this.PemShowPassword);
			this.PemFileGroup.Controls.Add(this.PemPasswordLabel);
			this.PemFileGroup.Controls.Add(this.PemPasswordText);
			this.PemFileGroup.Controls.Add(this.PemFileLabel);
			this.PemFileGroup.Controls.Add(this.PemOpenButton);
			this.PemFileGroup.Controls.Add(this.PemFilePath);
			this.PemFileGroup.Controls.Add(this.PemBrowseButton);
			this.PemFileGroup.Location = new System.Drawing.Point(3, 3);
			this.PemFileGroup.Name = "PemFileGroup";
			this.PemFileGroup.Size = new System.Drawing.Size(574, 74);
			this.PemFileGroup.TabIndex = 0;
			this.PemFileGroup.TabStop = false;
			this.PemFileGroup.Text = "PEM File";
			// 
			// PemShowPassword
			// 
			this.PemShowPassword.AutoSize = true;
			this.PemShowPassword.Location = new System.Drawing.Point(385, 49);
			this.PemShowPassword.Name = "PemShowPassword";
			this.PemShowPassword.Size = new System.Drawing.Size(102, 17);
			this.PemShowPassword.TabIndex = 5;
			this.PemShowPassword.Text = "S&how Password";
			this.PemShowPassword.UseVisualStyleBackColor = true;
			this.PemShowPassword.CheckedChanged += new System.EventHandler(this.chkPasswordCheck_CheckedChanged);
			// 
			// PemPasswordLabel
			// 
			this.PemPasswordLabel.Location = new System.Drawing.Point(6, 50);
			this.PemPasswordLabel.Name = "PemPasswordLabel";
			this.PemPasswordLabel.Size = new System.Drawing.Size(120, 13);
			this.PemPasswordLabel.TabIndex = 3;
			this.PemPasswordLabel.Text = "&Password (Optional):";
			// 
			// PemPasswordText
			// 
			this.PemPasswordText.Location = new System.Drawing.Point(132, 47);
			this.PemPasswordText.Name = "PemPasswordText";
			this.PemPasswordText.Size = new System.Drawing.Size(200, 20);
			this.PemPasswordText.TabIndex = 4;
			this.PemPasswordText.UseSystemPasswordChar = true;
			// 
			// PemFileLabel
			// 
			this.PemFileLabel.Location = new System.Drawing.Point(6, 21);
			this.PemFileLabel.Name = "PemFileLabel";
			this.PemFileLabel.Size = new System.Drawing.Size(120, 13);
			this.PemFileLabel.TabIndex = 0;
			this.PemFileLabel.Text = "PEM &File Location:";
			// 
			// PemOpenButton
			// 
			this.PemOpenButton.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.PemOpenButton.Location = new System.Drawing.Point(493, 45);
			this.PemOpenButton.Name = "PemOpenButton";
			this.PemOpenButton.Size = new System.Drawing.Size(75, 23);
			this.PemOpenButton.TabIndex = 6;
			this.PemOpenButton.Text = "Op&en";
			this.PemOpenButton.Click += new System.EventHandler(this.btnOpenFile_Click);
			// 
			// PemFilePath
			// 
			this.PemFilePath.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
				| System.Windows.Forms.AnchorStyles.Right);
			this.PemFilePath.Location = new System.Drawing.Point(132, 18);
			this.PemFilePath.Name = "PemFilePath";
			this.PemFilePath.Size = new System.Drawing.Size(355, 20);
			this.PemFilePath.TabIndex = 1;
			this.PemFilePath.TextChanged += new System.EventHandler(this.txtPEMFilePath_TextChanged);
			// 
			// PemBrowseButton
			// 
			this.PemBrowseButton.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.PemBrowseButton.Location = new System.Drawing.Point(493, 16);
			this.PemBrowseButton.Name = "PemBrowseButton";
			this.PemBrowseButton.Size = new System.Drawing.Size(75, 23);
			this.PemBrowseButton.TabIndex = 2;
			this.PemBrowseButton.Text = "&Browse...";
			this.PemBrowseButton.Click += new System.EventHandler(this.btnBrowseFile_Click);
			// 
			// PemKeyGroup
			// 
			this.PemKeyGroup.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
				| System.Windows.Forms.AnchorStyles.Left
				| System.Windows.Forms.AnchorStyles.Right);
			this.PemKeyGroup.Controls.Add(this.PemKeyText);
			this.PemKeyGroup.Location = new System.Drawing.Point(3, 83);
			this.PemKeyGroup.Name = "PemKeyGroup";
			this.PemKeyGroup.Size = new System.Drawing.Size(574, 204);
			this.PemKeyGroup.TabIndex = 1;
			this.PemKeyGroup.TabStop = false;
			this.PemKeyGroup.Text = "PEM-Encoded Key";
			// 
			// PemKeyText
			// 
			this.PemKeyText.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
				| System.Windows.Forms.AnchorStyles.Left
				| System.Windows.Forms.AnchorStyles.Right);
			this.PemKeyText.Font = new System.Drawing.Font("Courier New", 8.25F);
			this.PemKeyText.Location = new System.Drawing.Point(6, 19);
			this.PemKeyText.Multiline = true;
			this.PemKeyText.Name = "PemKeyText";
			this.PemKeyText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.PemKeyText.Size = new System.Drawing.Size(562, 179);
			this.PemKeyText.TabIndex = 0;
			// 
			// PpkFileTab
			// 
			this.PpkFileTab.Controls.Add(this.PpkFileGroup);
			this.PpkFileTab.Controls.Add(this.PpkKeyGroup);
			this.PpkFileTab.Location = new System.Drawing.Point(4, 22);
			this.PpkFileTab.Name = "PpkFileTab";
			this.PpkFileTab.Size = new System.Drawing.Size(580, 290);
			this.PpkFileTab.TabIndex = 3;
			this.PpkFileTab.Text = "PPK";
			// 
			// PpkFileGroup
			// 
			this.PpkFileGroup.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
				| System.Windows.Forms.AnchorStyles.Right);
			this.PpkFileGroup.Controls.Add(this.PpkShowPassword);
			this.PpkFileGroup.Controls.Add(this.PpkPasswordLabel);
			this.PpkFileGroup.Controls.Add(this.PpkPasswordText);
			this.PpkFileGroup.Controls.Add(this.PpkFileLabel);
			this.PpkFileGroup.Controls.Add(this.PpkOpenButton);
			this.PpkFileGroup.Controls.Add(this.PpkFilePath);
			this.PpkFileGroup.Controls.Add(this.PpkBrowseButton);
			this.PpkFileGroup.Location = new System.Drawing.Point(3, 3);
			this.PpkFileGroup.Name = "PpkFileGroup";
			this.PpkFileGroup.Size = new System.Drawing.Size(574, 74);
			this.PpkFileGroup.TabIndex = 0;
			this.PpkFileGroup.TabStop = false;
			this.PpkFileGroup.Text = "PPK File";
			// 
			// PpkShowPassword
			// 
			this.PpkShowPassword.AutoSize = true;
			this.PpkShowPassword.Location = new System.Drawing.Point(385, 49);
			this.PpkShowPassword.Name = "PpkShowPassword";
			this.PpkShowPassword.Size = new System.Drawing.Size(102, 17);
			this.PpkShowPassword.TabIndex = 5;
			this.PpkShowPassword.Text = "S&how Password";
			this.PpkShowPassword.UseVisualStyleBackColor = true;
			this.PpkShowPassword.CheckedChanged += new System.EventHandler(this.chkPasswordCheck_CheckedChanged);
			// 
			// PpkPasswordLabel
			// 
			this.PpkPasswordLabel.Location = new System.Drawing.Point(6, 50);
			this.PpkPasswordLabel.Name = "PpkPasswordLabel";
			this.PpkPasswordLabel.Size = new System.Drawing.Size(120, 13);
			this.PpkPasswordLabel.TabIndex = 3;
			this.PpkPasswordLabel.Text = "&Password (Optional):";
			// 
			// PpkPasswordText
			// 
			this.PpkPasswordText.Location = new System.Drawing.Point(132, 47);
			this.PpkPasswordText.Name = "PpkPasswordText";
			this.PpkPasswordText.Size = new System.Drawing.Size(200, 20);
			this.PpkPasswordText.TabIndex = 4;
			this.PpkPasswordText.UseSystemPasswordChar = true;
			// 
			// PpkFileLabel
			// 
			this.PpkFileLabel.Location = new System.Drawing.Point(6, 21);
			this.PpkFileLabel.Name = "PpkFileLabel";
			this.PpkFileLabel.Size = new System.Drawing.Size(120, 13);
			this.PpkFileLabel.TabIndex = 0;
			this.PpkFileLabel.Text = "PPK &File Location:";
			// 
			// PpkOpenButton
			// 
			this.PpkOpenButton.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.PpkOpenButton.Location = new System.Drawing.Point(493, 45);
			this.PpkOpenButton.Name = "PpkOpenButton";
			this.PpkOpenButton.Size = new System.Drawing.Size(75, 23);
			this.PpkOpenButton.TabIndex = 6;
			this.PpkOpenButton.Text = "Op&en";
			this.PpkOpenButton.Click += new System.EventHandler(this.btnOpenFile_Click);
			// 
			// PpkFilePath
			// 
			this.PpkFilePath.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
				| System.Windows.Forms.AnchorStyles.Right);
			this.PpkFilePath.Location = new System.Drawing.Point(132, 18);
			this.PpkFilePath.Name = "PpkFilePath";
			this.PpkFilePath.Size = new System.Drawing.Size(355, 20);
			this.PpkFilePath.TabIndex = 1;
			this.PpkFilePath.TextChanged += new System.EventHandler(this.txtPPKFilePath_TextChanged);
			// 
			// PpkBrowseButton
			// 
			this.PpkBrowseButton.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.PpkBrowseButton.Location = new System.Drawing.Point(493, 16);
			this.PpkBrowseButton.Name = "PpkBrowseButton";
			this.PpkBrowseButton.Size = new System.Drawing.Size(75, 23);
			this.PpkBrowseButton.TabIndex = 2;
			this.PpkBrowseButton.Text = "&Browse...";
			this.PpkBrowseButton.Click += new System.EventHandler(this.btnBrowseFile_Click);
			// 
			// PpkKeyGroup
			// 
			this.PpkKeyGroup.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
				| System.Windows.Forms.AnchorStyles.Left
				| System.Windows.Forms.AnchorStyles.Right);
			this.PpkKeyGroup.Controls.Add(this.PpkKeyText);
			this.PpkKeyGroup.Location = new System.Drawing.Point(3, 83);
			this.PpkKeyGroup.Name = "PpkKeyGroup";
			this.PpkKeyGroup.Size = new System.Drawing.Size(574, 204);
			this.PpkKeyGroup.TabIndex = 1;
			this.PpkKeyGroup.TabStop = false;
			this.PpkKeyGroup.Text = "PEM-Encoded Key";
			// 
			// PpkKeyText
			// 
			this.PpkKeyText.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
				| System.Windows.Forms.AnchorStyles.Left
				| System.Windows.Forms.AnchorStyles.Right);
			this.PpkKeyText.Font = new System.Drawing.Font("Courier New", 8.25F);
			this.PpkKeyText.Location = new System.Drawing.Point(6, 19);
			this.PpkKeyText.Multiline = true;
			this.PpkKeyText.Name = "PpkKeyText";
			this.PpkKeyText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.PpkKeyText.Size = new System.Drawing.Size(562, 179);
			this.PpkKeyText.TabIndex = 0;
			// 
			// PublicKeyTab
			// 
			this.PublicKeyTab.Controls.Add(this.PublicKeyDataGroup);
			this.PublicKeyTab.Controls.Add(this.PublicKeyFileGroup);
			this.PublicKeyTab.Location = new System.Drawing.Point(4, 22);
			this.PublicKeyTab.Name = "PublicKeyTab";
			this.PublicKeyTab.Size = new System.Drawing.Size(580, 290);
			this.PublicKeyTab.TabIndex = 4;
			this.PublicKeyTab.Text = "Public Key / Certificate";
			// 
			// PublicKeyDataGroup
			// 
			this.PublicKeyDataGroup.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
				| System.Windows.Forms.AnchorStyles.Left
				| System.Windows.Forms.AnchorStyles.Right);
			this.PublicKeyDataGroup.Controls.Add(this.PublicKeyDataText);
			this.PublicKeyDataGroup.Location = new System.Drawing.Point(3, 55);
			this.PublicKeyDataGroup.Name = "PublicKeyDataGroup";
			this.PublicKeyDataGroup.Size = new System.Drawing.Size(574, 232);
			this.PublicKeyDataGroup.TabIndex = 1;
			this.PublicKeyDataGroup.TabStop = false;
			this.PublicKeyDataGroup.Text = "Public Key Data";
			// 
			// PublicKeyDataText
			// 
			this.PublicKeyDataText.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
				| System.Windows.Forms.AnchorStyles.Left
				| System.Windows.Forms.AnchorStyles.Right);
			this.PublicKeyDataText.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.PublicKeyDataText.Location = new System.Drawing.Point(6, 19);
			this.PublicKeyDataText.Multiline = true;
			this.PublicKeyDataText.Name = "PublicKeyDataText";
			this.PublicKeyDataText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.PublicKeyDataText.Size = new System.Drawing.Size(562, 207);
			this.PublicKeyDataText.TabIndex = 0;
			this.PublicKeyDataText.ModifiedChanged += new System.EventHandler(this.txtPubKeyData_ModifiedChanged);
			// 
			// PublicKeyFileGroup
			// 
			this.PublicKeyFileGroup.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
				| System.Windows.Forms.AnchorStyles.Right);
			this.PublicKeyFileGroup.Controls.Add(this.PublicKeyOpenButton);
			this.PublicKeyFileGroup.Controls.Add(this.PublicKeyFilePath);
			this.PublicKeyFileGroup.Controls.Add(this.PublicKeyBrowseButton);
			this.PublicKeyFileGroup.Location = new System.Drawing.Point(3, 3);
			this.PublicKeyFileGroup.Name = "PublicKeyFileGroup";
			this.PublicKeyFileGroup.Size = new System.Drawing.Size(574, 46);
			this.PublicKeyFileGroup.TabIndex = 0;
			this.PublicKeyFileGroup.TabStop = false;
			this.PublicKeyFileGroup.Text = "Public Key";
			// 
			// PublicKeyOpenButton
			// 
			this.PublicKeyOpenButton.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.PublicKeyOpenButton.Location = new System.Drawing.Point(493, 17);
			this.PublicKeyOpenButton.Name = "PublicKeyOpenButton";
			this.PublicKeyOpenButton.Size = new System.Drawing.Size(75, 23);
			this.PublicKeyOpenButton.TabIndex = 2;
			this.PublicKeyOpenButton.Text = "Op&en";
			this.PublicKeyOpenButton.Click += new System.EventHandler(this.btnOpenFile_Click);
			// 
			// PublicKeyFilePath
			// 
			this.PublicKeyFilePath.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
				| System.Windows.Forms.AnchorStyles.Right);
			this.PublicKeyFilePath.Location = new System.Drawing.Point(6, 19);
			this.PublicKeyFilePath.Name = "PublicKeyFilePath";
			this.PublicKeyFilePath.Size = new System.Drawing.Size(400, 20);
			this.PublicKeyFilePath.TabIndex = 0;
			// 
			// PublicKeyBrowseButton
			// 
			this.PublicKeyBrowseButton.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.PublicKeyBrowseButton.Location = new System.Drawing.Point(412, 17);
			this.PublicKeyBrowseButton.Name = "PublicKeyBrowseButton";
			this.PublicKeyBrowseButton.Size = new System.Drawing.Size(75, 23);
			this.PublicKeyBrowseButton.TabIndex = 1;
			this.PublicKeyBrowseButton.Text = "&Browse...";
			this.PublicKeyBrowseButton.Click += new System.EventHandler(this.btnBrowseFile_Click);
			// 
			// SshPublicKeyTab
			// 
			this.SshPublicKeyTab.Controls.Add(this.SshKeyFileGroup);
			this.SshPublicKeyTab.Controls.Add(this.SshKeyDataGroup);
			this.SshPublicKeyTab.Location = new System.Drawing.Point(4, 22);
			this.SshPublicKeyTab.Name = "SshPublicKeyTab";
			this.SshPublicKeyTab.Size = new System.Drawing.Size(580, 290);
			this.SshPublicKeyTab.TabIndex = 5;
			this.SshPublicKeyTab.Text = "SSH Public Key";
			// 
			// SshKeyFileGroup
			// 
			this.SshKeyFileGroup.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
				| System.Windows.Forms.AnchorStyles.Right);
			this.SshKeyFileGroup.Controls.Add(this.SshOpenButton);
			this.SshKeyFileGroup.Controls.Add(this.SshFilePath);
			this.SshKeyFileGroup.Controls.Add(this.SshBrowseButton);
			this.SshKeyFileGroup.Location = new System.Drawing.Point(3, 3);
			this.SshKeyFileGroup.Name = "SshKeyFileGroup";
			this.SshKeyFileGroup.Size = new System.Drawing.Size(574, 46);
			this.SshKeyFileGroup.TabIndex = 0;
			this.SshKeyFileGroup.TabStop = false;
			this.SshKeyFileGroup.Text = "SSH Public Key";
			// 
			// SshOpenButton
			// 
			this.SshOpenButton.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.SshOpenButton.Location = new System.Drawing.Point(493, 17);
			this.SshOpenButton.Name = "SshOpenButton";
			this.SshOpenButton.Size = new System.Drawing.Size(75, 23);
			this.SshOpenButton.TabIndex = 2;
			this.SshOpenButton.Text = "Op&en";
			this.SshOpenButton.Click += new System.EventHandler(this.btnOpenFile_Click);
			// 
			// SshFilePath
			// 
			this.SshFilePath.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
				| System.Windows.Forms.AnchorStyles.Right);
			this.SshFilePath.Location = new System.Drawing.Point(6, 19);
			this.SshFilePath.Name = "SshFilePath";
			this.SshFilePath.Size = new System.Drawing.Size(400, 20);
			this.SshFilePath.TabIndex = 0;
			// 
			// SshBrowseButton
			// 
			this.SshBrowseButton.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.SshBrowseButton.Location = new System.Drawing.Point(412, 17);
			this.SshBrowseButton.Name = "SshBrowseButton";
			this.SshBrowseButton.Size = new System.Drawing.Size(75, 23);
			this.SshBrowseButton.TabIndex = 1;
			this.SshBrowseButton.Text = "&Browse...";
			this.SshBrowseButton.Click += new System.EventHandler(this.btnBrowseFile_Click);
			// 
			// SshKeyDataGroup
			// 
			this.SshKeyDataGroup.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
				| System.Windows.Forms.AnchorStyles.Left
				| System.Windows.Forms.AnchorStyles.Right);
			this.SshKeyDataGroup.Controls.Add(this.SshKeyDataText);
			this.SshKeyDataGroup.Location = new System.Drawing.Point(3, 55);
			this.SshKeyDataGroup.Name = "SshKeyDataGroup";
			this.SshKeyDataGroup.Size = new System.Drawing.Size(574, 232);
			this.SshKeyDataGroup.TabIndex = 1;
			this.SshKeyDataGroup.TabStop = false;
			this.SshKeyDataGroup.Text = "SSH Public Key Data";
			// 
			// SshKeyDataText
			// 
			this.SshKeyDataText.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
				| System.Windows.Forms.AnchorStyles.Left
				| System.Windows.Forms.AnchorStyles.Right);
			this.SshKeyDataText.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.SshKeyDataText.Location = new System.Drawing.Point(6, 19);
			this.SshKeyDataText.Multiline = true;
			this.SshKeyDataText.Name = "SshKeyDataText";
			this.SshKeyDataText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.SshKeyDataText.Size = new System.Drawing.Size(562, 207);
			this.SshKeyDataText.TabIndex = 0;
			this.SshKeyDataText.ModifiedChanged += new System.EventHandler(this.txtSSHPubKey_ModifiedChanged);
			// 
			// KeyFileTab
			// 
			this.KeyFileTab.Controls.Add(this.KeyFileGroup);
			this.KeyFileTab.Controls.Add(this.KeyDataGroup);
			this.KeyFileTab.Location = new System.Drawing.Point(4, 22);
			this.KeyFileTab.Name = "KeyFileTab";
			this.KeyFileTab.Size = new System.Drawing.Size(580, 290);
			this.KeyFileTab.TabIndex = 6;
			this.KeyFileTab.Text = "Key File";
			// 
			// KeyFileGroup
			// 
			this.KeyFileGroup.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
				| System.Windows.Forms.AnchorStyles.Right);
			this.KeyFileGroup.Controls.Add(this.KeyFileShowPassword);
			this.KeyFileGroup.Controls.Add(this.KeyFileDescription);
			this.KeyFileGroup.Controls.Add(this.KeyFilePasswordLabel);
			this.KeyFileGroup.Controls.Add(this.KeyFilePasswordText);
			this.KeyFileGroup.Controls.Add(this.KeyFileLocationLabel);
			this.KeyFileGroup.Controls.Add(this.KeyFileOpenButton);
			this.KeyFileGroup.Controls.Add(this.KeyFilePath);
			this.KeyFileGroup.Controls.Add(this.KeyFileBrowseButton);
			this.KeyFileGroup.Location = new System.Drawing.Point(3, 3);
			this.KeyFileGroup.Name = "KeyFileGroup";
			this.KeyFileGroup.Size = new System.Drawing.Size(574, 105);
			this.KeyFileGroup.TabIndex = 0;
			this.KeyFileGroup.TabStop = false;
			this.KeyFileGroup.Text = "Key File";
			// 
			// KeyFileShowPassword
			// 
			this.KeyFileShowPassword.AutoSize = true;
			this.KeyFileShowPassword.Location = new System.Drawing.Point(385, 79);
			this.KeyFileShowPassword.Name = "KeyFileShowPassword";
			this.KeyFileShowPassword.Size = new System.Drawing.Size(102, 17);
			this.KeyFileShowPassword.TabIndex = 3;
			this.KeyFileShowPassword.Text = "S&how Password";
			this.KeyFileShowPassword.UseVisualStyleBackColor = true;
			this.KeyFileShowPassword.CheckedChanged += new System.EventHandler(this.chkPasswordCheck_CheckedChanged);
			// 
			// KeyFileDescription
			// 
			this.KeyFileDescription.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
				| System.Windows.Forms.AnchorStyles.Right);
			this.KeyFileDescription.ForeColor = System.Drawing.SystemColors.ControlText;
			this.KeyFileDescription.Location = new System.Drawing.Point(6, 16);
			this.KeyFileDescription.Name = "KeyFileDescription";
			this.KeyFileDescription.Size = new System.Drawing.Size(562, 26);
			this.KeyFileDescription.TabIndex = 6;
			this.KeyFileDescription.Text = "Use the Browse button below to select a private key file. Key files of all stand" +
				"ard formats are supported including: PFX, PPK, OpenSSH, PEM, etc. After select" +
				"ing a file enter the password (if any) and press Open to load the key.";
			// 
			// KeyFilePasswordLabel
			// 
			this.KeyFilePasswordLabel.Location = new System.Drawing.Point(6, 80);
			this.KeyFilePasswordLabel.Name = "KeyFilePasswordLabel";
			this.KeyFilePasswordLabel.Size = new System.Drawing.Size(120, 13);
			this.KeyFilePasswordLabel.TabIndex = 3;
			this.KeyFilePasswordLabel.Text = "&Password (Optional):";
			// 
			// KeyFilePasswordText
			// 
			this.KeyFilePasswordText.Location = new System.Drawing.Point(132, 77);
			this.KeyFilePasswordText.Name = "KeyFilePasswordText";
			this.KeyFilePasswordText.Size = new System.Drawing.Size(200, 20);
			this.KeyFilePasswordText.TabIndex = 2;
			this.KeyFilePasswordText.UseSystemPasswordChar = true;
			// 
			// KeyFileLocationLabel
			// 
			this.KeyFileLocationLabel.Location = new System.Drawing.Point(6, 51);
			this.KeyFileLocationLabel.Name = "KeyFileLocationLabel";
			this.KeyFileLocationLabel.Size = new System.Drawing.Size(120, 13);
			this.KeyFileLocationLabel.TabIndex = 0;
			this.KeyFileLocationLabel.Text = "&File Location:";
			// 
			// KeyFileOpenButton
			// 
			this.KeyFileOpenButton.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.KeyFileOpenButton.Location = new System.Drawing.Point(493, 75);
			this.KeyFileOpenButton.Name = "KeyFileOpenButton";
			this.KeyFileOpenButton.Size = new System.Drawing.Size(75, 23);
			this.KeyFileOpenButton.TabIndex = 4;
			this.KeyFileOpenButton.Text = "Op&en";
			this.KeyFileOpenButton.Click += new System.EventHandler(this.btnOpenFile_Click);
			// 
			// KeyFilePath
			// 
			this.KeyFilePath.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
				| System.Windows.Forms.AnchorStyles.Right);
			this.KeyFilePath.Location = new System.Drawing.Point(132, 48);
			this.KeyFilePath.Name = "KeyFilePath";
			this.KeyFilePath.Size = new System.Drawing.Size(355, 20);
			this.KeyFilePath.TabIndex = 0;
			this.KeyFilePath.TextChanged += new System.EventHandler(this.txtKeyFilePath_TextChanged);
			// 
			// KeyFileBrowseButton
			// 
			this.KeyFileBrowseButton.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.KeyFileBrowseButton.Location = new System.Drawing.Point(493, 46);
			this.KeyFileBrowseButton.Name = "KeyFileBrowseButton";
			this.KeyFileBrowseButton.Size = new System.Drawing.Size(75, 23);
			this.KeyFileBrowseButton.TabIndex = 1;
			this.KeyFileBrowseButton.Text = "&Browse...";
			this.KeyFileBrowseButton.Click += new System.EventHandler(this.btnBrowseFile_Click);
			// 
			// KeyDataGroup
			// 
			this.KeyDataGroup.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
				| System.Windows.Forms.AnchorStyles.Left
				| System.Windows.Forms.AnchorStyles.Right);
			this.KeyDataGroup.Controls.Add(this.KeyFormatLabel);
			this.KeyDataGroup.Controls.Add(this.KeyFormatText);
			this.KeyDataGroup.Controls.Add(this.KeyDataText);
			this.KeyDataGroup.Location = new System.Drawing.Point(3, 114);
			this.KeyDataGroup.Name = "KeyDataGroup";
			this.KeyDataGroup.Size = new System.Drawing.Size(574, 173);
			this.KeyDataGroup.TabIndex = 1;
			this.KeyDataGroup.TabStop = false;
			this.KeyDataGroup.Text = "Key Data";
			// 
			// KeyFormatLabel
			// 
			this.KeyFormatLabel.Location = new System.Drawing.Point(6, 16);
			this.KeyFormatLabel.Name = "KeyFormatLabel";
			this.KeyFormatLabel.Size = new System.Drawing.Size(120, 13);
			this.KeyFormatLabel.TabIndex = 1;
			this.KeyFormatLabel.Text = "Key Format :";
			// 
			// KeyFormatText
			// 
			this.KeyFormatText.Location = new System.Drawing.Point(132, 13);
			this.KeyFormatText.Name = "KeyFormatText";
			this.KeyFormatText.ReadOnly = true;
			this.KeyFormatText.Size = new System.Drawing.Size(200, 20);
			this.KeyFormatText.TabIndex = 2;
			// 
			// KeyDataText
			// 
			this.KeyDataText.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
				| System.Windows.Forms.AnchorStyles.Left
				| System.Windows.Forms.AnchorStyles.Right);
			this.KeyDataText.Font = new System.Drawing.Font("Courier New", 8.25F);
			this.KeyDataText.Location = new System.Drawing.Point(6, 39);
			this.KeyDataText.Multiline = true;
			this.KeyDataText.Name = "KeyDataText";
			this.KeyDataText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.KeyDataText.Size = new System.Drawing.Size(562, 128);
			this.KeyDataText.TabIndex = 4;
			// 
			// SecurityKeyTab
			// 
			this.SecurityKeyTab.Controls.Add(this.SecurityKeyGroup);
			this.SecurityKeyTab.Controls.Add(this.SecurityKeyCertificatesGroup);
			this.SecurityKeyTab.Location = new System.Drawing.Point(4, 22);
			this.SecurityKeyTab.Name = "SecurityKeyTab";
			this.SecurityKeyTab.Size = new System.Drawing.Size(580, 290);
			this.SecurityKeyTab.TabIndex = 6;
			this.SecurityKeyTab.Text = "Security Key";
			// 
			// SecurityKeyGroup
			// 
			this.SecurityKeyGroup.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left
				| System.Windows.Forms.AnchorStyles.Right);
			this.SecurityKeyGroup.Controls.Add(this.PkcsLibraryLabel);
			this.SecurityKeyGroup.Controls.Add(this.PkcsLibraryPath);
			this.SecurityKeyGroup.Controls.Add(this.PkcsBrowseButton);
			this.SecurityKeyGroup.Controls.Add(this.PkcsSlotLabel);
			this.SecurityKeyGroup.Controls.Add(this.PkcsSlotSelector);
			this.SecurityKeyGroup.Controls.Add(this.PkcsPinLabel);
			this.SecurityKeyGroup.Controls.Add(this.PkcsPinText);
			this.SecurityKeyGroup.Controls.Add(this.PkcsOpenButton);
			this.SecurityKeyGroup.Location = new System.Drawing.Point(3, 3);
			this.SecurityKeyGroup.Name = "SecurityKeyGroup";
			this.SecurityKeyGroup.Size = new System.Drawing.Size(574, 105);
			this.SecurityKeyGroup.TabIndex = 0;
			this.SecurityKeyGroup.TabStop = false;
			this.SecurityKeyGroup.Text = "Security Key";
			// 
			// PkcsLibraryLabel
			// 
			this.PkcsLibraryLabel.Location = new System.Drawing.Point(6, 21);
			this.PkcsLibraryLabel.Name = "PkcsLibraryLabel";
			this.PkcsLibraryLabel.Size = new System.Drawing.Size(130, 13);
			this.PkcsLibraryLabel.TabIndex = 0;
			this.PkcsLibraryLabel.Text = "PKCS#11 &Library:";
			// 
			// PkcsLibraryPath
			// 
			this.PkcsLibraryPath.Location = new System.Drawing.Point(140, 18);
			this.PkcsLibraryPath.Name = "PkcsLibraryPath";
			this.PkcsLibraryPath.Size = new System.Drawing.Size(347, 20);
			this.PkcsLibraryPath.TabIndex = 1;
			this.PkcsLibraryPath.TextChanged += new System.EventHandler(this.tbPKCS11Lib_TextChanged);
			// 
			// PkcsBrowseButton
			// 
			this.PkcsBrowseButton.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.PkcsBrowseButton.Location = new System.Drawing.Point(493, 16);
			this.PkcsBrowseButton.Name = "PkcsBrowseButton";
			this.PkcsBrowseButton.Size = new System.Drawing.Size(75, 23);
			this.PkcsBrowseButton.TabIndex = 2;
			this.PkcsBrowseButton.Text = "&Browse...";
			this.PkcsBrowseButton.Click += new System.EventHandler(this.btnBrowseFile_Click);
			// 
			// PkcsSlotLabel
			// 
			this.PkcsSlotLabel.Location = new System.Drawing.Point(6, 51);
			this.PkcsSlotLabel.Name = "PkcsSlotLabel";
			this.PkcsSlotLabel.Size = new System.Drawing.Size(130, 13);
			this.PkcsSlotLabel.TabIndex = 0;
			this.PkcsSlotLabel.Text = "Security Key (PKCS #11)";
			// 
			// PkcsSlotSelector
			// 
			this.PkcsSlotSelector.Location = new System.Drawing.Point(140, 48);
			this.PkcsSlotSelector.Name = "PkcsSlotSelector";
			this.PkcsSlotSelector.Size = new System.Drawing.Size(347, 20);
			this.PkcsSlotSelector.TabIndex = 1;
			this.PkcsSlotSelector.DropDownStyle = ComboBoxStyle.DropDownList;
			this.PkcsSlotSelector.Items.Add("(No security key found)");
			this.PkcsSlotSelector.SelectedIndex = 0;
			this.PkcsSlotSelector.Enabled = false;
			// 
			// PkcsPinLabel
			// 
			this.PkcsPinLabel.Location = new System.Drawing.Point(6, 81);
			this.PkcsPinLabel.Name = "PkcsPinLabel";
			this.PkcsPinLabel.Size = new System.Drawing.Size(130, 13);
			this.PkcsPinLabel.TabIndex = 0;
			this.PkcsPinLabel.Text = "&PIN:";
			// 
			// PkcsPinText
			// 
			this.PkcsPinText.Location = new System.Drawing.Point(140, 78);
			this.PkcsPinText.Name = "PkcsPinText";
			this.PkcsPinText.Size = new System.Drawing.Size(347, 20);
			this.PkcsPinText.UseSystemPasswordChar = true;
			this.PkcsPinText.TabIndex = 1;
			this.PkcsPinText.Enabled = false;
			// 
			// PkcsOpenButton
			// 
			this.PkcsOpenButton.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.PkcsOpenButton.Location = new System.Drawing.Point(493, 76);
			this.PkcsOpenButton.Name = "bBrowsePKCS11Lib";
			this.PkcsOpenButton.Size = new System.Drawing.Size(75, 23);
			this.PkcsOpenButton.TabIndex = 2;
			this.PkcsOpenButton.Text = "&Open";
			this.PkcsOpenButton.Enabled = false;
			this.PkcsOpenButton.Click += new System.EventHandler(this.PKCS11ListSecureCertificates);
			// 
			// SecurityKeyCertificatesGroup
			// 
			this.SecurityKeyCertificatesGroup.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
				| System.Windows.Forms.AnchorStyles.Left
				| System.Windows.Forms.AnchorStyles.Right);
			this.SecurityKeyCertificatesGroup.Controls.Add(this.PkcsCertificatesList);
			this.SecurityKeyCertificatesGroup.Location = new System.Drawing.Point(3, 110);
			this.SecurityKeyCertificatesGroup.Name = "gbSecurityKeyData";
			this.SecurityKeyCertificatesGroup.Size = new System.Drawing.Size(574, 184);
			this.SecurityKeyCertificatesGroup.TabIndex = 1;
			this.SecurityKeyCertificatesGroup.TabStop = false;
			this.SecurityKeyCertificatesGroup.Text = "Certificates";
			// 
			// PkcsCertificatesList
			// 
			this.PkcsCertificatesList.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
				| System.Windows.Forms.AnchorStyles.Left
				| System.Windows.Forms.AnchorStyles.Right);
			this.PkcsCertificatesList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							 this.PkcsIssuedToColumn,
																							 this.PkcsIssuedByColumn,
																							 this.PkcsExpirationColumn,
																							 this.PkcsThumbprintColumn});
			this.PkcsCertificatesList.FullRowSelect = true;
			this.PkcsCertificatesList.HideSelection = false;
			this.PkcsCertificatesList.Location = new System.Drawing.Point(6, 19);
			this.PkcsCertificatesList.MultiSelect = false;
			this.PkcsCertificatesList.Name = "PkcsCertificatesList";
			this.PkcsCertificatesList.Size = new System.Drawing.Size(562, 156);
			this.PkcsCertificatesList.TabIndex = 0;
			this.PkcsCertificatesList.UseCompatibleStateImageBehavior = false;
			this.PkcsCertificatesList.View = System.Windows.Forms.View.Details;
			this.PkcsCertificatesList.Click += new System.EventHandler(this.cmCertList_Click);
			// 
			// PkcsIssuedToColumn
			// 
			this.PkcsIssuedToColumn.Text = "Issued To";
			this.PkcsIssuedToColumn.Width = 178;
			// 
			// PkcsIssuedByColumn
			// 
			this.PkcsIssuedByColumn.Text = "Issued By";
			this.PkcsIssuedByColumn.Width = 178;
			// 
			// PkcsExpirationColumn
			// 
			this.PkcsExpirationColumn.Text = "Expiration Date";
			this.PkcsExpirationColumn.Width = 85;
			// 
			// PkcsThumbprintColumn
			// 
			this.PkcsThumbprintColumn.Text = "Thumbprint";
			this.PkcsThumbprintColumn.Width = 120;
			// 
			// CertificateSelectorForm2
			// 
			this.AcceptButton = this.OkButton;
			this.CancelButton = this.CancelActionButton;
			this.ClientSize = new System.Drawing.Size(612, 369);
			this.Controls.Add(this.MainTabControl);
			this.Controls.Add(this.OkButton);
			this.Controls.Add(this.ClearButton);
			this.Controls.Add(this.CancelActionButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "CertificateSelectorForm2";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Select a Public Key or Certificate";
			this.MainTabControl.ResumeLayout(false);
			this.SystemStoreTab.ResumeLayout(false);
			this.SystemCertificatesGroup.ResumeLayout(false);
			this.SystemStoreGroup.ResumeLayout(false);
			this.UserStoreTab.ResumeLayout(false);
			this.UserAccountGroup.ResumeLayout(false);
			this.UserCertificatesGroup.ResumeLayout(false);
			this.UserStoreGroup.ResumeLayout(false);
			this.PfxFileTab.ResumeLayout(false);
			this.PfxCertificatesGroup.ResumeLayout(false);
			this.PfxFileGroup.ResumeLayout(false);
			this.PfxFileGroup.PerformLayout();
			this.PemFileTab.ResumeLayout(false);
			this.PemFileGroup.ResumeLayout(false);
			this.PemFileGroup.PerformLayout();
			this.PemKeyGroup.ResumeLayout(false);
			this.PemKeyGroup.PerformLayout();
			this.PpkFileTab.ResumeLayout(false);
			this.PpkFileGroup.ResumeLayout(false);
			this.PpkFileGroup.PerformLayout();
			this.PpkKeyGroup.ResumeLayout(false);
			this.PpkKeyGroup.PerformLayout();
			this.PublicKeyTab.ResumeLayout(false);
			this.PublicKeyDataGroup.ResumeLayout(false);
			this.PublicKeyDataGroup.PerformLayout();
			this.PublicKeyFileGroup.ResumeLayout(false);
			this.PublicKeyFileGroup.PerformLayout();
			this.SshPublicKeyTab.ResumeLayout(false);
			this.SshKeyFileGroup.ResumeLayout(false);
			this.SshKeyFileGroup.PerformLayout();
			this.SshKeyDataGroup.ResumeLayout(false);
			this.SshKeyDataGroup.PerformLayout();
			this.KeyFileTab.ResumeLayout(false);
			this.KeyFileGroup.ResumeLayout(false);
			this.KeyFileGroup.PerformLayout();
			this.KeyDataGroup.ResumeLayout(false);
			this.KeyDataGroup.PerformLayout();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Clears the selections in the system, user and PFX lists. Blanking the path boxes fires
		/// their TextChanged handlers, which reset passwords and key text, before every tab Tag is
		/// nulled.
		/// </summary>
		private void btnClear_Click(object o, System.EventArgs e)
		{
			SystemCertificatesList.SelectedItems.Clear();
			UserCertificatesList.SelectedItems.Clear();
			PfxCertificatesList.SelectedItems.Clear();

			this.PfxFilePath.Text = this.PemFilePath.Text = this.PpkFilePath.Text = this.KeyFilePath.Text = "";

			// Nulling every Tag, not just the current tab's, means switching tabs afterward will
			// not bring back an earlier choice.
			for (int i = 0; i < this.MainTabControl.TabCount; i++)
				MainTabControl.TabPages[i].Tag = null;

			AdjustButtons();
		}

		/// <summary>
		/// If nothing is loaded yet but OK was enabled because a file path exists, this runs the
		/// current tab's Open action so the file is parsed before closing. A failed open shows its
		/// own error box, and the result is still set to OK.
		/// </summary>
		private void btnOK_Click(object o, System.EventArgs e)
		{
			if (m_certificate == null)
			{
				if (MainTabControl.SelectedTab == PemFileTab)
				{
					btnOpenFile_Click(this.PemOpenButton, null);
				}
				else if (MainTabControl.SelectedTab == PpkFileTab)
				{
					btnOpenFile_Click(this.PpkOpenButton, null);
				}
				else if (MainTabControl.SelectedTab == PfxFileTab)
				{
					btnOpenFile_Click(this.PfxOpenButton, null);
				}
				else if (MainTabControl.SelectedTab == PublicKeyTab)
				{
					btnOpenFile_Click(this.PublicKeyOpenButton, null);
				}
				else if (MainTabControl.SelectedTab == SshPublicKeyTab)
				{
					btnOpenFile_Click(this.SshOpenButton, null);
				}
				else if (MainTabControl.SelectedTab == KeyFileTab)
				{
					btnOpenFile_Click(this.KeyFileOpenButton, null);
				}
			}

			this.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Refreshes the tab being shown. For the two store tabs, the store dropdown is rebuilt
		/// first; this selects the first store and refills the list through the combo's change
		/// event. The certificate saved in the tab's Tag is then reselected.
		/// </summary>
		private void MainTabControl_SelectedIndexChanged(object o, System.EventArgs e)
		{
			// Skips engine calls when the form is hosted by a designer.
			if (this.DesignMode) return;

			if (MainTabControl.SelectedTab == SystemStoreTab)
			{
				PopulateCertList(1, SystemStoreSelector);
				PopulateCertListView(SystemCertificatesList, SystemStoreTab.Tag as Certificate2);
			}
			else if (MainTabControl.SelectedTab == UserStoreTab)
			{
				PopulateUserStore();
				PopulateCertListView(UserCertificatesList, UserStoreTab.Tag as Certificate2);
			}
			else if (MainTabControl.SelectedTab == PfxFileTab)
			{
				PopulateCertListView(PfxCertificatesList, PfxFileTab.Tag as Certificate2);
			}

			AdjustButtons();
		}

		void ICertificateEvents.FireCertChain(byte[] iCert, string subject, string substatus, string issuer, int index, int success)
		{

		}

		/// <summary>
		/// Called by the engine once per certificate during EnumCerts. Filtering here is what
		/// limits the private-key dialog to certificates that carry a private key.
		/// </summary>
		void ICertificateEvents.FireCertList(byte[] iCert, string subject, string substatus, string issuer, bool hasPrivateKey)
		{
			if (!m_bPrivate || hasPrivateKey)
			{
				// For store type 20 the certificate bytes are passed as both the store and the
				// certificate, instead of the engine's current store value.
				if (m_engine.GetStoreType() == 20)
				{
					// here the byte array represents the security key ID
					m_certList.Add(new CertificateEntry2(m_engine.GetStoreType(), iCert, m_engine.GetStorePassword(), iCert));
				}
				else
				{
					m_certList.Add(new CertificateEntry2(m_engine.GetStoreType(), m_engine.GetStore(), m_engine.GetStorePassword(), iCert));
				}
			}
		}

		void ICertificateEvents.FireKeyList(string number, int index, string subject, int success)
		{

		}

		void ICertificateEvents.FireError(int x, string u)
		{

		}

		/// <summary>
		/// Called by the engine once per store name during EnumUserStores or EnumMachineStores.
		/// </summary>
		void ICertificateEvents.FireStoreList(string newStore)
		{
			m_strList.Add(newStore);
		}

		void ICertificateEvents.FireLog(int id, string message, string log) { }

		/// <summary>
		/// Returns the last value AdjustButtons took from the selected tab's Tag, or null.
		/// </summary>
		protected Certificate2 GetSelectedCertificate()
		{
			return m_certificate;
		}

		/// <summary>
		/// Runs in two passes. The first picks the tab from the certificate type and runs the
		/// tab-change handler, which rebuilds the store lists. The second reloads the certificate's
		/// own source into that tab. The order matters because the store rebuild would otherwise
		/// replace the restored selection.
		/// </summary>
		protected void SetSelectedCertificate(Certificate2 value)
		{
			try
			{
				if (value != null)
				{
					switch (value.GetCertType())
					{
						// Type 0 is the user store and 1 is the system store, matching the store
						// type IDs passed to PopulateCertList. Types not listed here leave the
						// current tab unchanged.
						case 0:
							MainTabControl.SelectedTab = UserStoreTab;
							break;
						case 1:
							MainTabControl.SelectedTab = SystemStoreTab;
							break;
						case 2:
							MainTabControl.SelectedTab = PfxFileTab;
							break;
						case 6:
							MainTabControl.SelectedTab = PemFileTab;
							break;
						case 14:
							MainTabControl.SelectedTab = PpkFileTab;
							break;
						case 8:
						case 9:
							MainTabControl.SelectedTab = PublicKeyTab;
							break;
						case 10:
						case 13:
							MainTabControl.SelectedTab = SshPublicKeyTab;
							break;
						case 20:
							MainTabControl.SelectedTab = SecurityKeyTab;
							break;
					}
				}
				else
				{
					// A null certificate falls back to the system store tab.
					MainTabControl.SelectedTab = SystemStoreTab;
				}

				MainTabControl_SelectedIndexChanged(null, null);

				if (value != null)
				{
					switch (value.GetCertType())
					{
						case 0: // User store
							PopulateCertListView(UserCertificatesList, value);
							break;
						case 1: // System store
							PopulateCertListView(SystemCertificatesList, value);
							break;
						case 2: // PFX
							PopulatePFXFile(value);
							break;
						case 6: // PEM
							PopulatePEMFile(value);
							break;
						case 14:
							PopulatePPKFile(value);
							break;
						case 8:
						case 9:
							PopulatePublicKeyFile(value);
							break;
						case 10:
						case 13:
							PopulateSSHPublicKeyFile(value);
							break;
						case 20: // Security key (PKCS#11)
							PopulateSecureKeyFile(value);
							break;
					}
				}
			}
			catch (System.Exception ex)
			{
				// Any failure while reloading, such as a missing file or wrong password, is shown
				// to the user and leaves the dialog open.
				MessageBox.Show(this, ex.Message, "Error Reloading Certificate",
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void PopulateUserStore()
		{
			string szUser = System.Environment.UserDomainName;
			string sUser = System.Environment.UserName;
			if (szUser.Length > 0)
			{
				UserCurrentLabel.Text = szUser + "\\" + sUser;
			}
			else
			{
				UserCurrentLabel.Text = sUser;
			}
			PopulateCertList(0, UserStoreSelector);
		}

		/// <summary>
		/// Fills a store dropdown from the engine's store enumeration, collected into m_strList
		/// through FireStoreList. Selecting index 0 fires the combo's SelectedIndexChanged event,
		/// which loads that store's certificates. An empty result leaves the list view as it was.
		/// </summary>
		private void PopulateCertList(int storeTypeID, System.Windows.Forms.ComboBox lstStore)
		{
			m_strList.Clear();
			lstStore.Items.Clear();

			m_engine.SetStoreType(storeTypeID);
			// Only store types 0 and 1 enumerate anything. For other values the dropdown is left
			// empty.
			switch (storeTypeID)
			{
				case 0:
					EnumUserStores();
					break;
				case 1:
					EnumLocalStores();
					break;
			}

			foreach (string str in m_strList)
			{
				lstStore.Items.Add(str);
			}

			if (lstStore.Items.Count > 0)
			{
				lstStore.SelectedIndex = 0;
			}

			m_strList.Clear();
		}

		/// <summary>
		/// Only configures the engine's current store. Nothing is listed until EnumCerts runs, so
		/// this must come right before PopulateCertListView.
		/// </summary>
		private void PopulateCertList(int storeTypeID, string storeName, string storePassword)
		{
			m_engine.SetStoreType(storeTypeID);
			m_engine.SetStorePassword(storePassword);
			m_engine.SetStore(ByteArrayHelper.GetBytes(storeName));
		}

		/// <summary>
		/// Points the engine at the chosen user store with an empty password and lists its
		/// certificates.
		/// </summary>
		private void lstUserStore_SelectedIndexChanged(object o, System.EventArgs e)
		{
			PopulateCertList(0, (string)((ComboBox)o).SelectedItem, "");

			PopulateCertListView(UserCertificatesList);
		}

		private void lstLocalStore_SelectedIndexChanged(object o, System.EventArgs e)
		{
			PopulateCertList(1, (string)((ComboBox)o).SelectedItem, "");

			PopulateCertListView(SystemCertificatesList);
		}

		/// <summary>
		/// Refills a list view from the engine's current store. Each row holds subject, issuer,
		/// expiry date and thumbprint, and its Tag holds the CertificateEntry2. A row whose fields
		/// throw, for example an unparsable date, is skipped silently, so the list can be shorter
		/// than m_certList.
		/// </summary>
		private void PopulateCertListView(ListView lstLocalStore)
		{
			lstLocalStore.Items.Clear();
			lstLocalStore.Focus();

			m_certList.Clear();
			EnumCerts();

			foreach (CertificateEntry2 certInfo in m_certList)
			{
				// When m_bNoPFXMode is set, the PFX list is limited to its first entry.
				if (m_bNoPFXMode && lstLocalStore == PfxCertificatesList && lstLocalStore.Items.Count > 0) break; // can only have 1

				ListViewItem li = new ListViewItem();

				try
				{
					if (m_bIncludePublicKey)
					{
						li.Text = GetDisplayName(certInfo.GetSubject());
						li.SubItems.Add(GetDisplayName(certInfo.GetIssuer()));
					}
					else
					{
						li.Text = certInfo.GetSubject();
						li.SubItems.Add(certInfo.GetIssuer());
					}

					li.SubItems.Add(FormatDate(certInfo.GetExpirationDate()));
					li.SubItems.Add(certInfo.GetThumbprint());
					li.Tag = certInfo;

					lstLocalStore.Items.Add(li);
				}
				catch (System.Exception)
				{
				}
			}

			m_certList.Clear();
		}

		/// <summary>
		/// Splits a distinguished name at commas that are neither escaped by a backslash nor inside
		/// double quotes, then joins the parts in reverse order. For example, "CN=a, O=\"x, y\""
		/// splits into CN=a and O="x, y" and comes back as "O="x, y", CN=a".
		/// </summary>
		private string GetDisplayName(string flatName)
		{
			string retString = "";
			System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();

			while (flatName.Length > 0)
			{
				bool inQuotes = false;
				bool foundComma = false;

				for (int endIndex = 0; endIndex < flatName.Length; endIndex++)
				{
					char currChar = flatName[endIndex];

					// A backslash makes the loop skip the next character, so "\," is not treated
					// as a separator.
					if (currChar == '\\')
					{
						endIndex++;
						continue;
					}

					if (inQuotes)
					{
						if (currChar == '\"')
						{
							inQuotes = false;
						}

						continue;
					}

					if (currChar == '\"')
					{
						inQuotes = true;
						continue;
					}

					if (currChar != ',')
					{
						continue;
					}

					foundComma = true;
					list.Add(flatName.Substring(0, endIndex));
					// Trimming with an empty char array removes leading white space, which drops
					// the blank after each comma.
					flatName = flatName.Substring(endIndex + 1).TrimStart(new char[0]);
					break;
				}

				// No separator was found in the remainder, so all of it becomes the last part and
				// the outer loop ends.
				if (!foundComma)
				{
					list.Add(flatName);
					flatName = "";
				}
			}

			// Walks the parts backward so the most general component comes first.
			for (int i = list.Count - 1; i >= 0; i--)
			{
				if (retString.Length > 0) retString += ", ";
				retString += list[i];
			}

			return retString;
		}

		/// <summary>
		/// Handles a click in any certificate list view. It maps the list to its tab, clears that
		/// tab's Tag, then stores the clicked row's certificate only once the engine has loaded it.
		/// A load failure therefore leaves the tab with no selection.
		/// </summary>
		private void cmCertList_Click(object o, System.EventArgs e)
		{
			ListView lstLocalStore = o as ListView;

			System.Windows.Forms.TabPage selectedTab = null;
			if (lstLocalStore == SystemCertificatesList) selectedTab = SystemStoreTab;
			if (lstLocalStore == UserCertificatesList) selectedTab = UserStoreTab;
			if (lstLocalStore == PfxCertificatesList) selectedTab = PfxFileTab;
			if (lstLocalStore == PkcsCertificatesList) selectedTab = SecurityKeyTab;
			selectedTab.Tag = null;

			try
			{
				if (lstLocalStore != null && lstLocalStore.SelectedItems.Count > 0)
				{
					Certificate2 iCert = ((CertificateEntry2)lstLocalStore.SelectedItems[0].Tag).GetCertificate();
					m_engine.LoadCertificate(iCert);
					selectedTab.Tag = iCert;
				}
			}
			catch (System.Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Error Loading Certificate", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			AdjustButtons();
		}

		/// <summary>
		/// Records iCert in the tab's Tag, then looks for a row with the same issuer and serial
		/// number. When found, it selects that row and replaces the Tag with the row's own
		/// certificate instance. If no row matches, the passed-in certificate stays in the Tag.
		/// </summary>
		private void PopulateCertListView(ListView lstLocalStore, Certificate2 iCert)
		{
			lstLocalStore.SelectedItems.Clear();
			lstLocalStore.Focus();

			System.Windows.Forms.TabPage selectedTab = null;
			if (lstLocalStore == SystemCertificatesList) selectedTab = SystemStoreTab;
			if (lstLocalStore == UserCertificatesList) selectedTab = UserStoreTab;
			if (lstLocalStore == PfxCertificatesList) selectedTab = PfxFileTab;
			selectedTab.Tag = iCert;

			// Null clears the selection, and AdjustButtons then disables OK unless a file-path
			// rule enables it.
			if (iCert == null)
			{
				lstLocalStore.SelectedIndices.Clear();
				AdjustButtons();
				return;
			}

			foreach (ListViewItem li in lstLocalStore.Items)
			{
				Certificate2 iTestCert = ((CertificateEntry2)li.Tag).GetCertificate();

				if (iTestCert.GetIssuer() == iCert.GetIssuer() && iTestCert.GetSerialNumber() == iCert.GetSerialNumber())
				{
					li.Selected = true;
					li.Focused = true;
					selectedTab.Tag = iTestCert;
					break;
				}
			}

			AdjustButtons();
		}

		/// <summary>
		/// Routes each Browse button to a file filter. For PFX, a chosen file goes straight into
		/// the password loop in btnOpenFile_Click, so the user is prompted right away.
		/// </summary>
		private void btnBrowseFile_Click(object o, System.EventArgs e)
		{
			if (o == PfxBrowseButton)
			{
				if (FilePicker(PfxFilePath, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12"))
				{
					btnOpenFile_Click(this.PfxBrowseButton, e);
				}
			}
			else if (o == PublicKeyBrowseButton)
			{
				FilePicker(PublicKeyFilePath, "Certificate Files (*.cer;*.der)|*.cer;*.der");
			}
			else if (o == SshBrowseButton)
			{
				FilePicker(SshFilePath, "SSH Public Key Files (*)|*");
			}
			else if (o == PpkBrowseButton)
			{
				FilePicker(PpkFilePath, "PuTTY Private Key Files (*.ppk)|*.ppk");
			}
			else if (o == PkcsBrowseButton)
			{
				FilePicker(PkcsLibraryPath, "PKCS#11 Library (*.dll)|*.dll");
			}
			else if (o == KeyFileBrowseButton)
			{
				FilePickerNoAll(this.KeyFilePath, "All Files (*.*)|*.*|PFX Files (*.pfx;*.p12)|" +
					"*.pfx;*.p12|PuTTY Private Key Files (*.ppk)|*.ppk|Private Key Files (*.pem;*.priv)|*.pem;*.priv", false);
			}
			else if (m_bPrivate)
			{
				FilePicker(PemFilePath, "Private Key Files (*.pem;*.priv)|*.pem;*.priv");
			}
			else
			{
				FilePicker(PemFilePath, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv");
			}
		}

		private bool FilePicker(System.Windows.Forms.TextBox tb, string filter)
		{
			return FilePickerNoAll(tb, filter, true);
		}

		/// <summary>
		/// Returns true only when the user confirms a file. Writing the path into the text box
		/// fires that box's TextChanged handler, which resets the tab's password and loaded data.
		/// </summary>
		private bool FilePickerNoAll(System.Windows.Forms.TextBox tb, string filter, bool bUseAll)
		{
			// When bUseAll is set, an "All Files" entry is appended after the given filter.
			if (bUseAll) KeyFileDialog.Filter = filter + "|" + "All Files (*.*)|*.*";
			else KeyFileDialog.Filter = filter;

			if (KeyFileDialog.ShowDialog() == DialogResult.OK)
			{
				tb.Text = KeyFileDialog.FileName;
				return true;
			}

			return false;
		}

		/// <summary>
		/// The path is written first because its TextChanged handler clears the password box and
		/// the list. The password is restored after that. The engine is then pointed at the file as
		/// store type 2, the list is enumerated, and iCert is reselected.
		/// </summary>
		private void PopulatePFXFile(Certificate2 iCert)
		{
			PfxFilePath.Text = ByteArrayHelper.GetString(iCert.GetStore());
			PfxPasswordText.Text = iCert.GetStorePassword();

			PopulateCertList(2, PfxFilePath.Text, PfxPasswordText.Text);
			PopulateCertListView(PfxCertificatesList);
			PopulateCertListView(PfxCertificatesList, iCert);
			AdjustButtons();
		}

		/// <summary>
		/// Setting the path fires txtPEMFilePath_TextChanged, which wipes the password and key
		/// text. Both are therefore filled only after the path is set. Any encoded certificate data
		/// is appended below the private key.
		/// </summary>
		private void PopulatePEMFile(Certificate2 iCert)
		{
			PemFilePath.Text = ByteArrayHelper.GetString(iCert.GetStore());
			PemPasswordText.Text = iCert.GetStorePassword();
			PemKeyText.Text = iCert.GetPrivateKey();

			string szChain = ByteArrayHelper.GetString(iCert.GetEncoded());
			if (szChain.Length > 0)
			{
				PemKeyText.Text += "\r\n" + szChain;
			}

			PemFileTab.Tag = iCert;
			AdjustButtons();
		}

		/// <summary>
		/// Same order and layout as PopulatePEMFile, applied to the PPK tab controls.
		/// </summary>
		private void PopulatePPKFile(Certificate2 iCert)
		{
			PpkFilePath.Text = ByteArrayHelper.GetString(iCert.GetStore());
			PpkPasswordText.Text = iCert.GetStorePassword();
			PpkKeyText.Text = iCert.GetPrivateKey();

			string szChain = ByteArrayHelper.GetString(iCert.GetEncoded());
			if (szChain.Length > 0)
			{
				PpkKeyText.Text += "\r\n" + szChain;
			}

			PpkFileTab.Tag = iCert;
			AdjustButtons();
		}

		/// <summary>
		/// Runs when the Modified flag flips. It only acts on a user edit, where Modified is true.
		/// Populating resets Modified to false, and the event that fires again then does nothing.
		/// </summary>
		private void txtPubKeyData_ModifiedChanged(object o, System.EventArgs e)
		{
			if (PublicKeyDataText.Modified)
			{
				try
				{
					string data = PublicKeyDataText.Text;
					if (data.Length == 0)
					{
						PopulatePublicKeyFile(null);
					}
					else
					{
						// The pasted text is parsed as certificate or key data and shown through
						// PopulatePublicKeyFile.
						PopulatePublicKeyFile(new Certificate2(ByteArrayHelper.GetBytes(data)));
					}
				}
				catch (System.Exception ex)
				{
					// Resetting Modified after a parse error lets the next edit raise the event
					// again.
					PublicKeyDataText.Modified = false;
					MessageBox.Show(this, ex.Message, "Error Parsing Public Key Data",
						MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		/// <summary>
		/// Type 8 certificates, opened from a file, show their path and encoded data. Any other
		/// type came from pasted data held in its store, so the path box is cleared and the store
		/// bytes are shown. Null clears both boxes and the tab's Tag.
		/// </summary>
		private void PopulatePublicKeyFile(Certificate2 iCert)
		{
			if (iCert != null)
			{
				if (iCert.GetCertType() == 8)
				{
					PublicKeyFilePath.Text = ByteArrayHelper.GetString(iCert.GetStore());
					PublicKeyDataText.Text = ByteArrayHelper.GetString(iCert.GetEncoded());
				}
				else
				{
					PublicKeyFilePath.Text = "";
					PublicKeyDataText.Text = ByteArrayHelper.GetString(iCert.GetStore());
				}
			}
			else
			{
				PublicKeyFilePath.Text = "";
				PublicKeyDataText.Text = "";
			}

			PublicKeyDataText.Modified = false;
			PublicKeyTab.Tag = iCert;
			AdjustButtons();
		}

		private void txtSSHPubKey_ModifiedChanged(object o, System.EventArgs e)
		{
			if (SshKeyDataText.Modified)
			{
				try
				{
					string data = SshKeyDataText.Text;
					if (data.Length == 0)
					{
						PopulateSSHPublicKeyFile(null);
					}
					else
					{
						// Pasted SSH text is parsed as type 10, the same type
						// SetSelectedCertificate maps back to this tab.
						PopulateSSHPublicKeyFile(new Certificate2(10, ByteArrayHelper.GetBytes(data), "", "*"));
					}
				}
				catch (System.Exception ex)
				{
					SshKeyDataText.Modified = false;
					MessageBox.Show(this, ex.Message, "Error Parsing SSH Public Key Data",
						MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		/// <summary>
		/// Shows the key's encoded form. Modified is reset so this programmatic write is not
		/// treated as a new user edit.
		/// </summary>
		private void PopulateSSHPublicKeyFile(Certificate2 iCert)
		{
			if (iCert != null)
			{
				SshKeyDataText.Text = ByteArrayHelper.GetString(iCert.GetEncoded());
			}
			else
			{
				SshKeyDataText.Text = "";
			}

			SshKeyDataText.Modified = false;
			SshPublicKeyTab.Tag = iCert;
			AdjustButtons();
		}

		/// <summary>
		/// Shows a key file whose format was detected on open. Type 2 (PFX) shows a subject, issuer
		/// and expiry summary. Other types show the private key followed by any encoded data. The
		/// format box is only written for types 2, 6 and 14.
		/// </summary>
		private void PopulateKeyFile(Certificate2 iCert)
		{
			int type = iCert.GetCertType();

			KeyFilePath.Text = ByteArrayHelper.GetString(iCert.GetStore());
			KeyFilePasswordText.Text = iCert.GetStorePassword();

			if (type == 2)
			{
				KeyDataText.Text = String.Format("Certificate Details: \r\n  Subject: {0}\r\n  Issuer: {1}\r\n  Exp Date: {2}\r\n\r\n" +
					"Note: If your PFX file contains multiple certificates use the PFX tab to select the desired certificate.",
					iCert.GetSubject(), iCert.GetIssuer(), iCert.GetExpirationDate());
			}
			else
			{
				KeyDataText.Text = iCert.GetPrivateKey();

				string szChain = ByteArrayHelper.GetString(iCert.GetEncoded());
				if (szChain.Length > 0)
				{
					KeyDataText.Text += "\r\n" + szChain;
				}
			}

			if (type == 2)
			{
				KeyFormatText.Text = "PFX";
			}
			else if (type == 6)
			{
				KeyFormatText.Text = "PEM";
			}
			else if (type == 14)
			{
				KeyFormatText.Text = "PPK";
			}

			KeyFileTab.Tag = iCert;
			AdjustButtons();
		}

		/// <summary>
		/// Restores a security key selection from a saved certificate. The store bytes are
		/// hex-encoded, and the engine parses that hex and the password into a library path (field
		/// 0) and a slot ID (field 1). The code then lists slots, selects the matching slot, opens
		/// it with the saved PIN and reselects the certificate by thumbprint. A failure at any step
		/// is shown in one message box.
		/// </summary>
		private void PopulateSecureKeyFile(Certificate2 iCert)
		{
			try
			{
				bool seenSlot = false, seenCert = false;

				byte[] slotBa = iCert.GetStore();
				int ixq = 0;
				char[] result = new char[slotBa.Length * 2];
				// Each byte becomes two uppercase hex digits, high nibble first. Nibbles above 9
				// are offset from 'A' (0x41) and the rest from '0' (0x30), so 0x3C becomes "3C".
				for (int ix = 0; ix < slotBa.Length; ix++)
				{
					byte b = (byte)(slotBa[ix] >> 4);
					result[ixq++] = (char)(b > 9 ? b - 10 + 0x41 : b + 0x30);
					b = (byte)(slotBa[ix] & 0xF);
					result[ixq++] = (char)(b > 9 ? b - 10 + 0x41 : b + 0x30);
				}

				string tempResmut = SendPKCS11Command("PKCS11ParseStore=" + (new string(result)) + ";" + iCert.GetStorePassword());
				string[] temparrmut = tempResmut.Split(';');

				// Setting the library path fires tbPKCS11Lib_TextChanged, which passes the library
				// to the engine before the slots are listed.
				PkcsLibraryPath.Text = temparrmut[0];
				PopulatePKCS11Slots(PKCS11ListSlots());

				for (int ix = 0; ix < PkcsSlotSelector.Items.Count; ix++)
				{
					// Slot descriptions begin with "id:", so the text before the first colon is
					// compared with the saved slot ID.
					string slot = (PkcsSlotSelector.Items[ix] as string);
					int ix2 = slot.IndexOf(":");
					string f_slotid = slot.Substring(0, ix2);
					if (f_slotid == temparrmut[1])
					{
						PkcsSlotSelector.SelectedIndex = ix;
						seenSlot = true;
						break;
					}
				}

				if (!seenSlot) throw new System.Exception("PKCS11 Slot doesn't match");
				PkcsPinText.Text = iCert.GetStorePassword();
				PKCS11ListSecureCertificates(null, null);

				// now restore the certificate, if one was used
				for (int ix = 0; ix < PkcsCertificatesList.Items.Count; ix++)
				{
					ListViewItem li = PkcsCertificatesList.Items[ix];
					// SubItems[3] is the thumbprint column, because SubItems[0] is the row's own
					// text.
					if (li.SubItems[3].Text == iCert.GetThumbprint())
					{
						PkcsCertificatesList.SelectedIndices.Clear();
						PkcsCertificatesList.SelectedIndices.Add(ix);
						SecurityKeyTab.Tag = ((CertificateEntry2)li.Tag).GetCertificate();
						AdjustButtons();
						seenCert = true;
						break;
					}
				}

				if (!seenCert) throw new System.Exception("PKCS11 certificate doesn't match");
			}
			catch (System.Exception e)
			{
				MessageBox.Show(this, "Failed to load PKCS11 certificate: " + e.Message);
			}
		}

		/// <summary>
		/// Opens whatever the sender button's tab points at, using the type codes 2 (PFX), 6 (PEM),
		/// 14 (PPK), 13 (SSH file) and 99 (key file). The key file's actual format is read back
		/// from GetCertType in PopulateKeyFile. Errors outside the PFX password loop are shown once
		/// and leave the tab's Tag unchanged.
		/// </summary>
		private void btnOpenFile_Click(object o, System.EventArgs e)
		{
			try
			{
				if (o == PfxBrowseButton)
				{
					PfxPasswordDialog pass = new PfxPasswordDialog();
					// Reached only from PFX Browse. The loop asks for a password until the file
					// opens or the user cancels the dialog, showing each failure before asking
					// again.
					while (true)
					{
						if (DialogResult.OK == pass.ShowDialog(this))
						{
							PfxPasswordText.Text = pass.GetPassword();
							PfxShowPassword.Checked = pass.GetShowPassword();
						}
						else
						{
							return;
						}

						try
						{
							PopulatePFXFile(new Certificate2(2, PfxFilePath.Text, PfxPasswordText.Text, "*"));
							break;
						}
						catch (System.Exception ex)
						{
							MessageBox.Show(this, ex.Message, "Error Opening PFX Certificate",
								MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
					}
				}
				else if (o == PfxOpenButton)
				{
					PopulatePFXFile(new Certificate2(2, PfxFilePath.Text, PfxPasswordText.Text, "*"));
				}
				else if (o == PemOpenButton)
				{
					PopulatePEMFile(new Certificate2(6, PemFilePath.Text, PemPasswordText.Text, "*"));
				}
				else if (o == PpkOpenButton)
				{
					PopulatePPKFile(new Certificate2(14, PpkFilePath.Text, PpkPasswordText.Text, "*"));
				}
				else if (o == PublicKeyOpenButton)
				{
					PopulatePublicKeyFile(new Certificate2(PublicKeyFilePath.Text));
				}
				else if (o == SshOpenButton)
				{
					PopulateSSHPublicKeyFile(new Certificate2(13, SshFilePath.Text, "", "*"));
				}
				else if (o == KeyFileOpenButton)
				{
					PopulateKeyFile(new Certificate2(99, this.KeyFilePath.Text, this.KeyFilePasswordText.Text, "*"));
				}
			}
			catch (System.Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Error Opening File",
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Single place where m_certificate and the OK and Clear states are derived from the
		/// selected tab's Tag. Every handler that changes a Tag ends by calling it.
		/// </summary>
		private void AdjustButtons()
		{
			Certificate2 iCert = MainTabControl.SelectedTab.Tag as Certificate2;
			m_certificate = iCert;

			this.OkButton.Enabled = m_certificate != null;

			// With nothing loaded, OK is still enabled on file tabs when the typed path names an
			// existing file, so btnOK_Click can open it. The store and security key tabs need a
			// selected certificate.
			if (!this.OkButton.Enabled)
			{
				if (MainTabControl.SelectedTab == PfxFileTab)
				{
					this.OkButton.Enabled = (System.IO.File.Exists(this.PfxFilePath.Text));
				}
				else if (MainTabControl.SelectedTab == PemFileTab)
				{
					this.OkButton.Enabled = (System.IO.File.Exists(this.PemFilePath.Text));
				}
				else if (MainTabControl.SelectedTab == PpkFileTab)
				{
					this.OkButton.Enabled = (System.IO.File.Exists(this.PpkFilePath.Text));
				}
				else if (MainTabControl.SelectedTab == PublicKeyTab)
				{
					this.OkButton.Enabled = (System.IO.File.Exists(this.PublicKeyFilePath.Text));
				}
				else if (MainTabControl.SelectedTab == SshPublicKeyTab)
				{
					this.OkButton.Enabled = (System.IO.File.Exists(this.SshFilePath.Text));
				}
				else if (MainTabControl.SelectedTab == KeyFileTab)
				{
					this.OkButton.Enabled = (System.IO.File.Exists(this.KeyFilePath.Text));
				}
			}

			this.ClearButton.Enabled = this.OkButton.Enabled;
		}

		/// <summary>
		/// Applies the domain and user picked in the dialog to the account manager and relists the
		/// user stores. Any exception, including one during that relisting, clears the stored
		/// credentials.
		/// </summary>
		private void btnChangeUser_Click(object o, System.EventArgs e)
		{
			try
			{
				UserChangeDialog change = new UserChangeDialog();
				if (m_tblUserCred != null) change.SetCredentials(m_tblUserCred);
				change.SetResourceManager(GetResourceManager());
				if (change.ShowDialog(this) == DialogResult.OK)
				{
					this.m_userAccount.SetUserCredentials(change.GetDomain(), change.GetUser());
					PopulateUserStore();
				}
			}
			catch (System.Exception ex)
			{
				this.m_userAccount.ClearUserCredentials();
				MessageBox.Show(this, ex.Message, "Failed User Change",
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Each Show Password box toggles masking on its own tab's password field only.
		/// </summary>
		private void chkPasswordCheck_CheckedChanged(object o, System.EventArgs e)
		{
			if (o == PfxShowPassword)
			{
				PfxPasswordText.UseSystemPasswordChar = !PfxShowPassword.Checked;
			}
			else if (o == PemShowPassword)
			{
				PemPasswordText.UseSystemPasswordChar = !PemShowPassword.Checked;
			}
			else if (o == PpkShowPassword)
			{
				PpkPasswordText.UseSystemPasswordChar = !PpkShowPassword.Checked;
			}
			else if (o == KeyFileShowPassword)
			{
				this.KeyFilePasswordText.UseSystemPasswordChar = !KeyFileShowPassword.Checked;
			}
		}

		/// <summary>
		/// Editing the path makes the loaded key stale, so the password, key text and Tag are
		/// reset. OK then depends on the new path existing.
		/// </summary>
		private void txtPPKFilePath_TextChanged(object o, System.EventArgs e)
		{
			PpkPasswordText.ResetText();
			PpkKeyText.ResetText();
			PpkFileTab.Tag = null;
			AdjustButtons();
		}

		private void txtPEMFilePath_TextChanged(object o, System.EventArgs e)
		{
			PemPasswordText.ResetText();
			PemKeyText.ResetText();
			PemFileTab.Tag = null;
			AdjustButtons();
		}

		/// <summary>
		/// Same reset for PFX, which also empties the certificate list because its rows came from
		/// the old file.
		/// </summary>
		private void txtPFXFilePath_TextChanged(object o, System.EventArgs e)
		{
			PfxPasswordText.ResetText();
			PfxCertificatesList.Items.Clear();
			PfxFileTab.Tag = null;
			AdjustButtons();
		}

		private void txtKeyFilePath_TextChanged(object o, System.EventArgs e)
		{
			this.KeyFilePasswordText.ResetText();
			this.KeyFormatText.ResetText();
			this.KeyDataText.ResetText();
			KeyFileTab.Tag = null;
			AdjustButtons();
		}

		/// <summary>
		/// Returns the resource manager.
		/// </summary>
		public System.Resources.ResourceManager GetResourceManager()
		{
			return m_resources;
		}

		/// <summary>
		/// Asks the engine for slots and parses the reply. Slot lines are separated by CRLF and
		/// fields by ';'. Fields 0, 2, 4, 5 and 6 are kept as {id, label, description,
		/// manufacturer, serial}. A line with fewer than seven fields throws an index exception.
		/// </summary>
		private ArrayList PKCS11ListSlots()
		{
			ArrayList retfound_slots = new ArrayList();

			string tempRes = SendPKCS11Command("PKCS11ListSlots");
			string[] tempArr = tempRes.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

			for (int i = 0; i < tempArr.Length; i++)
			{
				string[] temp = tempArr[i].Split(';');

				string found_slotid = temp[0];
				string found_slotlabel = temp[2];
				string found_slotdesc = temp[4];
				string found_slotmanuf = temp[5];
				string found_slotserial = temp[6];

				retfound_slots.Add(
					new string[5]{
									 found_slotid,
									 found_slotlabel,
									 found_slotdesc,
									 found_slotmanuf,
									 found_slotserial
								 }
					);
			}

			return retfound_slots;
		}

		/// <summary>
		/// Rebuilds the selector from parsed slots, selects the first one, then enables or disables
		/// the PIN and Open controls. An empty result puts the placeholder back.
		/// </summary>
		private void PopulatePKCS11Slots(ArrayList found_slots)
		{
			PkcsSlotSelector.Items.Clear();
			foreach (string[] found in found_slots)
			{
				PkcsSlotSelector.Items.Add(SlotDescriptionFromSlotInfo(found));
			}

			if (PkcsSlotSelector.Items.Count > 0)
			{
				PkcsSlotSelector.SelectedIndex = 0;
			}

			PKCS11KeyFoundCheckAndAdjust();
		}

		/// <summary>
		/// Builds the text shown and compared for a slot, for example "3: Reader (Maker, s/n: 0042,
		/// Token)". The slot ID before the colon is what PKCS11ListSecureCertificates and
		/// PopulateSecureKeyFile read back.
		/// </summary>
		private string SlotDescriptionFromSlotInfo(string[] found)
		{
			string found_slotid = found[0];
			string found_slotlabel = found[1];
			string found_slotdesc = found[2];
			string found_slotmanuf = found[3];
			string found_slotserial = found[4];

			return found_slotid + ": " + found_slotdesc + " (" + found_slotmanuf + ", s/n: " + found_slotserial + ", " + found_slotlabel + ")";
		}

		/// <summary>
		/// Lists the certificates on the chosen slot. The engine is set to store type 20 with the
		/// UTF-8 library path and the PIN as password, the slot ID is sent, and EnumCerts fills
		/// m_certList through FireCertList. Rows use the same four columns as the store lists.
		/// </summary>
		private void PKCS11ListSecureCertificates(object o, System.EventArgs e)
		{
			PkcsCertificatesList.Items.Clear();
			m_certList.Clear();

			try
			{
				string slotid = PkcsSlotSelector.SelectedItem == null ? "" : ((string)PkcsSlotSelector.SelectedItem).Split(':')[0];

				m_engine.SetStoreType(20);
				m_engine.SetStore(System.Text.Encoding.UTF8.GetBytes(this.PkcsLibraryPath.Text));
				m_engine.SetStorePassword(this.PkcsPinText.Text);

				SendPKCS11Command("PKCS11SlotId=" + slotid);
				EnumCerts();

				foreach (CertificateEntry2 certInfo in m_certList)
				{
					ListViewItem li = new ListViewItem();

					if (m_bIncludePublicKey)
					{
						li.Text = GetDisplayName(certInfo.GetSubject());
						li.SubItems.Add(GetDisplayName(certInfo.GetIssuer()));
					}
					else
					{
						li.Text = certInfo.GetSubject();
						li.SubItems.Add(certInfo.GetIssuer());
					}

					li.SubItems.Add(FormatDate(certInfo.GetExpirationDate()));
					li.SubItems.Add(certInfo.GetThumbprint());
					li.Tag = certInfo;

					PkcsCertificatesList.Items.Add(li);
				}
			}
			catch (System.Exception ex)
			{
				// Known PKCS#11 PIN error codes found in the message get a readable prefix. The
				// checks run in sequence, so if several codes appear, the last matching prefix
				// ends up outermost.
				PkcsCertificatesList.Items.Clear();
				string msg = ex.Message;
				if (msg.Contains("CKR_PIN_INCORRECT")) msg = "The specified PIN is incorrect: " + msg;
				if (msg.Contains("CKR_PIN_INVALID")) msg = "The specified PIN contains invalid characters: " + msg;
				if (msg.Contains("CKR_PIN_LEN_RANGE")) msg = "The specified PIN is either too long or too short: " + msg;
				if (msg.Contains("CKR_PIN_EXPIRED")) msg = "The specified PIN is expired: " + msg;
				if (msg.Contains("CKR_PIN_LOCKED")) msg = "An incorrect PIN has been entered too many times. The key is locked: " + msg;
				MessageBox.Show(this, msg);
			}
		}

		/// <summary>
		/// Enabled controls always reflect whether real slots exist. With none, the placeholder is
		/// added, the certificate list and PIN are cleared, and PIN and Open are disabled.
		/// </summary>
		private void PKCS11KeyFoundCheckAndAdjust()
		{
			if (PkcsSlotSelector.Items.Count == 0)
			{
				PkcsSlotSelector.Enabled = false;
				PkcsSlotSelector.Items.Add("(No security key found)");
				PkcsSlotSelector.SelectedIndex = 0;
				PkcsCertificatesList.Items.Clear();
				this.PkcsPinText.Enabled = false;
				this.PkcsOpenButton.Enabled = false;

				this.PkcsPinText.Text = "";
			}
			else
			{
				PkcsSlotSelector.Enabled = true;
				this.PkcsPinText.Enabled = true;
				this.PkcsOpenButton.Enabled = true;
			}
		}

		/// <summary>
		/// Fires on every keystroke, but the library is only passed to the engine once the text
		/// names an existing file. A rejected file is reported without clearing the path.
		/// </summary>
		private void tbPKCS11Lib_TextChanged(object sender, System.EventArgs e)
		{
			if (System.IO.File.Exists(this.PkcsLibraryPath.Text))
			{
				try
				{
					SendPKCS11Command("PKCS11DllPath=" + this.PkcsLibraryPath.Text);
				}
				catch (System.Exception ex)
				{
					MessageBox.Show(this, "Invalid PKCS11 file: " + ex.Message);
				}
			}
		}

		private void EnumUserStores()
		{
			m_engine.EnumUserStores();
		}

		private void EnumLocalStores()
		{
			m_engine.EnumMachineStores();
		}

		private void EnumCerts()
		{
			m_engine.EnumCerts();
		}

		/// <summary>
		/// All PKCS#11 commands are plain "Name=value" strings passed through the engine's
		/// ParseStoreInfo, which returns the reply text.
		/// </summary>
		private string SendPKCS11Command(string info)
		{
			string tempReturnString = m_engine.ParseStoreInfo(info);
			return tempReturnString;
		}

		/// <summary>
		/// Static so FormatDate, itself static, can parse with the invariant culture whatever the
		/// user's locale.
		/// </summary>
		private static System.IFormatProvider s_invariantCulture = System.Globalization.CultureInfo.InvariantCulture;
	}
}
