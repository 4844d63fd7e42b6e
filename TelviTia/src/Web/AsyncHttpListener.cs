/*
 * Serves HTTP requests under one URL prefix by passing each request to a caller-supplied function
 * and writing the returned string back as a UTF-8 body. The constructor registers the prefix and
 * starts the listener. Run starts one pool thread that accepts requests and hands each to its own
 * pool work item. Stop shuts the listener down, which ends that accept loop.
 */
using TelviTia.Shepherd.Logging;
using System;
using System.Net;
using System.Text;
using System.Threading;

namespace TelviTia.Web
{
    public class AsyncHttpListener
    {
        readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Called once per request on a pool thread, possibly for several requests at the same
        /// time; its return value is the whole response body.
        /// </summary>
        readonly Func<HttpListenerRequest, string> responderMethod;

        public AsyncHttpListener(Func<HttpListenerRequest, string> method, string prefix)
        {
            listener.Prefixes.Add(prefix);
            responderMethod = method;
            try
            {
                // If Start fails the listener is left not listening, so a later Run logs its start
                // message and its loop exits at once.
                listener.Start();
            }
            catch (Exception e)
            {
                Log.Exception(e);
                Log.Error("Check admin rights - those are needed for async listener.");
            }
        }

        public void Run()
        {
            ThreadPool.QueueUserWorkItem((o) =>
            {
                Log.Info("AsyncHttpListener listening...");
                try
                {
                    // GetContext blocks until a request arrives and runs on this thread before the
                    // work item is queued, so accepting is serial while responding runs in
                    // parallel.
                    while (listener.IsListening)
                    {
                        ThreadPool.QueueUserWorkItem((c) =>
                        {
                            var ctx = c as HttpListenerContext;
                            try
                            {
                                string rstr = responderMethod(ctx.Request);
                                byte[] buf = Encoding.UTF8.GetBytes(rstr);
                                ctx.Response.ContentLength64 = buf.Length;
                                ctx.Response.OutputStream.Write(buf, 0, buf.Length);
                            }
                            catch (Exception e)
                            {
                                // the client gets a server error rather than an empty success
                                Log.Exception(e);
                                // ContentLength64 is set only after the response string has been
                                // encoded, so this covers failures in the responder or the
                                // encoding; once the length is set the status is left unchanged.
                                if (ctx.Response.ContentLength64 == 0)
                                    ctx.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
                                return;
                            }
                            finally
                            {
                                // always close the stream
                                ctx.Response.OutputStream.Close();
                            }
                        }, listener.GetContext());
                    }
                }
                catch { } // suppress any exceptions
            });
        }

        public void Stop()
        {
            // Stopping makes the blocked GetContext in Run throw, which the empty catch absorbs,
            // ending the accept loop.
            listener.Stop();
            listener.Close();
            Log.Info("AsyncHttpListener stoppped");
        }
    }
}
