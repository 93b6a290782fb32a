/*
 * MvvmCross messenger message carrying a sender and a text message set once by the constructor.
 */
using MvvmCross.Plugin.Messenger;

namespace BRIRENEX.Mobile.Models
{
    public class NotificationMessage : MvxMessage
    {
        public NotificationMessage(object sender, string message) : base(sender)
        {
            this.Message = message;
        }

        public string Message { get; private set;}
    }
}
