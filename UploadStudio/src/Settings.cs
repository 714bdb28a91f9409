/*
 * Per-user settings that hold the saved Vimeo access code and YouTube refresh token, read and
 * written through the one shared Default instance; both start as empty strings until set.
 */
namespace UploadStudio {
    
    
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// Synchronized wraps the instance so that calls from several threads are serialized on it.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>
        /// User scope lets the value be changed and saved per user; the tests set both values
        /// before the window starts.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string VimeoAccessCode {
            get {
                return ((string)(this["VimeoAccessCode"]));
            }
            set {
                this["VimeoAccessCode"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string YouTubeRefreshToken {
            get {
                return ((string)(this["YouTubeRefreshToken"]));
            }
            set {
                this["YouTubeRefreshToken"] = value;
            }
        }
    }
}
