/*
 * Declares two attribute types that only hold settings; nothing here acts on them, so their
 * meaning lies with whatever reads them from the assembly's metadata. The first can be placed on
 * most kinds of targets, repeatedly. The second can go only once on an assembly.
 */
using System;
using System.Runtime.InteropServices;

namespace DeepSeaObfuscator {
    /// <summary>
    /// Defaults when a property is not set: the strip flag true, Feature "all", Exclude true,
    /// ApplyToMembers true. AllowMultiple lets several instances with different Feature values sit
    /// on one target.
    /// </summary>
    [Obfuscation]
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate, AllowMultiple = true, Inherited = false)]
    [ComVisible(true)]
    internal sealed class ObfuscationAttribute : Attribute {
        private bool stripAfterObfuscation = true;

        private string feature = "all";

        private bool exclude = true;

        private bool applyToMembers = true;

        public bool StripAfterObfuscation {
            get {
                return this.stripAfterObfuscation;
            }
            set {
                this.stripAfterObfuscation = value;
            }
        }

        public string Feature {
            get {
                return this.feature;
            }
            set {
                this.feature = value;
            }
        }

        public bool Exclude {
            get {
                return this.exclude;
            }
            set {
                this.exclude = value;
            }
        }

        public bool ApplyToMembers {
            get {
                return this.applyToMembers;
            }
            set {
                this.applyToMembers = value;
            }
        }
    }


	[ComVisible(true)]
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false, Inherited = false)]
	public sealed class ObfuscateAssemblyAttribute : Attribute {
		private readonly bool assemblyIsPrivate;

		private bool stripAfterObfuscation = true;

		public ObfuscateAssemblyAttribute(bool assemblyIsPrivate) {
			this.assemblyIsPrivate = assemblyIsPrivate;
		}

		public bool AssemblyIsPrivate {
			get { return this.assemblyIsPrivate; }
		}

		public bool StripAfterObfuscation {
			get { return this.stripAfterObfuscation; }
			set { this.stripAfterObfuscation = value; }
		}
	}
}
