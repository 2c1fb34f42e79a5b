namespace Jp.Zendebex.Client.ControlPanel.Properties {
	
	
	[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
	internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
		
		private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
		
		public static Settings Default {
			get {
				return defaultInstance;
			}
		}
		
		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("")]
		public string Application_OfflineDocumentRoot {
			get {
				return ((string)(this["Application_OfflineDocumentRoot"]));
			}
			set {
				this["Application_OfflineDocumentRoot"] = value;
			}
		}
		
		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("index.html")]
		public string Application_InitialView {
			get {
				return ((string)(this["Application_InitialView"]));
			}
			set {
				this["Application_InitialView"] = value;
			}
		}
		
		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("{}")]
		public string Application_Preference {
			get {
				return ((string)(this["Application_Preference"]));
			}
			set {
				this["Application_Preference"] = value;
			}
		}
		
		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool DebugForm_Visible {
			get {
				return ((bool)(this["DebugForm_Visible"]));
			}
			set {
				this["DebugForm_Visible"] = value;
			}
		}
		
		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("")]
		public string DebugForm_ConsoleInputText {
			get {
				return ((string)(this["DebugForm_ConsoleInputText"]));
			}
			set {
				this["DebugForm_ConsoleInputText"] = value;
			}
		}
		
		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("632, 453")]
		public global::System.Drawing.Size DebugForm_Size {
			get {
				return ((global::System.Drawing.Size)(this["DebugForm_Size"]));
			}
			set {
				this["DebugForm_Size"] = value;
			}
		}
		
		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("0, 0")]
		public global::System.Drawing.Point DebugForm_Location {
			get {
				return ((global::System.Drawing.Point)(this["DebugForm_Location"]));
			}
			set {
				this["DebugForm_Location"] = value;
			}
		}
		
		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool MainForm_WebBrowserWebBrowserShortcutsEnabled {
			get {
				return ((bool)(this["MainForm_WebBrowserWebBrowserShortcutsEnabled"]));
			}
			set {
				this["MainForm_WebBrowserWebBrowserShortcutsEnabled"] = value;
			}
		}
		
		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("True")]
		public bool MainForm_WebBrowserScriptErrorsSuppressed {
			get {
				return ((bool)(this["MainForm_WebBrowserScriptErrorsSuppressed"]));
			}
			set {
				this["MainForm_WebBrowserScriptErrorsSuppressed"] = value;
			}
		}
		
		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool MainForm_WebBrowserIsWebBrowserContextMenuEnabled {
			get {
				return ((bool)(this["MainForm_WebBrowserIsWebBrowserContextMenuEnabled"]));
			}
			set {
				this["MainForm_WebBrowserIsWebBrowserContextMenuEnabled"] = value;
			}
		}
		
		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool MainForm_WebBrowserAllowBrowserDrop {
			get {
				return ((bool)(this["MainForm_WebBrowserAllowBrowserDrop"]));
			}
			set {
				this["MainForm_WebBrowserAllowBrowserDrop"] = value;
			}
		}
	}
}
