// Stand-in for the platform's messaging library: a message broker on folders instead of a broker server.
// A queue or topic is the folder <data folder>/broker/<name>, a message one JSON file in it.
using Braroro.Elvovia.Libs.Serialization;
using Braroro.Elvovia.TC.Libs.Abstractions.Logging;
using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace Braroro.Elvovia.TC.Libs.Messaging
{
    public class FolderMessageBroker : IMessageBroker
    {
        private readonly string folder;
        private readonly IJsonSerializer serializer;
        private readonly object locker = new object();
        private Timer poller;

        public FolderMessageBroker(string dataFolder, IJsonSerializer serializer)
        {
            this.folder = Path.Combine(dataFolder ?? throw new ArgumentNullException(nameof(dataFolder)), "broker");
            this.serializer = serializer ?? throw new ArgumentNullException(nameof(serializer));
        }

        public string Name { get; set; }

        public event EventHandler<MessageEventArgs> MessageReceived;

        public bool Send(string queue, object message)
        {
            try
            {
                var queueFolder = Directory.CreateDirectory(Path.Combine(this.folder, queue)).FullName;
                var path = Path.Combine(queueFolder, $"{DateTime.UtcNow.Ticks:D19}-{Guid.NewGuid():N}");
                File.WriteAllText(path + ".tmp", this.serializer.Serialize(message));
                File.Move(path + ".tmp", path + ".json");
                return true;
            }
            catch (Exception ex)
            {
                Logger.Warn($"{Name} could not write to {queue}: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Polls the topic's folder about twice a second and hands on its files, oldest first.
        /// </summary>
        public void Subscribe(string topic)
        {
            var topicFolder = Path.Combine(this.folder, topic);
            this.poller = new Timer(state => Receive(topicFolder), null, 0, 500);
        }

        private void Receive(string topicFolder)
        {
            if (!Directory.Exists(topicFolder) || !Monitor.TryEnter(this.locker))
            {
                return;
            }

            try
            {
                foreach (var path in Directory.GetFiles(topicFolder, "*.json").OrderBy(path => Path.GetFileName(path), StringComparer.Ordinal))
                {
                    try
                    {
                        var text = File.ReadAllText(path);
                        File.Delete(path);
                        MessageReceived?.Invoke(this, new MessageEventArgs(this.serializer.Deserialize<object>(text)));
                    }
                    catch (Exception ex)
                    {
                        Logger.Warn($"{Name} could not handle {path}: {ex.Message}");
                    }
                }
            }
            finally
            {
                Monitor.Exit(this.locker);
            }
        }

        public void Dispose()
        {
            this.poller?.Dispose();
        }
    }
}
