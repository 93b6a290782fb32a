/*
 * MvvmCross messenger message that carries nothing but its sender.
 */
using MvvmCross.Plugin.Messenger;

namespace BRIRENEX.Mobile.Models
{
    public class CollectionChangedMessage : MvxMessage
    {
        public CollectionChangedMessage(object sender) : base(sender)
        {

        }
    }
}
