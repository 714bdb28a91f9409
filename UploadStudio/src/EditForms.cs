using System.Linq;
using System.Windows.Forms;
using RedCorners.YouTube;

namespace UploadStudio
{
    public class VimeoEditForm : DialogForm
    {
        public VimeoEditForm(VimeoUploadInformation info) : base("Edit Vimeo upload")
        {
            var title = AddField("Title", new TextBox { Text = info.Title });
            var description = AddField("Description", new TextBox { Text = info.Description, Multiline = true, Height = 60 });
            var tags = AddField("Tags (comma separated)", new TextBox { Text = info.Tags });
            var privacyView = AddField("Who can view", Choice(info.PrivacyView, "anybody", "contacts", "disable", "nobody", "password", "unlisted", "users"));
            var password = AddField("Password", new TextBox { Text = info.Password });
            var privacyEmbed = AddField("Who can embed", Choice(info.PrivacyEmbed, "public", "private", "whitelist"));
            var license = AddField("License (- for none)", Choice(info.License, "-", "by", "by-sa", "by-nd", "by-nc", "by-nc-sa", "by-nc-nd", "cc0"));
            var album = AddField("Album", new TextBox { Text = info.Album });
            var videoid = AddField("Replace video ID", new TextBox { Text = info.videoid });

            btnOK.Click += (sender, e) =>
            {
                info.Title = title.Text;
                info.Description = description.Text;
                info.Tags = tags.Text;
                info.PrivacyView = privacyView.Text;
                info.Password = password.Text;
                info.PrivacyEmbed = privacyEmbed.Text;
                info.License = license.Text;
                info.Album = album.Text;
                info.videoid = videoid.Text;
            };
        }
    }

    public class YouTubeEditForm : DialogForm
    {
        public YouTubeEditForm(YouTubeUploadInformation info) : base("Edit YouTube upload")
        {
            var categories = Logic.yc.Categories;
            var title = AddField("Title", new TextBox { Text = info.Title });
            var description = AddField("Description", new TextBox { Text = info.Description, Multiline = true, Height = 60 });
            var tags = AddField("Tags (comma separated)", new TextBox { Text = info.Meta.Tags });
            var category = AddField("Category", Choice(null, categories.Values.ToArray()));
            var privacy = AddField("Privacy", Choice(info.Meta.PrivacyStatus, "private", "unlisted", "public"));
            category.DropDownStyle = privacy.DropDownStyle = ComboBoxStyle.DropDownList;
            category.SelectedItem = categories.ContainsKey(info.Meta.CategoryId) ? categories[info.Meta.CategoryId] : null;
            privacy.SelectedItem = info.Meta.PrivacyStatus;

            btnOK.Click += (sender, e) =>
            {
                info.Meta = new YouTubeMetadata {
                    Title = title.Text,
                    Description = description.Text,
                    Tags = tags.Text,
                    CategoryId = categories.FirstOrDefault(c => c.Value == (string)category.SelectedItem).Key ?? info.Meta.CategoryId,
                    PrivacyStatus = (string)privacy.SelectedItem
                };
            };
        }
    }
}
