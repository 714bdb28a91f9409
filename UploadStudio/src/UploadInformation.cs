using System;
using System.Windows.Forms;

namespace UploadStudio
{
    /// <summary>
    /// A file in the upload queue, saved with the queue in queue.dat.
    /// </summary>
    [Serializable]
    public abstract class UploadInformation
    {
        public string Path;
        public string Title;
        public string Description;
        public bool Done;

        [NonSerialized]
        UploadGridObject gridObject;

        public abstract string GetServer();
        public abstract float GetProgress();
        public abstract bool IsFinished();
        public abstract void Upload();

        /// <summary>
        /// The same grid object each time, so that the row it holds can be updated later.
        /// </summary>
        public UploadGridObject GetGridObject()
        {
            return gridObject ?? (gridObject = new UploadGridObject(this));
        }
    }

    /// <summary>
    /// An upload's row in the main window's grid.
    /// </summary>
    public class UploadGridObject
    {
        readonly UploadInformation info;
        public DataGridViewRow Row;

        public UploadGridObject(UploadInformation info)
        {
            this.info = info;
        }

        /// <summary>
        /// The cells in the grid's column order: server, title, file, progress.
        /// </summary>
        public object[] GetRowData()
        {
            float progress = info.GetProgress();
            string state = info.Done ? "Done" : progress < 0 ? "Queued" : string.Format("{0:0}%", progress * 100);

            return new object[] { info.GetServer(), info.Title, info.Path, state };
        }

        public void UpdateRow()
        {
            Row.SetValues(GetRowData());
        }
    }
}
