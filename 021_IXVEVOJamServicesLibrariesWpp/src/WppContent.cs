/*
 * Holds a private copy of a byte payload and wraps it as octet-stream HTTP content for sending.
 */
using System;
using System.Net.Http;

namespace IXVEVO.JamServices.Libraries.Wpp
{
    class WppContent
    {
        private readonly byte[] content = new byte[0];

        public WppContent(byte[] content)
        {
            // Null or empty input keeps the empty default array; otherwise the copy shields the
            // payload from later changes to the caller's array.
            if (content != null && content.Length > 0)
            {
                this.content = new byte[content.Length];
                Buffer.BlockCopy(content, 0, this.content, 0, content.Length);
            }
        }

        public int Length
        {
            get
            {
                return content.Length;
            }
        }

        #region Helper functions
        public HttpContent CreateHttpContent()
        {
            return new ByteArrayContent(content) { Headers = { { "Content-Type", "application/octet-stream" } } };
        }
        #endregion Helper functions
    }
}
