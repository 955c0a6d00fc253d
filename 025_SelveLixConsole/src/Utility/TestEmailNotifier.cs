using System;
using System.Net.Mail;

using SelveLix.Common;

namespace SelveLix.Console.Utility
{
    using System.Net.NetworkInformation;

    class TestEmailNotifier : BaseEmailNotifier
    {
        /// <summary>
        /// N/A
        /// </summary>
        /// <param name="type"></param>
        /// <param name="data"></param>
        public override void Notify(string type, object data)
        {
            // Alarm notifications are ignored; this class sends only on demand through SendTest.
            return;
        }

        /// <summary>
        /// Send an email.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="subject"></param>
        /// <param name="current"></param>
        /// <param name="low"></param>
        /// <param name="high"></param>
        public void SendTest(string message, string subject,
            float current, double low, double high)
        {
            // Subject and body get the same reading and limits before both go through the base
            // class's Send.
            var subjectFormatted = 
                EmailFormatter.Format(subject, current, low, high);

            var messageFormatted = EmailFormatter.Format(
                message, current, low, high);

            /*
             * Send via email
             */
            this.Send(messageFormatted, subjectFormatted);
        }
    }
}
