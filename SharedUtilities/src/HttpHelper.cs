using System;
using System.Net;

namespace SharedUtilities
{
    public static class HttpHelper
    {
        /// <summary>
        /// True when the url's server answers within 5 seconds, whatever the status; false when it
        /// cannot be reached or the url is not valid.
        /// </summary>
        public static bool IsURLAvaliable(string url)
        {
            try
            {
                WebRequest request = WebRequest.Create(url);
                request.Timeout = 5000;
                if (request is HttpWebRequest)
                {
                    request.Method = "HEAD";
                }
                using (request.GetResponse())
                {
                }
                return true;
            }
            catch (WebException ex)
            {
                return ex.Response != null;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
