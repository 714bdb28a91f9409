/*
 * Gives typed static access to bitmap images embedded in the assembly. One ResourceManager is
 * created on first read of ResourceManager and then shared by every image property. Each property
 * looks up its image by a string key, which does not always match the property name, and casts the
 * result to Bitmap using the culture held in Culture.
 */
namespace UploadStudio.Properties
{
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Globalization;
    using System.Resources;

    [DebuggerNonUserCode, GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class Resources
    {
        /// <summary>
        /// Null until ResourceManager is first read, then kept for the rest of the process.
        /// </summary>
        private static ResourceManager resourceMan;
        /// <summary>
        /// While null, GetObject resolves resources against the current thread's UI culture.
        /// </summary>
        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get => resourceCulture;
            set => resourceCulture = value;
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                // The manager is built on first use, so no resource lookup happens until an image
                // or the manager is requested.
                if (object.ReferenceEquals(resourceMan, null))
                {
                    // The base name must match the embedded resource name built from namespace and
                    // class, or every lookup fails with MissingManifestResourceException.
                    resourceMan = new ResourceManager("UploadStudio.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static Bitmap bullhorn_4x
        {
            get
            {
                // The key uses hyphens where the property uses underscores. A missing key returns
                // null, which the cast passes through, and a non-image resource makes the cast
                // throw.
                return (Bitmap)ResourceManager.GetObject("bullhorn-4x", resourceCulture);
            }
        }

        internal static Bitmap chevron_right_4x
        {
            get
            {
                return (Bitmap)ResourceManager.GetObject("chevron-right-4x", resourceCulture);
            }
        }

        internal static Bitmap cog_4x
        {
            get
            {
                return (Bitmap)ResourceManager.GetObject("cog-4x", resourceCulture);
            }
        }

        internal static Bitmap green_100
        {
            get
            {
                // Unlike the -4x images, this key keeps its underscore.
                return (Bitmap)ResourceManager.GetObject("green_100", resourceCulture);
            }
        }

        internal static Bitmap layers_4x
        {
            get
            {
                return (Bitmap)ResourceManager.GetObject("layers-4x", resourceCulture);
            }
        }

        internal static Bitmap logo_100
        {
            get
            {
                return (Bitmap)ResourceManager.GetObject("logo_100", resourceCulture);
            }
        }

        internal static Bitmap media_pause_4x
        {
            get
            {
                return (Bitmap)ResourceManager.GetObject("media-pause-4x", resourceCulture);
            }
        }

        internal static Bitmap minus_4x
        {
            get
            {
                return (Bitmap)ResourceManager.GetObject("minus-4x", resourceCulture);
            }
        }

        internal static Bitmap plus_4x
        {
            get
            {
                return (Bitmap)ResourceManager.GetObject("plus-4x", resourceCulture);
            }
        }
    }
}
