using System.Collections.Specialized;
using System.Configuration;

namespace UploadStudio
{
    /// <summary>
    /// The API keys, secrets and redirect URLs, read from the appSettings of App.config.
    /// </summary>
    public static class Constants
    {
        static NameValueCollection settings = new NameValueCollection();

        public static void LoadSettings()
        {
            settings = ConfigurationManager.AppSettings;
        }

        public static string GetVimeoAPIKey() => settings["VimeoAPIKey"];
        public static string GetVimeoAPISecret() => settings["VimeoAPISecret"];
        public static string GetVimeoRedirectURL() => settings["VimeoRedirectURL"];
        public static string GetYouTubeAPIKey() => settings["YouTubeAPIKey"];
        public static string GetYouTubeAPISecret() => settings["YouTubeAPISecret"];
        public static string GetYouTubeRedirectURL() => settings["YouTubeRedirectURL"];
    }
}
