/*
 * Checks that WebClientEx sends the cookies of its CookieContainer and sends none once that is set
 * to null. A local HttpListener takes each request and reports the Cookie header it received.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace SoftwareUpdateUtility.Tests
{
    public class WebClientExTests
    {
        [Fact]
        public void RequestsCarryTheKeptCookieUntilTheContainerIsCleared()
        {
            // Port 0 lets the system choose a free port; the probe is stopped so HttpListener can
            // bind it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            // HttpListener prefixes must end with a slash.
            string url = "http://127.0.0.1:" + port + "/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            try
            {
                CookieContainer cc = new CookieContainer();
                // The cookie is added for the listener's URL so it matches the requests below.
                cc.Add(new Uri(url), new Cookie("session", "abc"));

                using (WebClientEx client = new WebClientEx())
                {
                    client.CookieContainer = cc;
                    Assert.Contains("session=abc", Request(listener, client, url));

                    client.CookieContainer = null;
                    // A null header means the request carried no Cookie header at all.
                    Assert.Null(Request(listener, client, url));
                }
            }
            finally
            {
                listener.Close();
            }
        }

        /// <summary>
        /// Makes one request through the client and returns the Cookie header that the listener got.
        /// </summary>
        private static string Request(HttpListener listener, WebClient client, string url)
        {
            // GetContext blocks, so the server side runs on a pool thread while DownloadString
            // blocks this one; closing the response lets DownloadString return.
            Task<string> served = Task.Run(() =>
            {
                HttpListenerContext context = listener.GetContext();
                string cookie = context.Request.Headers["Cookie"];
                context.Response.Close();
                return cookie;
            });
            client.DownloadString(url);
            // The ten-second wait keeps a lost request from hanging the test.
            Assert.True(served.Wait(TimeSpan.FromSeconds(10)));
            return served.Result;
        }
    }
}
