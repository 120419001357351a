using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Makaretu.Dns
{
    /// <summary>
    /// Raises received queries and answers, and packs outgoing queries.
    /// </summary>
    public abstract class MulticastServiceBase
    {
        /// <summary>
        /// The largest mDNS message, less the IP and UDP headers (RFC 6762 section 17).
        /// </summary>
        protected const int MaxPacketSize = 9000 - 48;

        public event EventHandler<MessageEventArgs> QueryReceived;

        public event EventHandler<MessageEventArgs> AnswerReceived;

        public abstract void Start();

        public abstract void Stop();

        protected abstract Task SendAsync(byte[] message);

        public void SendQuery(Message msg)
        {
            SendAsync(msg.ToByteArray());
        }

        /// <summary>
        /// The questions with as many known answers as fit; the rest of the known answers follow in
        /// further messages. Every message but the last has TC set (RFC 6762 section 7.2).
        /// </summary>
        public IEnumerable<Message> PrepareMessagesToSend(List<Question> questions, List<ResourceRecord> knownAnswers)
        {
            var messages = new List<Message>();
            var msg = new Message();
            msg.Questions.AddRange(questions);
            foreach (var answer in knownAnswers)
            {
                msg.Answers.Add(answer);
                if (msg.Length() > MaxPacketSize && msg.Answers.Count > 1)
                {
                    msg.Answers.RemoveAt(msg.Answers.Count - 1);
                    msg.TC = true;
                    messages.Add(msg);
                    msg = new Message();
                    msg.Answers.Add(answer);
                }
            }
            messages.Add(msg);
            return messages;
        }

        protected void OnMessageReceived(UdpReceiveResult result, Message msg)
        {
            if (msg == null)
                return;

            var e = new MessageEventArgs { Message = msg, RemoteEndPoint = result.RemoteEndPoint };
            if (msg.IsQuery && msg.Questions.Count > 0)
                QueryReceived?.Invoke(this, e);
            else if (msg.IsResponse && msg.Answers.Count > 0)
                AnswerReceived?.Invoke(this, e);
        }
    }
}
