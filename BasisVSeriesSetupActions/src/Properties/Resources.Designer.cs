namespace BasisVSeriesSetupActions.Properties {
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BasisVSeriesSetupActions.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &lt;BasisVersions&gt;
        ///	&lt;Product productCode=&quot;{24F1C700-87FD-40E3-9826-1A7C8750E435}&quot; version=&quot;7.0&quot; branchCompatibility=&quot;M&quot; name=&quot;BASIS_v7.dll&quot;/&gt;
        ///	&lt;Product productCode=&quot;{4859530C-2729-4A25-BFC5-155BDE28F9BC}&quot; version=&quot;7.3&quot; branchCompatibility=&quot;M&quot; name=&quot;BASIS_v7.3.dll&quot;/&gt;
        ///	&lt;Product productCode=&quot;{E8461246-5EF2-44F7-A051-DF052CC14626}&quot; version=&quot;7.4&quot; branchCompatibility=&quot;U&quot; name=&quot;BASIS_v7.4.dll&quot;/&gt;
        ///	&lt;Product productCode=&quot;{3D112C66-E8F8-42AF-B77C-2501E24F9E33}&quot; version=&quot;7.5&quot; branchCompatibility=&quot;U&quot; name=&quot;BASIS_v7.5-Threaded.dll&quot;/&gt;
        ///	&lt;Product productCode=&quot;{B9AD5F00-7640-4263-B729-88A1B4BC0F93}&quot; version=&quot;7.5&quot; branchCompatibility=&quot;U&quot; name=&quot;BASIS_v7.5.dll&quot;/&gt;
        ///	&lt;Product productCode=&quot;{0EA8809D-1C7C-4ABA-9F2E-7 [rest of string was truncated]&quot;;.
        /// </summary>
        internal static string BASISVersions {
            get {
                return ResourceManager.GetString("BASISVersions", resourceCulture);
            }
        }
    }
}
