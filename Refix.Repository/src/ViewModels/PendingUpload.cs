/*
 * Describes one queued upload in the moderation list. Identifier is its upload file name, and the
 * other fields come from the lines of its .txt file.
 */
using System;
using System.Web;

namespace Refix.Repository.ViewModels
{
    public class PendingUpload
    {
        #region Properties

        public string Uploader
        {
            get;
            set;
        }

        public string ComponentName
        {
            get;
            set;
        }

        public string Version
        {
            get;
            set;
        }

        public Guid Identifier
        {
            get;
            set;
        }

        #endregion Properties
    }
}
