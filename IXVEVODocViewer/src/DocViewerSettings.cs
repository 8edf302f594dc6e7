using System;
using IXVEVO.Doc;


namespace IXVEVO.DocViewer
{
    /// <summary>
    /// This class maintains the settings of the Primary Language and Secondary Language of the application.
    /// </summary>
    [Serializable]
    public class DocViewerSettings
    {
        /// <summary>
        /// Holds enum values, while LanguageForm exposes the same choices as ints that callers must
        /// cast.
        /// </summary>
        private LanguageCode primaryLanguageCode;
        private LanguageCode secondaryLanguageCode;

        public LanguageCode PrimaryLanguageCode
        {
            get { return primaryLanguageCode; }
            set { primaryLanguageCode = value; }
        }

        public LanguageCode SecondaryLanguageCode
        {
            get { return secondaryLanguageCode; }
            set { secondaryLanguageCode = value; }
        }

    }
}
