#pragma warning disable 1591

namespace MFMobil.Droid {
    
    
    /// <summary>
    ///  Fassade für den Zugriff auf die Anwendungsressourcen
    ///</summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
    public partial class Resource {
        
        
        public partial class Attribute {
            
            static Attribute() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Attribute() {
            }
        }
        
        /// <summary>
        ///  Aufzählung der Booleans
        ///</summary>
        public class Boolean {
            
            // aapt resource value: 0x7f040000
            public const int abc_action_bar_embed_tabs = 2130968576;
            
            // aapt resource value: 0x7f040001
            public const int abc_config_actionMenuItemAllCaps = 2130968577;
            
            // aapt resource value: 0x7f040002
            public const int config_materialPreferenceIconSpaceReserved = 2130968578;
            
            // aapt resource value: 0x7f040003
            public const int is_tablet = 2130968579;
            
            // aapt resource value: 0x7f040004
            public const int mtrl_btn_textappearance_all_caps = 2130968580;
            
            static Boolean() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Boolean() {
            }
        }
        
        public partial class Drawable {
            
            // aapt resource value: 0x7f080167
            public const int ic_menu_refresh_white = 2131165543;
            
            // aapt resource value: 0x7f080168
            public const int MFEinsatzPlanung32x32 = 2131165544;
            
            static Drawable() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Drawable() {
            }
        }
        
        public partial class Layout {
            
            // aapt resource value: 0x7f0c0000
            public const int Tabbar = 2131492864;
            
            // aapt resource value: 0x7f0c0001
            public const int Toolbar = 2131492865;
            
            static Layout() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Layout() {
            }
        }

		public partial class Style
		{
			static Style()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Style()
			{
			}
		}

		public partial class Styleable {
			
			private Styleable() {
			}
		}
		
		public partial class Xml {
			
			 // aapt resource value: 0x7f110000
			public const int file_paths = 2131820544;
			
			 // aapt resource value: 0x7f110001
			public const int image_share_filepaths = 2131820545;
			
			 // aapt resource value: 0x7f110006
			public const int xamarin_essentials_fileprovider_file_paths = 2131820550;
			
			 // aapt resource value: 0x7f110002
			public const int xam_anruflisten_widget_info = 2131820546;
			
			 // aapt resource value: 0x7f110003
			public const int xam_bstplaner_listen_widget_info = 2131820547;
			
			 // aapt resource value: 0x7f110004
			public const int xam_interne_mail_listen_widget_info = 2131820548;
			
			 // aapt resource value: 0x7f110005
			public const int xam_termin_listen_widget_info = 2131820549;
			
			static Xml() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Xml() {
			}
		}
    }
}
#pragma warning restore 1591
