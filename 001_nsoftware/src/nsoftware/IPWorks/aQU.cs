/*
 * Supplies one designer editor per component, thirty in all. Each overrides only EditValue and
 * calls the inherited four-argument overload with a fixed integer code placed ahead of the
 * context, provider and value it received. All the codes are distinct and they do not follow file
 * order, so the code is the only thing that tells these editors apart. ComVisible(false) keeps
 * each public class out of COM exposure.
 */
using System;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Runtime.InteropServices;

namespace nsoftware.IPWorks {
	#region AboutTCPClientTypeEditor class

	[ComVisible(false)]
	public class AboutTCPClientTypeEditor : AboutTypeEditor {
		/// <summary>
		/// Code 11. The context, provider and value pass through unchanged, and the inherited
		/// result is returned as is.
		/// </summary>
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
			return base.EditValue(11, context, provider, value);
		}
	}

	#endregion

	#region AboutTCPServerTypeEditor class

	[ComVisible(false)]
	public class AboutTCPServerTypeEditor : AboutTypeEditor {
		/// <summary>
		/// Code 12, one above AboutTCPClientTypeEditor; changing it changes only what the inherited
		/// overload receives.
		/// </summary>
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
			return base.EditValue(12, context, provider, value);
		}
	}

	#endregion

	#region AboutUDPTypeEditor class

	[ComVisible(false)]
	public class AboutUDPTypeEditor : AboutTypeEditor {
		/// <summary>
		/// Passes 13, which completes the run 11 to 13 used by the first three classes.
		/// </summary>
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
			return base.EditValue(13, context, provider, value);
		}
	}

	#endregion

	#region AboutWSServerTypeEditor class

	[ComVisible(false)]
	public class AboutWSServerTypeEditor : AboutTypeEditor {
		/// <summary>
		/// Uses 10, which is lower than the codes of the classes above it, so the codes do not
		/// follow declaration order.
		/// </summary>
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
			return base.EditValue(10, context, provider, value);
		}
	}

	#endregion

	#region AboutTelnetTypeEditor class

	[ComVisible(false)]
	public class AboutTelnetTypeEditor : AboutTypeEditor {
		/// <summary>
		/// Forwards with 19; no other editor here uses that code.
		/// </summary>
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
			return base.EditValue(19, context, provider, value);
		}
	}

	#endregion

	#region AboutWSClientTypeEditor class

	[ComVisible(false)]
	public class AboutWSClientTypeEditor : AboutTypeEditor {
		/// <summary>
		/// Passes 20, while AboutWSServerTypeEditor above passes 10.
		/// </summary>
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
			return base.EditValue(20, context, provider, value);
		}
	}

	#endregion

	#region AboutPOPTypeEditor class

	[ComVisible(false)]
	public class AboutPOPTypeEditor : AboutTypeEditor {
		/// <summary>
		/// Passes 24, next to the 23 that AboutSMTPTypeEditor uses further down.
		/// </summary>
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
			return base.EditValue(24, context, provider, value);
		}
	}

	#endregion

	#region AboutMXTypeEditor class

	[ComVisible(false)]
	public class AboutMXTypeEditor : AboutTypeEditor {
		/// <summary>
		/// Passes 29 and otherwise behaves exactly like its siblings.
		/// </summary>
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
			return base.EditValue(29, context, provider, value);
		}
	}

	#endregion

	#region AboutRESTTypeEditor class

	[ComVisible(false)]
	public class AboutRESTTypeEditor : AboutTypeEditor {
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
			// Passes 34 with the designer arguments untouched.
			return base.EditValue(34, context, provider, value);
		}
	}

	#endregion

	#region AboutTFTPServerTypeEditor class

	[ComVisible(false)]
	public class AboutTFTPServerTypeEditor : AboutTypeEditor {
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
			// Passes 50, while AboutTFTPClientTypeEditor below passes 46.
			return base.EditValue(50, context, provider, value);
		}
	}

	#endregion

	#region AboutTFTPClientTypeEditor class

	[ComVisible(false)]
	public class AboutTFTPClientTypeEditor : AboutTypeEditor {
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
			// Passes 46, which is lower than the server editor's code even though this class comes
			// after it.
			return base.EditValue(46, context, provider, value);
		}
	}

	#endregion

	#region AboutSMTPTypeEditor class

	[ComVisible(false)]
	public class AboutSMTPTypeEditor : AboutTypeEditor {
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
			// Passes 23, one below AboutPOPTypeEditor's 24.
			return base.EditValue(23, context, provider, value);
		}
	}

	#endregion

	#region AboutMIMETypeEditor class

	[ComVisible(false)]
	public class AboutMIMETypeEditor : AboutTypeEditor {
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
			// Passes 28, one below AboutMXTypeEditor's 29.
			return base.EditValue(28, context, provider, value);
		}
	}

	#endregion

	#region AboutNetCodeTypeEditor class

	[ComVisible(false)]
	public class AboutNetCodeTypeEditor : AboutTypeEditor {
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
			// Passes 14, the only code here between 13 and 19.
			return base.EditValue(14, context, provider, value);
		}
	}

	#endregion

	#region AboutPingTypeEditor class

	[ComVisible(false)]
	public class AboutPingTypeEditor : AboutTypeEditor {
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
			// Passes 44, between AboutNetClockTypeEditor's 43 and AboutRCPTypeEditor's 45.
			return base.EditValue(44, context, provider, value);
		}
	}

	#endregion

	#region AboutNetClockTypeEditor class

	[ComVisible(false)]
	public class AboutNetClockTypeEditor : AboutTypeEditor {
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
			// Passes 43, the lowest of the consecutive 43 to 46 group it shares with the Ping, RCP
			// and TFTPClient editors.
			return base.EditValue(43, context, provider, value);
		}
	}

	#endregion

	#region AboutRCPTypeEditor class

	[ComVisible(false)]
	public class AboutRCPTypeEditor : AboutTypeEditor {
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
			// Passes 45; only this integer differs from its neighbours.
			return base.EditValue(45, context, provider, value);
		}
	}

	#endregion

	#region AboutXMPPTypeEditor class

	[ComVisible(false)]
	public class AboutXMPPTypeEditor : AboutTypeEditor {
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
			// Passes 70, one below AboutSMPPTypeEditor's 71.
			return base.EditValue(70, context, provider, value);
		}
	}

	#endregion

	#region AboutSMPPTypeEditor class

	[ComVisible(false)]
	public class AboutSMPPTypeEditor : AboutTypeEditor {
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
			// Passes 71, one above AboutXMPPTypeEditor.
			return base.EditValue(71, context, provider, value);
		}
	}

	#endregion

	#region AboutS3TypeEditor class

	[ComVisible(false)]
	public class AboutS3TypeEditor : AboutTypeEditor {
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
			// Passes 96, the highest code in this file.
			return base.EditValue(96, context, provider, value);
		}
	}

	#endregion

	#region AboutXMLTypeEditor class

	[ComVisible(false)]
	public class AboutXMLTypeEditor : AboutTypeEditor {
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
			// Passes 82, one above AboutODataTypeEditor's 81.
			return base.EditValue(82, context, provider, value);
		}
	}

	#endregion

	#region AboutSOAPTypeEditor class

	[ComVisible(false)]
	public class AboutSOAPTypeEditor : AboutTypeEditor {
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
			// Passes 55 and returns the inherited overload's result directly.
			return base.EditValue(55, context, provider, value);
		}
	}

	#endregion

	#region AboutSysLogTypeEditor class

	[ComVisible(false)]
	public class AboutSysLogTypeEditor : AboutTypeEditor {
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
			// Passes 62, one above AboutWebDAVTypeEditor's 61.
			return base.EditValue(62, context, provider, value);
		}
	}

	#endregion

	#region AboutWebDAVTypeEditor class

	[ComVisible(false)]
	public class AboutWebDAVTypeEditor : AboutTypeEditor {
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
			// Passes 61, with the context, provider and value forwarded as received.
			return base.EditValue(61, context, provider, value);
		}
	}

	#endregion

	#region AboutRSSTypeEditor class

	[ComVisible(false)]
	public class AboutRSSTypeEditor : AboutTypeEditor {
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
			// Passes 59; whatever the inherited overload produces is what this method returns.
			return base.EditValue(59, context, provider, value);
		}
	}

	#endregion

	#region AboutODataTypeEditor class

	[ComVisible(false)]
	public class AboutODataTypeEditor : AboutTypeEditor {
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
			// Passes 81, with no other change from its siblings.
			return base.EditValue(81, context, provider, value);
		}
	}

	#endregion

	#region AboutTraceRouteTypeEditor class

	[ComVisible(false)]
	public class AboutTraceRouteTypeEditor : AboutTypeEditor {
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
			// Passes 48; AboutWebFormTypeEditor follows with 49 and AboutWebUploadTypeEditor with
			// 51.
			return base.EditValue(48, context, provider, value);
		}
	}

	#endregion

	#region AboutWebFormTypeEditor class

	[ComVisible(false)]
	public class AboutWebFormTypeEditor : AboutTypeEditor {
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
			// Passes 49, between the TraceRoute and WebUpload codes.
			return base.EditValue(49, context, provider, value);
		}
	}

	#endregion

	#region AboutWebUploadTypeEditor class

	[ComVisible(false)]
	public class AboutWebUploadTypeEditor : AboutTypeEditor {
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
			// Passes 51, one above AboutTFTPServerTypeEditor's 50.
			return base.EditValue(51, context, provider, value);
		}
	}

	#endregion

	#region AboutOAuthTypeEditor class

	[ComVisible(false)]
	public class AboutOAuthTypeEditor : AboutTypeEditor {
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
			// Passes 75. A further editor added here would follow the same one-line pattern with
			// an integer of its own.
			return base.EditValue(75, context, provider, value);
		}
	}

	#endregion
}
