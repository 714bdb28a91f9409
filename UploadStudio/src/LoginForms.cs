using System.Windows.Forms;

namespace UploadStudio
{
    /// <summary>
    /// Shows the authorization URL to open, and takes the code that the sign-in page gives.
    /// </summary>
    public class LoginForm : DialogForm
    {
        public readonly TextBox txtUrl;
        public readonly TextBox txtAccessCode;

        public LoginForm(string title) : base(title)
        {
            txtUrl = AddField("Open this URL:", new TextBox { ReadOnly = true });
            txtAccessCode = AddField("Then enter the code:", new TextBox());
        }
    }

    public class VimeoLoginForm : LoginForm
    {
        public VimeoLoginForm() : base("Log in to Vimeo")
        {
        }
    }

    public class YouTubeLoginForm : LoginForm
    {
        public YouTubeLoginForm() : base("Log in to YouTube")
        {
        }
    }
}
