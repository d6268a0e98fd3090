// Stand-in for the Xam.Plugins.Messaging package (Plugin.Messaging): a mail sent is printed through the Forms host.
namespace Plugin.Messaging
{
    public interface IEmailTask
    {
        bool CanSendEmail { get; }
        void SendEmail(string to, string subject, string message);
    }

    public interface IMessaging
    {
        IEmailTask EmailMessenger { get; }
    }

    public static class CrossMessaging
    {
        public static IMessaging Current { get; } = new MessagingImplementation();
    }

    internal class MessagingImplementation : IMessaging
    {
        public IEmailTask EmailMessenger { get; } = new EmailTask();
    }

    internal class EmailTask : IEmailTask
    {
        public bool CanSendEmail
        {
            get { return true; }
        }

        public void SendEmail(string to, string subject, string message)
        {
            Xamarin.Forms.TextHost.Print("mail: to=" + to + " subject=" + subject + " body=" + message);
        }
    }
}
