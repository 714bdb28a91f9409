using System;

namespace RedCorners.YouTube
{
    /// <summary>
    /// The snippet and status that ApplyVideoMetadata sends. Tags are comma separated.
    /// </summary>
    [Serializable]
    public class YouTubeMetadata
    {
        public string Title = "Untitled";
        public string Description = "";
        public string Tags = "";
        public string CategoryId = "22";
        public string PrivacyStatus = "private";
    }
}
