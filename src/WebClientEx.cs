/*
 * WebClient that attaches a caller-supplied CookieContainer to every HTTP request, so cookies set
 * by one response are sent on later calls through the same container.
 */
using System;
using System.Net;

namespace SoftwareUpdateUtility
{
    public class WebClientEx : WebClient
    {
        private System.Net.CookieContainer cookieContainer;

        public System.Net.CookieContainer CookieContainer
        {
            get { return cookieContainer; }
            set { cookieContainer = value; }
        }

        protected override System.Net.WebRequest GetWebRequest(Uri uri)
        {
            WebRequest request = base.GetWebRequest(uri);
            if (request is HttpWebRequest)
            {
                HttpWebRequest httpRequest = (HttpWebRequest)request;
                // A null container means HttpWebRequest ignores cookies for this request.
                httpRequest.CookieContainer = cookieContainer;
            }
            return request;
        }
    }
}
