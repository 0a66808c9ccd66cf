namespace YouTubeLive.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("YouTubeLive.Properties.Resources", typeof(Resources).Assembly);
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
        
        internal static System.Drawing.Bitmap BigBorderBottom {
            get {
                object obj = ResourceManager.GetObject("BigBorderBottom", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BigBorderSide {
            get {
                object obj = ResourceManager.GetObject("BigBorderSide", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BigBorderTop {
            get {
                object obj = ResourceManager.GetObject("BigBorderTop", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap btn_clicked_L {
            get {
                object obj = ResourceManager.GetObject("btn_clicked_L", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap btn_clicked_M {
            get {
                object obj = ResourceManager.GetObject("btn_clicked_M", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap btn_clicked_R {
            get {
                object obj = ResourceManager.GetObject("btn_clicked_R", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap btn_hover_L {
            get {
                object obj = ResourceManager.GetObject("btn_hover_L", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap btn_hover_M {
            get {
                object obj = ResourceManager.GetObject("btn_hover_M", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap btn_hover_R {
            get {
                object obj = ResourceManager.GetObject("btn_hover_R", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap btn_normal_L {
            get {
                object obj = ResourceManager.GetObject("btn_normal_L", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap btn_normal_M {
            get {
                object obj = ResourceManager.GetObject("btn_normal_M", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap btn_normal_R {
            get {
                object obj = ResourceManager.GetObject("btn_normal_R", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap icon_questionmark {
            get {
                object obj = ResourceManager.GetObject("icon-questionmark", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string lblAuthorize {
            get {
                return ResourceManager.GetString("lblAuthorize", resourceCulture);
            }
        }
        
        internal static string lblDeauthorize {
            get {
                return ResourceManager.GetString("lblDeauthorize", resourceCulture);
            }
        }
        
        internal static string lblSwitchAccount {
            get {
                return ResourceManager.GetString("lblSwitchAccount", resourceCulture);
            }
        }
        
        internal static string msgAPIError {
            get {
                return ResourceManager.GetString("msgAPIError", resourceCulture);
            }
        }
        
        internal static string msgAPIError1 {
            get {
                return ResourceManager.GetString("msgAPIError1", resourceCulture);
            }
        }
        
        internal static string msgAPIError2 {
            get {
                return ResourceManager.GetString("msgAPIError2", resourceCulture);
            }
        }
        
        internal static string msgAuthExpiredOrInvalid {
            get {
                return ResourceManager.GetString("msgAuthExpiredOrInvalid", resourceCulture);
            }
        }
        
        internal static string msgBelowMinBitrate {
            get {
                return ResourceManager.GetString("msgBelowMinBitrate", resourceCulture);
            }
        }
        
        internal static string msgNotAuthenticated {
            get {
                return ResourceManager.GetString("msgNotAuthenticated", resourceCulture);
            }
        }
        
        internal static string NoAuthenticationExists {
            get {
                return ResourceManager.GetString("NoAuthenticationExists", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap SmallBorderBottom {
            get {
                object obj = ResourceManager.GetObject("SmallBorderBottom", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmallBorderSide {
            get {
                object obj = ResourceManager.GetObject("SmallBorderSide", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SmallBorderTop {
            get {
                object obj = ResourceManager.GetObject("SmallBorderTop", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap tail {
            get {
                object obj = ResourceManager.GetObject("tail", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Vert_Youtube {
            get {
                object obj = ResourceManager.GetObject("Vert_Youtube", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap youtube_icon3 {
            get {
                object obj = ResourceManager.GetObject("youtube_icon3", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
