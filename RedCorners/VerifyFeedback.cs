using System;

namespace RedCorners
{
    /// <summary>
    /// What the server holds of an upload: LastByte is the count of bytes it has, out of
    /// ContentSize.
    /// </summary>
    [Serializable]
    public class VerifyFeedback
    {
        public long LastByte { get; set; }
        public long ContentSize { get; set; }
    }
}
