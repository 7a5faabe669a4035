using System;
using System.IO;
using System.Net;
using System.Net.Mail;

namespace QGWinClass.utils
{
    public class EMailSendUtilClass
    {
        /// <summary>
        /// 把日志文件作为附件发送邮件，发送完成后调用callback
        /// SMTP服务器：SMTP_HOST、SMTP_PORT，默认为发件人邮箱域名的smtp服务器，以STARTTLS加密
        /// </summary>
        public static void SendMailUseZj(String content, SendCompletedEventHandler callback, String send, String receive, String password)
        {
            String host = Environment.GetEnvironmentVariable("SMTP_HOST") ?? "smtp." + send.Substring(send.IndexOf('@') + 1);
            // SMTP_PORT must parse as an integer, or Int32.Parse throws FormatException before
            // anything is sent.
            int port = Int32.Parse(Environment.GetEnvironmentVariable("SMTP_PORT") ?? "25");
            MailMessage message = new MailMessage(send, receive, "QGWinClass日志", content);
            if (Directory.Exists(LogUtil.LogPath))
            {
                foreach (String file in Directory.GetFiles(LogUtil.LogPath))
                {
                    // Each file is read fully into memory, so no log file stays open during the
                    // asynchronous send.
                    message.Attachments.Add(new Attachment(new MemoryStream(File.ReadAllBytes(file)), Path.GetFileName(file)));
                }
            }
            SmtpClient client = new SmtpClient(host, port);
            client.EnableSsl = true;
            client.Credentials = new NetworkCredential(send, password);
            client.SendCompleted += callback;
            client.SendCompleted += delegate (object sender, System.ComponentModel.AsyncCompletedEventArgs e)
            {
                LogUtil.Log(LogType.NORMAL_LOG, "SendMailUseZj==" + (e.Error == null ? "OK" : e.Error.Message));
                // The message and its attachments are disposed only after sending ends,
                // successfully or not.
                message.Dispose();
            };
            client.SendAsync(message, null);
        }
    }
}
