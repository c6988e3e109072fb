// Stand-in for the platform's messaging library: the message broker contract.
using System;

namespace Braroro.Elvovia.TC.Libs.Messaging
{
    public interface IMessageBroker : IDisposable
    {
        string Name { get; set; }

        event EventHandler<MessageEventArgs> MessageReceived;

        void Subscribe(string topic);

        bool Send(string queue, object message);
    }
}
