using System;

namespace PrireTro
{
    /// <summary>
    /// What one tab's page is: its IDs, address, title, snapshot and icon. Two tags of the same
    /// URL are the same page (List.Contains/Remove/IndexOf use that).
    /// </summary>
    public class CWebBrowserTag
    {
        public string _TabID = "";
        public string _CurPageID = "";
        public string _OLDPageID = "";
        public string _ROOTPageID = "";
        public string _URL = "";
        public string _NewURL = "";
        public string sImageURL = "";
        public string sWebTitle = "";
        public string sICON_URL = "";
        public string homepageGUID = "";
        public string sFavoritePath = "";
        public DateTime SaveTime = DateTime.Now;
        public double dMaxProgress = 0;
        public double dValueProgress = 0;

        public override bool Equals(object obj)
        {
            CWebBrowserTag other = obj as CWebBrowserTag;
            if (other == null)
                return false;
            return string.Equals(_URL, other._URL);
        }

        public override int GetHashCode()
        {
            return _URL == null ? 0 : _URL.GetHashCode();
        }
    }
}
