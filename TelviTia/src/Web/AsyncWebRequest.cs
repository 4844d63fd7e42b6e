/*
 * Issues HTTP requests through HttpWebRequest and delivers the outcome to an EventHandler callback
 * as AsyncWebRequestEventArgs, with the request object as sender. request sends a request without
 * a body. requestWithData first writes an encoded payload, and only for POST or PUT. Both start
 * BeginGetResponse with a callback that goes into responseCallback. That callback reads the body
 * as UTF-8 and reports success, HTTP error statuses and transport failures all through the same
 * handler, so callers tell them apart by responseCode and exception.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using TelviTia.Shepherd.Logging;

namespace TelviTia.Web
{
    /// <summary>
    /// Handlers receive this through the plain EventHandler signature and must cast the EventArgs
    /// to read it; exception is null only on success.
    /// </summary>
    public class AsyncWebRequestEventArgs : EventArgs
    {
        public Uri requestUri;
        public string responseString;
        public HttpStatusCode responseCode;
        public Exception exception;

        public AsyncWebRequestEventArgs(Uri reqUri, string resString, HttpStatusCode resCode, Exception ex = null)
        {
            requestUri = reqUri;
            responseString = resString;
            responseCode = resCode;
            exception = ex;
        }
    }

    /// <summary>
    /// Class provides simple interface to use async web requests.
    /// </summary>
    public class AsyncWebRequest
    {
        /// <summary>
        /// Method sends async request to given URI. When the request is completed, responseHandler is invoked.
        /// </summary>
        public IAsyncResult request(Uri uri, EventHandler responseHandler = null, string method = "GET")
        {
            Log.Info("Async web request (" + method + "): " + uri.AbsoluteUri);
            HttpWebRequest request = WebRequest.CreateHttp(uri);
            request.Method = method;
            // The lambda captures request so the callback can end this same operation; the result
            // itself reaches the caller only through responseHandler.
            return request.BeginGetResponse((result) =>
            {
                responseCallback(result, request, responseHandler);
            }, null);
        }

        /// <summary>
        /// Method sends async request to given URI containing given data in payload. When the request is completed, responseHandler is invoked.
        /// Supported methods are POST or PUT.
        /// </summary>
        public IAsyncResult requestWithData(Uri uri, EventHandler responseHandler = null, string method = "POST", string payload = "", string contentType = "", int payloadEncoding = 0, WebHeaderCollection headers = null)
        {
            Log.Info("Async web request (" + method + "): " + uri.AbsoluteUri + " with payload data: " + payload);
            HttpWebRequest request = WebRequest.CreateHttp(uri);
            request.Method = method;
            // Any other method, or an empty payload, only logs and returns null without sending,
            // and responseHandler is never called.
            if (method == "PUT" || method == "POST")
            {
                if (payload != "")
                {
                    Encoding encoding;
                    // Zero selects ASCII; any other value is a code page, e.g. 65001 gives UTF-8,
                    // where ü takes two bytes, so ContentLength counts bytes, not characters.
                    if (payloadEncoding == 0)
                    {
                        encoding = Encoding.ASCII;
                    }
                    else
                    {
                        encoding = Encoding.GetEncoding(payloadEncoding);
                    }
                    byte[] payloadData = encoding.GetBytes(payload);
                    request.ContentLength = payloadData.Length;
                    if (headers != null)
                    {
                        // When given, the caller's collection replaces the request's header
                        // collection.
                        request.Headers = headers;
                    }
                    if(contentType != "")
                    {
                        request.ContentType = contentType;
                    }

                    // GetRequestStream and the write block the calling thread, so only the wait
                    // for the response is asynchronous; a connection failure here throws to the
                    // caller instead of reaching responseHandler.
                    using (var stream = request.GetRequestStream())
                    {
                        stream.Write(payloadData, 0, payloadData.Length);
                    }

                    return request.BeginGetResponse((result) =>
                    {
                        responseCallback(result, request, responseHandler);
                    }, null);
                }
                else
                {
                    Log.Info("Skipping request, no data given.");
                }
            }
            else
            {
                Log.Info("Skipping request with data, invalid method.");
            }
            return null;
        }

        private void responseCallback(IAsyncResult result, HttpWebRequest request, EventHandler responseHandler)
        {
            try
            {
                // Runs on the callback thread; EndGetResponse rethrows whatever failed during the
                // request, and the catches below sort those failures out.
                using (HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(result))
                {
                    Stream receiveStream = response.GetResponseStream();
                    // The body is always decoded as UTF-8, whatever charset the response declares.
                    StreamReader readStream = new StreamReader(receiveStream, Encoding.UTF8);
                    string responseStr = readStream.ReadToEnd();
                    receiveStream.Close();
                    readStream.Close();

                    Log.Info("Async web response: " + responseStr);

                    if (responseHandler != null)
                        responseHandler.Invoke(request, new AsyncWebRequestEventArgs(request.RequestUri, responseStr, response.StatusCode));
                }
            }
            catch (WebException webex)
            {
                // HttpWebRequest reports non-success statuses such as 404 or 500 as a WebException
                // carrying the response, so the body and the real status are still passed on,
                // together with the exception.
                if (webex.Response != null)
                {
                    using (WebResponse webresponse = webex.Response)
                    {
                        HttpWebResponse response = (HttpWebResponse)webresponse;
                        Stream receiveStream = response.GetResponseStream();
                        StreamReader readStream = new StreamReader(receiveStream, Encoding.UTF8);
                        string responseStr = readStream.ReadToEnd();
                        receiveStream.Close();
                        readStream.Close();

                        Log.Info("Async web response: " + responseStr);

                        if (responseHandler != null)
                            responseHandler.Invoke(request, new AsyncWebRequestEventArgs(request.RequestUri, responseStr, response.StatusCode, webex));
                    }
                }
                else
                {
                    // No response at all, as with a DNS or connection failure, is reported as
                    // ServiceUnavailable with an empty body.
                    if (responseHandler != null)
                        responseHandler.Invoke(request, new AsyncWebRequestEventArgs(request.RequestUri, "", HttpStatusCode.ServiceUnavailable, webex));
                }
            }
            catch (System.Exception e)
            {
                // Any other failure is logged and likewise reported as ServiceUnavailable with an
                // empty body and the exception.
                Log.Exception(e);
                if (responseHandler != null)
                    responseHandler.Invoke(request, new AsyncWebRequestEventArgs(request.RequestUri, "", HttpStatusCode.ServiceUnavailable, e));
            }
        }
    }
}
