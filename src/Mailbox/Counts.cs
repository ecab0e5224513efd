/*
 * Plain containers for a category's message totals: sent count plus received totals split into
 * all, unread, read and deleted, each read from a key of the same name.
 */
using static JsonSerializable;

namespace Mailbox
{
    public sealed class Counts : ISerializable
    {
        public int sent;
        public ReceivedCounts received;

        public void Serialize(IStreamSerializer s)
        {
            s.Serialize("sent", ref sent);
            s.Serialize<ReceivedCounts>("received", ref received);
        }
    }

    public sealed class ReceivedCounts : ISerializable
    {
        public int all;
        public int unread;
        public int read;
        public int deleted;

        public void Serialize(IStreamSerializer s)
        {
            s.Serialize("all", ref all);
            s.Serialize("unread", ref unread);
            s.Serialize("read", ref read);
            s.Serialize("deleted", ref deleted);
        }
    }
}
