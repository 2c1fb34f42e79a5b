namespace Jp.Zendebex.Client.ControlPanel.Properties {
	using System;
	
	
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
	internal class Resources {
		
		private static global::System.Resources.ResourceManager resourceMan;
		
		internal Resources() {
		}
		
		internal static global::System.Resources.ResourceManager ResourceManager {
			get {
				if (object.ReferenceEquals(resourceMan, null)) {
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Jp.Zendebex.Client.ControlPanel.Properties.Resources", typeof(Resources).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}
		
		internal static string ClientBootstrap {
			get {
				return ResourceManager.GetString("ClientBootstrap");
			}
		}
		
		internal static string ClientCallback {
			get {
				return ResourceManager.GetString("ClientCallback");
			}
		}
		
		internal static string ClientLibrary {
			get {
				return ResourceManager.GetString("ClientLibrary");
			}
		}
	}
}
