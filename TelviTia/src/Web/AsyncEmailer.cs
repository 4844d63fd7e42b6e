/*
 * Sends one email per call on a BackgroundWorker thread, so sendEmail returns at once and the
 * outcome comes back through the EmailSent and SendFailed delegate fields. The short sendEmail
 * overload takes server, credentials, sender and Bcc from Settings and forwards them to the full
 * overload. The full overload builds an SmtpClient and a UTF-8 HTML MailMessage inside DoWork and
 * sends it synchronously there. Both delegates are therefore invoked on the worker thread, not the
 * caller's, and CustomData is handed back as the user state of EmailSent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Net.Mail;
using System.Text;
using TelviTia.Shepherd.Config;
using TelviTia.Shepherd.Logging;

namespace TelviTia.Web
{
    class AsyncEmailer
    {
        /// <summary>
        /// Invoked after a successful Send with the SmtpClient as sender; CustomData is read when
        /// the event is raised, so a value changed after sendEmail was called is what the handler
        /// sees.
        /// </summary>
        public SendCompletedEventHandler EmailSent;
        /// <summary>
        /// Invoked with a null sender and empty EventArgs, so the handler learns only that the send
        /// failed; the detail goes only to the log.
        /// </summary>
        public EventHandler SendFailed;
        public object CustomData;

        public AsyncEmailer()
        {
        }

        public void sendEmail(string toEmail, string subject, string text, List<string> attachments = null)
        {
            sendEmail(Settings.SmtpHost, Settings.SmtpPort, Settings.SmtpUser, Settings.SmtpPass, Settings.SmtpUseSsl, Settings.FromEmail, Settings.FromName, toEmail, subject, text, attachments, Settings.BccEmail);
        }

        public void sendEmail(string smtpHost, int smtpPort, string user, string pass, bool ssl, string fromEmail, string fromName, string toEmail, string subject, string text, List<string> attachments = null, string bccEmail = "")
        {
            BackgroundWorker emailBackgorudWorkerThread = new BackgroundWorker();
            emailBackgorudWorkerThread.DoWork += (s, args) =>
            {
                try
                {
                    using SmtpClient smtpclient = new SmtpClient();
                    smtpclient.Host = smtpHost;
                    smtpclient.Port = smtpPort;
                    smtpclient.EnableSsl = ssl;
                    smtpclient.UseDefaultCredentials = false;
                    smtpclient.Credentials = new NetworkCredential(user, pass);
                    smtpclient.DeliveryMethod = SmtpDeliveryMethod.Network;

                    // MailAddress throws FormatException on a malformed address; that lands in the
                    // outer catch, so setup errors also raise SendFailed without contacting the
                    // server.
                    MailAddress from = new MailAddress(fromEmail, fromName, Encoding.UTF8);
                    MailAddress to = new MailAddress(toEmail);

                    using MailMessage email = new MailMessage(from, to);

                    if(!string.IsNullOrEmpty(bccEmail))
                    {
                        email.Bcc.Add(bccEmail);
                    }

                    email.Body = text;
                    email.BodyEncoding = Encoding.UTF8;
                    email.IsBodyHtml = true;
                    email.Subject = subject;
                    email.SubjectEncoding = Encoding.UTF8;

                    // Attachment opens each path, so a missing file fails here before anything is
                    // sent; disposing the message at the end of the block releases the files
                    // again.
                    if (attachments != null)
                    {
                        foreach (string file in attachments)
                        {
                            email.Attachments.Add(new Attachment(file));
                        }
                    }

                    try
                    {
                        // Send is synchronous and raises no SendCompleted, so the success is told here.
                        smtpclient.Send(email);
                        // The using declarations dispose the client and message only when the
                        // enclosing block ends, after the handler returns, so the sender passed
                        // here is usable only inside the handler.
                        if (EmailSent != null)
                            EmailSent(smtpclient, new AsyncCompletedEventArgs(null, false, CustomData));
                    }
                    catch (System.Exception se)
                    {
                        Log.Exception(se);

                        if (SendFailed != null)
                            SendFailed(null, new EventArgs());
                    }
                }
                catch (System.Exception e)
                {
                    Log.Exception(e);

                    if (SendFailed != null)
                        SendFailed(null, new EventArgs());
                }
            };
            emailBackgorudWorkerThread.RunWorkerCompleted += (s, args) =>
            {
                if (args.Error != null)
                {
                }
            };

            emailBackgorudWorkerThread.RunWorkerAsync();
        }
    }
}
