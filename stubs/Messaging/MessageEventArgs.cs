// Stand-in for the platform's messaging library: a received message.
using System;

namespace Braroro.Elvovia.TC.Libs.Messaging
{
    public class MessageEventArgs : EventArgs
    {
        public MessageEventArgs(object message)
        {
            Message = message;
        }

        public object Message { get; }
    }
}
