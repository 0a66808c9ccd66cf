/*
 * Supplies WebRequest objects for data URIs through IWebRequestCreate, so the class can be
 * registered for a URI prefix. The nested request only supports GetResponse, which builds a
 * response by decoding the URI itself with no network access. The response keeps the media part
 * before the first comma as its content type and the decoded payload as its body.
 */
using System;
using System.IO;
using System.Net;

namespace FacebookLive.ApiBase
{
    public class DataWebRequestFactory : IWebRequestCreate
    {
        public WebRequest Create(Uri uri)
        {
            return new DataWebRequest(uri);
        }

        private class DataWebRequest : WebRequest
        {
            private readonly Uri m_uri;

            public DataWebRequest(Uri uri)
            {
                m_uri = uri;
            }

            public override WebResponse GetResponse()
            {
                return new DataWebResponse(m_uri);
            }
        }

        private class DataWebResponse : WebResponse
        {
            private readonly string m_contentType;
            private readonly byte[] m_data;

            public DataWebResponse(Uri uri)
            {
                String str = uri.AbsoluteUri;
                // With no comma in the URI, IndexOf returns -1 and Substring(0, -1) throws
                // ArgumentOutOfRangeException.
                int commaPos = str.IndexOf(',');
                // Parameters after ';' are split off, and only the first segment becomes
                // ContentType.
                string[] mime = str.Substring(0, commaPos).Split(';');
                m_contentType = mime[0];
                String data = str.Substring(commaPos + 1);

                // The payload is always decoded as base64, whether or not a ";base64" marker is
                // present; invalid base64 throws FormatException.
                m_data = Convert.FromBase64String(data);
            }

            public override string ContentType
            {
                get { return m_contentType; }
                set { throw new NotSupportedException(); }
            }

            public override long ContentLength
            {
                get { return m_data.Length; }
                set { throw new NotSupportedException(); }
            }

            public override Stream GetResponseStream()
            {
                // Each call returns a fresh stream over the same decoded array, so the body can be
                // read more than once.
                return new MemoryStream(m_data);
            }
        }
    }
}
