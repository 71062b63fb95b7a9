using System;

namespace VRMeeting.Altatro.TALRATIX.OMC
{
    /// <summary>
    /// Body of user/send_mail_template: the session the template mail is about, what happened and to whom.
    /// </summary>
    [Serializable]
    public class SendEmailTemplateModel<T1, T2, T3, T4>
    {
        public T1 session_id;

        public T2 action_type;

        public T3 emails;

        public T4 creator_acc_id;

        public SendEmailTemplateModel(T1 session_id, T2 action_type, T3 emails, T4 creator_acc_id)
        {
            this.session_id = session_id;
            this.action_type = action_type;
            this.emails = emails;
            this.creator_acc_id = creator_acc_id;
        }
    }
}
