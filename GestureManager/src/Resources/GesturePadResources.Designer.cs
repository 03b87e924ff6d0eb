namespace GestureManager.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class GesturePadResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("GestureManager.Resources.GesturePadResources", typeof(GesturePadResources).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gesture started.
        /// </summary>
        internal static string StartedText {
            get {
                return ResourceManager.GetString("StartedText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid gesture..
        /// </summary>
        internal static string InvalidText {
            get {
                return ResourceManager.GetString("InvalidText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please draw it again..
        /// </summary>
        internal static string InvalidText2 {
            get {
                return ResourceManager.GetString("InvalidText2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gesture not recognized..
        /// </summary>
        internal static string NotRecognizedText {
            get {
                return ResourceManager.GetString("NotRecognizedText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please try again..
        /// </summary>
        internal static string NotRecognizedText2 {
            get {
                return ResourceManager.GetString("NotRecognizedText2", resourceCulture);
            }
        }
    }
}
