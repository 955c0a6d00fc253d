namespace nsoftware.IPWorksSSNMP {
	using System;
	using System.Runtime.CompilerServices;
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.Security.Permissions;
	using System.Windows.Forms;
	using System.Resources;
	using nsoftware.IPWorksSSNMP;
	using MibParsing;

	/// <summary>
	/// The Mibbrowser class allows MIB definitions to be parsed and inspected.
	/// </summary>
	///
	/// <remarks>
	///  The Mibbrowser class allows parsing the MIB definition modules and inspecting/querying their contents.
	/// 
	/// <para/>
	/// 
	/// It allows accessing a MIB tree-structure in a conceptual way. Once a MIB file is imported (using LoadMib) 
	/// you can use methods such as ListChildren and ListSuccessors to navigate the tree. Additionaly you can 
	/// use the SelectNode method to "point" at a specific location in the tree and then use 
	/// methods such as ListChildren to enumerate the respective children of the node.
	/// </remarks>
	[DefaultEvent("OnTrapNode")]
	 [LicenseProvider(typeof(MibbrowserExtraValues))]
	public class Mibbrowser : Component
		,  MibParsing.IBrowserHost
	{
		/// <summary>
		/// Shared by every instance as the key passed to LicenseManager.LockContext and
		/// UnlockContext, so the lock and unlock during validation always use the same object.
		/// </summary>
		static object licenseManagerLock = new object();
		/// <summary>
		/// Loader that holds the parsed MIB tree and the selected node. Every property and method
		/// forwards to it and rethrows its SnmpException as IPWorksSSNMPMibbrowserException.
		/// </summary>
		private MibParsing.MibLoader obj;
		/// <summary>
		/// Passed to the loader when it is built and locked while an event is marshalled to
		/// InvokeThrough, so both sides share one monitor.
		/// </summary>
		private object syncObj;

		/// <summary>
		/// Runtime license key, either given to the constructor or set through RuntimeLicense. Null
		/// means none has been supplied yet.
		/// </summary>
		private string rtk;
		/// <summary>
		/// License returned by LicenseManager.Validate in the design-time or desktop path. It is
		/// held so MyDispose can release it.
		/// </summary>
		private System.ComponentModel.License lob;

		public Mibbrowser() : this((System.ComponentModel.IContainer)null, (string) null)
		{
		}
		
		public Mibbrowser(string rtk) : this((System.ComponentModel.IContainer)null, rtk)
		{
		}

		public Mibbrowser(System.ComponentModel.IContainer container) : this(container, null)
		{
		}

		/// <summary>
		/// Once true, the public methods skip the license check. If the constructor leaves it
		/// false, the first call to any of them runs the check and then sets it.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// Construction order matters: the component joins the container, then the loader is built,
		/// then exactly one license path runs. The four paths are the FipsSettings.U() shortcut, an
		/// explicit key, the runtime license context when an HTTP context exists, and the default
		/// LicenseManager validation.
		/// </summary>
		public Mibbrowser(System.ComponentModel.IContainer container, string rtk)
		{
			// A null container is allowed. The component then is not tied to any container's
			// disposal.
			if(container != null)
			{
				container.Add(this);
			}
			// An SnmpException from building the loader is swallowed. In that case obj may be
			// null, and later members that use it will fail.
			try
			{
				syncObj = new object();
				obj = new MibParsing.MibLoader(this, syncObj);
				// Matching starts out exact, which agrees with the ExactMatch default of true.
				obj.SetStrictSymbols(true);
			}
			catch(MibParsing.SnmpException ex)
			{
			}
			if(MibParsing.FipsSettings.U())
				rtk_pass = true;
			else if(rtk != null)
			{
				this.rtk = rtk;
				// An explicit key is checked here and once only. If it is rejected, the exception
				// leaves the constructor.
				MibParsing.LicenseHelper.j(85, typeof(Mibbrowser), rtk);
				rtk_pass = true;
			}
			else if(GetHttpContext() != null
				&& System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
				// This local hides the loader field of the same name only inside this block.
				System.Object obj;
				obj= typeof(System.ComponentModel.LicenseManager);
				// Locking on the LicenseManager type serializes the swap of the process-wide
				// CurrentContext below with any other instance doing the same.
				System.Threading.Monitor.Enter(obj);
				try {
					System.ComponentModel.LicenseContext prevContext;
					prevContext = System.ComponentModel.LicenseManager.CurrentContext;
					// Failures in this validation are swallowed, so lob stays null and rtk_pass
					// stays false. The check then runs again on the first method call.
					try {
						System.ComponentModel.LicenseManager.CurrentContext = new MibParsing.RuntimeLicenseContext();
						System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.Validate(typeof(Mibbrowser), this);
					}
					catch (System.Exception) {
					}
					finally {
						// The context is unlocked and restored in finally so later validations see
						// the original context even if Validate throws.
						System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.CurrentContext = prevContext;
					}
				}
				finally {
					System.Threading.Monitor.Exit(obj);
				}
			}
			else
				lob = System.ComponentModel.LicenseManager.Validate(typeof(Mibbrowser), this);
		}

		/// <summary>
		/// Releases the held license and the loader. It is written so that a second call finds lob
		/// null and does not dispose it twice.
		/// </summary>
		private void MyDispose()
		{
			if (lob != null)
			{
				lob.Dispose();
				lob = null;
			}
			if(obj != null) obj.Dispose();
		}
		#region Events

		/* Events */
		public delegate void OnErrorHandler(object sender, MibbrowserErrorEventArgs e);

		/// <summary>
		/// Errors that occur while loading/parsing MIB modules are fired through this event.
		///
		///  Errors that occur while loading/parsing MIB modules are fired through this event.
		/// </summary>
		[Description("Errors that occur while loading/parsing MIB modules are fired through this event.")]
		public event OnErrorHandler OnError;

		/// <summary>
		/// Raised by the loader through FireImportSymbols. A handler that throws is reported
		/// through OnError and then handed back to the loader.
		/// </summary>
		public delegate void OnImportSymbolsHandler(object sender, MibbrowserImportSymbolsEventArgs e);

		/// <summary>
		/// List of imported symbols and the respective modules where they are declared.
		///
		///  When loading a module that relies on other modules an exception will be thrown
		///  if such modules are not loaded into the component. This event carries the list of
		///  symbols imported from other modules and the names of the modules that are
		///  expected to be loaded before loading this module.
		/// </summary>
		[Description("List of imported symbols and the respective modules where they are declared.")]
		public event OnImportSymbolsHandler OnImportSymbols;

		/// <summary>
		/// Raised through FireMibNode while ListChildren or ListSuccessors runs, once per reported
		/// node.
		/// </summary>
		public delegate void OnMibNodeHandler(object sender, MibbrowserMibNodeEventArgs e);

		/// <summary>
		/// This event fires once for every child or successor of the currently selected node when invoking ListChildren or ListSuccessors .
		///
		///  This event fires once for every child or successor of the currently selected node
		///  when ListChildren or ListSuccessors are invoked.
		/// </summary>
		[Description("This event fires once for every child or successor of the currently selected node when invoking ListChildren or ListSuccessors .")]
		public event OnMibNodeHandler OnMibNode;

		/// <summary>
		/// Raised through FireTrapNode while ListTraps runs.
		/// </summary>
		public delegate void OnTrapNodeHandler(object sender, MibbrowserTrapNodeEventArgs e);

		/// <summary>
		/// Lists module trap information.
		///
		///  This event fires once for every trap declared in a MIB module when ListTraps is invoked.
		/// </summary>
		[Description("Lists module trap information.")]
		public event OnTrapNodeHandler OnTrapNode;
		#endregion

		/// <summary>
		/// Information about the component. Click to visit the product web page.
		///</summary>
		[DefaultValue("IP*Works! S/SNMP V9 - www.vendor.example")]
		[Description("Information about the component. Click to visit the product web page.")]
		[ParenthesizePropertyName(true)]
		[Editor(typeof(AboutMibbrowserTypeEditor), typeof(UITypeEditor))]
		public string About
		{
			get
			{
				// A fixed string. The setter ignores any value, so this property never changes.
				return "IP*Works! S/SNMP V9 [Build 6160]";
			}
			// The empty setter lets the designer write the value back without error.
			set
			{

			}
		}

		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		[Category("MibBrowser")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public string RuntimeLicense
		{
			// Returns the supplied key when there is one. Otherwise it asks LicenseHelper for a
			// key and caches the result in rtk.
			get
			{
				if ((rtk != null) && (rtk.Length > 0))
					return rtk;
				// Any failure while deriving the key is swallowed, and an empty string is returned
				// instead of null.
				try
				{
					int size = 0;
					rtk = MibParsing.LicenseHelper.L(85, typeof(Mibbrowser), ref size);
				}
				catch (System.Exception e)
				{
				}
				return (rtk == null) ? "" : rtk;
			}
			// Null or empty values are ignored and leave the current key in place. The value "-"
			// clears the key, so the next get derives it again.
			set
			{
				if ((value != null) && (value.Length > 0))
					rtk = value;
				if (value == "-")
					rtk = null;
			}
		}

		#region Properties

		/// <summary>
		/// Controls the way the OID matching is done (complete or partial).
		///
		///  Accepts TRUE (default) or FALSE.
		/// </summary>
		[Description("Controls the way the OID matching is done (complete or partial).")]
		[Category("MibBrowser")]
		[Browsable(true)]
		[DefaultValue(true)]
		public bool ExactMatch {
			// Reads the loader's strict-symbol flag, the same flag the constructor sets to true.
			get {
				try {
					return obj.IsStrictSymbols();
				}
				catch(MibParsing.SnmpException ex) {
					throw new IPWorksSSNMPMibbrowserException(ex);
				}

			}
			set {
				try {
					obj.SetStrictSymbols(value);
				}
				catch(MibParsing.SnmpException ex) {
					throw new IPWorksSSNMPMibbrowserException(ex);
				}

			}
		}

		/// <summary>
		/// The access permissions for the selected node.
		///
		///  Valid values:
		///  
		///   0	none					Unknown access
		///   1	accNotAccessible		Not accessible
		///   2	accReadOnly				Read-Only
		///   3	accWriteOnly			Write-only
		///   4	accReadWrite 			Read-write
		///   5	accNotification			For notification only
		///  
		///  <i><b>Note:</b> This setting is read-only and reflects the value of the currently selected node.</i>
		/// </summary>
		[Description("The access permissions for the selected node.")]
		[Category("MibBrowser")]
		[Browsable(true)]
		[DefaultValue(MibbrowserNodeAccess.accUnknown)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public MibbrowserNodeAccess NodeAccess {
			get {
				try {
					// The loader's integer is cast straight to the enum. A value with no named
					// member keeps its number.
					return (MibbrowserNodeAccess) obj.GetCurrentStatus();
				}
				catch(MibParsing.SnmpException ex) {
					throw new IPWorksSSNMPMibbrowserException(ex);
				}

			}
		}

		/// <summary>
		/// Textual description of the selected node.
		/// 
		///  Returns the textual description of the selected node, if any. This description will typically 
		///  be multi-line.
		///  
		///  This is a read-only property indicating the description of the currently selected node.
		/// </summary>
		[Description("Textual description of the selected node.")]
		[Category("MibBrowser")]
		[Browsable(true)]
		[DefaultValue("")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string NodeDescription {
			get {
				try {
					return obj.GetCurrentDescription();
				}
				catch(MibParsing.SnmpException ex) {
					throw new IPWorksSSNMPMibbrowserException(ex);
				}

			}
		}

		/// <summary>
		/// The absolute path of the file where the selected node is declared.
		///
		///  The file name where the module is declared.
		///  This is a read-only property indicating the file where the module is defined.
		/// </summary>
		[Description("The absolute path of the file where the selected node is declared.")]
		[Category("MibBrowser")]
		[Browsable(true)]
		[DefaultValue("")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string NodeFileName {
			get {
				try {
					return obj.GetCurrentAliases();
				}
				catch(MibParsing.SnmpException ex) {
					throw new IPWorksSSNMPMibbrowserException(ex);
				}

			}
		}

		/// <summary>
		/// The full label of the selected node.
		///
		///  The complete fully qualified label, that is, the textual description of the node including 
		///  all its parent names.
		///  This is a read-only property indicating the full label of the currently selected node.
		/// </summary>
		[Description("The full label of the selected node.")]
		[Category("MibBrowser")]
		[Browsable(true)]
		[DefaultValue("")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string NodeFullLabel {
			get {
				try {
					return obj.GetCurrentModule();
				}
				catch(MibParsing.SnmpException ex) {
					throw new IPWorksSSNMPMibbrowserException(ex);
				}

			}
		}

		/// <summary>
		/// The index of the node in a table.
		///
		///  This is a read-only property and only applies to entry nodes.
		/// </summary>
		[Description("The index of the node in a table.")]
		[Category("MibBrowser")]
		[Browsable(true)]
		[DefaultValue("")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string NodeIndex {
			get {
				try {
					return obj.GetCurrentIndex();
				}
				catch(MibParsing.SnmpException ex) {
					throw new IPWorksSSNMPMibbrowserException(ex);
				}

			}
		}

		/// <summary>
		/// The label of the selected node.
		///
		///  The node's name (specified using the label field of the node).
		///  
		///  This is a read-only property indicating the label of the currently selected node.
		/// </summary>
		[Description("The label of the selected node.")]
		[Category("MibBrowser")]
		[Browsable(true)]
		[DefaultValue("iso")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string NodeLabel {
			get {
				try {
					return obj.GetCurrentName();
				}
				catch(MibParsing.SnmpException ex) {
					throw new IPWorksSSNMPMibbrowserException(ex);
				}

			}
		}

		/// <summary>
		/// The name of the module where the selected node is declared.
		///
		///  Returns the name of the module (MIB) that defines the selected node. The name of a module is 
		///  the name by which the module is referenced using IMPORTS Statement(s) (e.g. SNMPv2-SMI in 
		///  IMPORTS RFC1155-SMI FROM SNMPv2-SMI).
		///  This is a read-only property indicating the module containing the selected node.
		/// </summary>
		[Description("The name of the module where the selected node is declared.")]
		[Category("MibBrowser")]
		[Browsable(true)]
		[DefaultValue("")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string NodeModuleName {
			get {
				try {
					return obj.GetCurrentNames();
				}
				catch(MibParsing.SnmpException ex) {
					throw new IPWorksSSNMPMibbrowserException(ex);
				}

			}
		}

		/// <summary>
		/// The Object ID of the selected node.
		///
		///  This is a read-only property indicating the OID that traverses the tree from the root node to the currently selected node.
		/// </summary>
		[Description("The Object ID of the selected node.")]
		[Category("MibBrowser")]
		[Browsable(true)]
		[DefaultValue("1")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string NodeOid {
			get {
				try {
					return obj.GetCurrentPath();
				}
				catch(MibParsing.SnmpException ex) {
					throw new IPWorksSSNMPMibbrowserException(ex);
				}

			}
		}

		/// <summary>
		/// The SubId of the currently selected node.
		///
		///  Returns the sub identifier (i.e., a number to be appended at the tail end of an OID) of the 
		///  currently selected node.
		///  
		///  This is a read-only property indicating the sub id of the currently selected node.
		/// </summary>
		[Description("The SubId of the currently selected node.")]
		[Category("MibBrowser")]
		[Browsable(true)]
		[DefaultValue(1)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int NodeSubId {
			get {
				try {
					return obj.GetCurrentNodeNumber();
				}
				catch(MibParsing.SnmpException ex) {
					throw new IPWorksSSNMPMibbrowserException(ex);
				}

			}
		}

		/// <summary>
		/// The syntax of the selected node.
		///
		///  This is a read-only property indicating the node syntax of the currently selected node.
		/// </summary>
		[Description("The syntax of the selected node.")]
		[Category("MibBrowser")]
		[Browsable(true)]
		[DefaultValue(MibbrowserNodeSyntaxes.stxObjectId)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public MibbrowserNodeSyntaxes NodeSyntax {
			get {
				try {
					// The integer is cast directly to MibbrowserNodeSyntaxes, so its numbering
					// must match the loader's.
					return (MibbrowserNodeSyntaxes) obj.GetCurrentAccess();
				}
				catch(MibParsing.SnmpException ex) {
					throw new IPWorksSSNMPMibbrowserException(ex);
				}

			}
		}

		/// <summary>
		/// The node syntax of the selected node in text format.
		/// 
		///  This is a read-only property returning a textual interpretation of the node's syntax, if 
		///  available.
		/// </summary>
		[Description("The node syntax of the selected node in text format.")]
		[Category("MibBrowser")]
		[Browsable(true)]
		[DefaultValue("")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string NodeSyntaxString {
			get {
				try {
					return obj.GetCurrentModuleName();
				}
				catch(MibParsing.SnmpException ex) {
					throw new IPWorksSSNMPMibbrowserException(ex);
				}

			}
		}

		/// <summary>
		/// The type of the selected node.
		///
		///  Returns the type of the selected node.
		///  
		///  <b>Note:</b> You can get a string version of the node type using the NodeTypeString property.
		/// </summary>
		[Description("The type of the selected node.")]
		[Category("MibBrowser")]
		[Browsable(true)]
		[DefaultValue(MibbrowserNodeTypes.mcrObjectIdentity)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public MibbrowserNodeTypes NodeType {
			get {
				try {
					// The integer is cast directly to MibbrowserNodeTypes, so its numbering must
					// match the loader's.
					return (MibbrowserNodeTypes) obj.GetCurrentNodeType();
				}
				catch(MibParsing.SnmpException ex) {
					throw new IPWorksSSNMPMibbrowserException(ex);
				}

			}
		}

		/// <summary>
		/// The node type of the selected node in text format.
		///
		///  This is a read-only property returning a textual interpretation of the node's type.
		/// </summary>
		[Description("The node type of the selected node in text format.")]
		[Category("MibBrowser")]
		[Browsable(true)]
		[DefaultValue("OBJECT IDENTITY")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string NodeTypeString {
			get {
				try {
					return obj.GetCurrentTypeName();
				}
				catch(MibParsing.SnmpException ex) {
					throw new IPWorksSSNMPMibbrowserException(ex);
				}

			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// Always null in this code, so GetHttpContext returns null and the constructor never takes
		/// the runtime license context path.
		/// </summary>
		private static object httpCtx = null;
		private static object GetHttpContextBase() {
			return null;
		}
		/// <summary>
		/// Any exception is turned into null so that a failed lookup falls through to the ordinary
		/// license checks.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			}
			catch {
				return null;
			}
		}/// <summary>
		/// Set or retrieve a configuration setting.
		///
		///  The configuration string consists of two parts. The first is a setting name, followed by an 
		///  equal (=) sign and then value of the setting. For reading a configuration setting, only the 
		///  first part of the string should be given.
		/// </summary>
		public string Config(string configurationString)
		{
			// Runs the license check that the constructor deferred. If the key is rejected, the
			// exception leaves before any work is done.
			if(!rtk_pass) {
				MibParsing.LicenseHelper.j(85, typeof(Mibbrowser), rtk);
				rtk_pass = true;
			}
			// "NodeID" is answered without the loader. Every other string goes to the loader's
			// setting handler.
			if (configurationString == "NodeID")
				return MibParsing.NodeIdProvider.N();
			try {
				// The loader is used through its FipsSettings view here, as it is for Charset and
				// SyncRoot.
				return ((MibParsing.FipsSettings) obj).DoConfig(configurationString);
			}
			catch(MibParsing.SnmpException ex) {
				throw new IPWorksSSNMPMibbrowserException(ex);
			}

		}

		/// <summary>
		/// Returns the list of child nodes of the currently selected node.
		///
		///  This method retrieves all children of the currently selected node and fires the OnMibNode event 
		///  once for each child node discovered. Information such as node label, oid and respective parent name 
		///  and description (if any) are included into the event parameters.
		/// </summary>
		public void ListChildren()
		{
			if(!rtk_pass) {
				MibParsing.LicenseHelper.j(85, typeof(Mibbrowser), rtk);
				rtk_pass = true;
			}
			try {
				// Each child found is delivered synchronously through FireMibNode before this
				// returns.
				obj.ReportNodes();
			}
			catch(MibParsing.SnmpException ex) {
				throw new IPWorksSSNMPMibbrowserException(ex);
			}

		}


		/// <summary>
		/// Returns the successors of the currently selected node.
		///
		///  This method fires the OnMibNode event once for each successor of the selected node. If the node has 
		///  subordinates the list is not recursive (that is, the successors of the node's subordinates are not 
		///  returned). This method can be useful to list nodes in the same level in the MIB hierarchy. To walk 
		///  branches of the MIB tree use ListChildren.
		/// </summary>
		public void ListSuccessors()
		{
			if(!rtk_pass) {
				MibParsing.LicenseHelper.j(85, typeof(Mibbrowser), rtk);
				rtk_pass = true;
			}
			try {
				// Successors are reported through FireMibNode, in the same way as ListChildren.
				obj.ReportCurrent();
			}
			catch(MibParsing.SnmpException ex) {
				throw new IPWorksSSNMPMibbrowserException(ex);
			}

		}


		/// <summary>
		/// Lists the module traps.
		///
		///  This method can be called to retrieve information about the traps defined in a given module.
		///  Calling this method fires the OnTrapNode event once for every trap defined in the currently 
		///  selected module.
		/// </summary>
		public void ListTraps()
		{
			if(!rtk_pass) {
				MibParsing.LicenseHelper.j(85, typeof(Mibbrowser), rtk);
				rtk_pass = true;
			}
			try {
				// Traps are reported through FireTrapNode for the selected module.
				obj.ReportTraps();
			}
			catch(MibParsing.SnmpException ex) {
				throw new IPWorksSSNMPMibbrowserException(ex);
			}

		}


		/// <summary>
		/// Loads a new MIB module.
		///
		///  This method is used to load new modules into the component.
		/// </summary>
		public void LoadMib(string fileName)
		{
			if(!rtk_pass) {
				MibParsing.LicenseHelper.j(85, typeof(Mibbrowser), rtk);
				rtk_pass = true;
			}
			try {
				// Parse errors may surface both through OnError and as
				// IPWorksSSNMPMibbrowserException.
				obj.LoadMib(fileName);
			}
			catch(MibParsing.SnmpException ex) {
				throw new IPWorksSSNMPMibbrowserException(ex);
			}

		}


		/// <summary>
		/// Resets the component.
		/// </summary>
		public void Reset()
		{
			if(!rtk_pass) {
				MibParsing.LicenseHelper.j(85, typeof(Mibbrowser), rtk);
				rtk_pass = true;
			}
			try {
				// Resets the loader's state. It does not reset the license state or InvokeThrough.
				obj.Reset();
			}
			catch(MibParsing.SnmpException ex) {
				throw new IPWorksSSNMPMibbrowserException(ex);
			}

		}


		/// <summary>
		/// Selects a node in the tree.
		///
		///  This method is used to move the selected node in the MIB tree. Once a node is selected the Node 
		///  properties will contain information about the node, also the ListTraps, ListChildren and the 
		///  ListSuccessors methods will operate on the selected node.
		/// </summary>
		public void SelectNode(string selector)
		{
			if(!rtk_pass) {
				MibParsing.LicenseHelper.j(85, typeof(Mibbrowser), rtk);
				rtk_pass = true;
			}
			try {
				// The selector's format is decided by the loader. ExactMatch controls whether a
				// partial match is accepted.
				obj.SelectNode(selector);
			}
			catch(MibParsing.SnmpException ex) {
				throw new IPWorksSSNMPMibbrowserException(ex);
			}

		}

		/// <summary>
		/// MyDispose runs before the base class disposes, and base.Dispose runs even if MyDispose
		/// throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			}
			finally {
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// If set to a valid Control, all event calls are synchronized through it.
		///</summary>
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[Browsable(true)]
		public System.Windows.Forms.Control InvokeThrough {
			// When this is set and the caller is on another thread, every event is marshalled to
			// this control's thread and the firing thread waits for it.
			set { invoker = value; }
			get { return invoker; }
		}
		private System.Windows.Forms.Control invoker;
		#endregion

		/// <summary>
		/// Gets or sets an object that can be used to synchronize access to this component.
		///</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			// Reads the loader's sync object. Setting this property replaces that object in the
			// loader, while the syncObj field used by the Fire methods stays the same.
			get { return ((MibParsing.FipsSettings) obj).GetSyncObject(); }
			set { obj.SetSyncObject(value); }
		}

		/// <summary>
		/// This method is required by IPWorks! S/SNMP, but not used by C#.
		///</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			// Without subscribers no event args are built, so the cost is only this check.
			if (OnError == null) return;
			MibbrowserErrorEventArgs args = new MibbrowserErrorEventArgs();
			// Charset is taken from the loader when each event is raised, so it reflects the
			// setting at that moment.
			args.Charset = ((MibParsing.FipsSettings) obj).GetCharsetName();
			args._ErrorCode = errorCode;
			args._Description = description;
			try {
				if ((invoker != null) && (invoker.InvokeRequired))
				{
					// syncObj is held during the marshalled call, and the wait loop below gets its
					// 10 ms waits from a helper that receives syncObj. The UI thread may need this
					// same object, and the loop must let it run, or the BeginInvoke never
					// completes.
					lock(syncObj) //prevents race conditions when disposing
					{
						IAsyncResult ret = invoker.BeginInvoke(this.OnError, new object[] {this, args});
						while (!ret.IsCompleted) {
							MibParsing.DictionaryHelper.MonitorWait(syncObj, 10);
						}
						// EndInvoke rethrows an exception from the handler on this thread, where
						// the catch below reports it.
						invoker.EndInvoke(ret);
						return;
					}
				}
				// Checked again because a handler may have been removed after the first check.
				if (OnError != null)
					OnError(this, args);
			}
			catch(Exception fromEvent) {
				// A handler's exception is wrapped with code -1 and handed to the loader instead
				// of leaving this method. OnError is not raised again here.
				MibParsing.SnmpException ex = new MibParsing.SnmpException(fromEvent, -1, "External application error: " + fromEvent.Message);
				obj.KeepHandlerException(ex);
			}
		}

		/// <summary>
		/// This method is required by IPWorks! S/SNMP, but not used by C#.
		///</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireImportSymbols(string symbols, string moduleName) {
			if (OnImportSymbols == null) return;
			MibbrowserImportSymbolsEventArgs args = new MibbrowserImportSymbolsEventArgs();
			args.Charset = ((MibParsing.FipsSettings) obj).GetCharsetName();
			args._Symbols = symbols;
			args._ModuleName = moduleName;
			try {
				if ((invoker != null) && (invoker.InvokeRequired))
				{
					lock(syncObj) //prevents race conditions when disposing
					{
						IAsyncResult ret = invoker.BeginInvoke(this.OnImportSymbols, new object[] {this, args});
						while (!ret.IsCompleted) {
							MibParsing.DictionaryHelper.MonitorWait(syncObj, 10);
						}
						invoker.EndInvoke(ret);
						return;
					}
				}
				if (OnImportSymbols != null)
					OnImportSymbols(this, args);
			}
			catch(Exception fromEvent) {
				MibParsing.SnmpException ex = new MibParsing.SnmpException(fromEvent, -1, "External application error: " + fromEvent.Message);
				// Unlike the marshalled path, this notification is raised directly on the current
				// thread, even when InvokeThrough is set.
				if(OnError != null) {
					MibbrowserErrorEventArgs args1 = new MibbrowserErrorEventArgs();
					args1._ErrorCode = ex.GetErrorCode();
					args1._Description = ex.GetDescription();
					OnError(this, args1);
				}
				// Once OnError has been raised, the wrapped exception is still handed to the
				// loader.
				obj.KeepHandlerException(ex);
			}
		}

		/// <summary>
		/// This method is required by IPWorks! S/SNMP, but not used by C#.
		///</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireMibNode(string nodeLabel, string nodeOid, int nodeType, string nodeTypeString, int nodeSyntax, string nodeSyntaxString, int nodeAccess, string nodeIndex, string nodeParentName, string nodeDescription, string nodeModuleName, string nodeFileName) {
			// All twelve values are copied into the args before dispatch. The int fields carry raw
			// codes, not enum values.
			if (OnMibNode == null) return;
			MibbrowserMibNodeEventArgs args = new MibbrowserMibNodeEventArgs();
			args.Charset = ((MibParsing.FipsSettings) obj).GetCharsetName();
			args._NodeLabel = nodeLabel;
			args._NodeOid = nodeOid;
			args._NodeType = nodeType;
			args._NodeTypeString = nodeTypeString;
			args._NodeSyntax = nodeSyntax;
			args._NodeSyntaxString = nodeSyntaxString;
			args._NodeAccess = nodeAccess;
			args._NodeIndex = nodeIndex;
			args._NodeParentName = nodeParentName;
			args._NodeDescription = nodeDescription;
			args._NodeModuleName = nodeModuleName;
			args._NodeFileName = nodeFileName;
			try {
				if ((invoker != null) && (invoker.InvokeRequired))
				{
					lock(syncObj) //prevents race conditions when disposing
					{
						IAsyncResult ret = invoker.BeginInvoke(this.OnMibNode, new object[] {this, args});
						while (!ret.IsCompleted) {
							MibParsing.DictionaryHelper.MonitorWait(syncObj, 10);
						}
						invoker.EndInvoke(ret);
						return;
					}
				}
				if (OnMibNode != null)
					OnMibNode(this, args);
			}
			catch(Exception fromEvent) {
				MibParsing.SnmpException ex = new MibParsing.SnmpException(fromEvent, -1, "External application error: " + fromEvent.Message);
				// This OnError call has no handler of its own. If it throws, that exception
				// escapes this method.
				if(OnError != null) {
					MibbrowserErrorEventArgs args1 = new MibbrowserErrorEventArgs();
					args1._ErrorCode = ex.GetErrorCode();
					args1._Description = ex.GetDescription();
					OnError(this, args1);
				}
				obj.KeepHandlerException(ex);
			}
		}

		/// <summary>
		/// This method is required by IPWorks! S/SNMP, but not used by C#.
		///</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTrapNode(string trapName, int specificTrap, string trapEnterprise, string trapVariables, string trapDescription, string trapReferences, string trapModuleName, string trapFileName) {
			// specificTrap is passed through unchanged from the loader.
			if (OnTrapNode == null) return;
			MibbrowserTrapNodeEventArgs args = new MibbrowserTrapNodeEventArgs();
			args.Charset = ((MibParsing.FipsSettings) obj).GetCharsetName();
			args._TrapName = trapName;
			args._SpecificTrap = specificTrap;
			args._TrapEnterprise = trapEnterprise;
			args._TrapVariables = trapVariables;
			args._TrapDescription = trapDescription;
			args._TrapReferences = trapReferences;
			args._TrapModuleName = trapModuleName;
			args._TrapFileName = trapFileName;
			try {
				if ((invoker != null) && (invoker.InvokeRequired))
				{
					lock(syncObj) //prevents race conditions when disposing
					{
						IAsyncResult ret = invoker.BeginInvoke(this.OnTrapNode, new object[] {this, args});
						while (!ret.IsCompleted) {
							MibParsing.DictionaryHelper.MonitorWait(syncObj, 10);
						}
						invoker.EndInvoke(ret);
						return;
					}
				}
				if (OnTrapNode != null)
					OnTrapNode(this, args);
			}
			catch(Exception fromEvent) {
				MibParsing.SnmpException ex = new MibParsing.SnmpException(fromEvent, -1, "External application error: " + fromEvent.Message);
				if(OnError != null) {
					MibbrowserErrorEventArgs args1 = new MibbrowserErrorEventArgs();
					args1._ErrorCode = ex.GetErrorCode();
					args1._Description = ex.GetDescription();
					OnError(this, args1);
				}
				obj.KeepHandlerException(ex);
			}
		}
	}
}
