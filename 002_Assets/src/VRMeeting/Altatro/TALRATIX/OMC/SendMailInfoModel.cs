/*
 * Generic request body for sending a mail. Each of the six fields takes its own type, and the
 * constructor sets them in the order subject, text, html, bcc, to, cc.
 */
using System;

namespace VRMeeting.Altatro.TALRATIX.OMC
{
    /// <summary>
    /// Body of user/send_mail: the mail and its recipients.
    /// </summary>
    [Serializable]
    public class SendMailInfoModel<T1, T2, T3, T4, T5, T6>
    {
        public T1 subject;

        public T2 text;

        public T3 html;

        public T4 bcc;

        public T5 to;

        public T6 cc;

        public SendMailInfoModel(T1 subject, T2 text, T3 html, T4 bcc, T5 to, T6 cc)
        {
            this.subject = subject;
            this.text = text;
            this.html = html;
            this.bcc = bcc;
            this.to = to;
            this.cc = cc;
        }
    }
}
