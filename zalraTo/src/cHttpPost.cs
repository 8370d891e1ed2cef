using System;
using System.Net;
using System.Text;

namespace zalraTo
{
    public static class cHttpPost
    {
        /// <summary>
        /// Posts the text as UTF-8 XML to the URL and returns the reply body. A bad URL, a refused
        /// connection or an error status throws to the caller.
        /// </summary>
        public static String wHttpPost(String wUrl, String wData)
        {
            using (WebClient wClient = new WebClient())
            {
                wClient.Encoding = Encoding.UTF8;
                wClient.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                return wClient.UploadString(wUrl, wData);
            }
        }
    }
}
