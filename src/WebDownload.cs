/*
 * A WebClient whose requests use a settable timeout, which defaults to 60000 ms.
 */
using System;
using System.Net;

namespace DradeTia
{
    public class WebDownload : WebClient
    {
        /// <summary>
        /// Time in milliseconds
        /// </summary>
        public int Timeout { get; set; }

        public WebDownload() : this(60000) { }

        public WebDownload(int timeout)
        {
            this.Timeout = timeout;
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            var request = base.GetWebRequest(address);
            if (request != null)
            {
                // Applied to every request the client creates, so changing Timeout affects later
                // downloads.
                request.Timeout = this.Timeout;
            }
            return request;
        }
    }
}
