/*
 * Action that opens a web address. Description mirrors Url, so the Url setter announces both. A
 * definition counts as complete only with a non-blank URL. Execute normalizes the address and
 * starts it through the shell, turning Win32 failures into ApplicationException with a localized
 * message.
 */
using System;
using System.Windows.Controls;
using System.Diagnostics;
using System.ComponentModel;
using GestureEventManager.Resources;
using System.Text.RegularExpressions;
using System.Net.NetworkInformation;


namespace GestureEventManager
{
    [Serializable]
    class LaunchBrowserEventDetail : EventDetail
    {
        private string url;

        public string Url
        {
            get { return this.url; }

            set
            {
                this.url = value;
                RaisePropertyChanged("Url");
                RaisePropertyChanged("Description");

            }
        }

        public override string Description
        {
            get { return this.Url; }                
        }

        public override bool IsDefinitionComplete
        {
            get 
            {
                // At least one character other than a space is needed: "   " is incomplete, while
                // " a " is complete.
                bool bResult = !String.IsNullOrEmpty(this.Url);;
                if (bResult)
                {
                    bResult = false;
                    foreach (char A in this.Url)
                    {
                        if(A != ' ')
                            bResult = true;
                    }
                }
                return bResult; 
            }
        }

        public override UserControl PropertiesControl
        {
            get { return new LaunchBrowserEventUI(); }
        }

        public override void Execute()
        {
            try
            {
                // An empty URL starts the browser executable with no page. Otherwise the trimmed,
                // normalized URL is started.
                if (String.IsNullOrEmpty(this.Url))
                {
                    Process.Start("IExplore.exe");
                }
                else
                {
                    Process.Start(CreateValidUrl(this.Url.Trim()));
                }
            }
            catch (Win32Exception ex)
            {
                // Native error 2 (file not found) is reported as an invalid URL. Any other code is
                // reported as a default-browser problem.
                if (ex.NativeErrorCode == 2)
                {
                    throw new ApplicationException
                        (LaunchBrowserEventUIResources.InvalidUrlError, ex);
                }
                else
                {
                    throw new ApplicationException
                        (LaunchBrowserEventUIResources.DefaultBrowserError, ex);
                }
            }
        }

        private string CreateValidUrl(string url)
        {
            try
            {
                string pattern = @"^https?://";

                if (!Regex.IsMatch(url, pattern))
                {
                    url = "http://" + url;
                }
                Uri uri = new Uri(url);
                url = uri.ToString();
            }
            catch
            {
                    url = "http://";
            }
            
            return url;
        }
    }
}
