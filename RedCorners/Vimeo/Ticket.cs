using System;

namespace RedCorners.Vimeo
{
    /// <summary>
    /// A streaming upload ticket: the link that takes the bytes, and the URI that completes it.
    /// </summary>
    [Serializable]
    public class Ticket
    {
        public string TicketId { get; set; }
        public string UploadLinkSecure { get; set; }
        public string CompleteUri { get; set; }
    }
}
