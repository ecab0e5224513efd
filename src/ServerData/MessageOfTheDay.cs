/*
 * A message-of-the-day record read from the stream: title, body text, a priority (default 0), and
 * foreground and background image references.
 */
using static JsonSerializable;

namespace ServerData
{
    public class MessageOfTheDay : ISerializable
    {
        public string title;
        public string text;
        public int priority = 0;
        public ImageRef image;
        public ImageRef bg_image;

        public void Serialize(IStreamSerializer s)
        {
            s.Serialize("title", ref title);
            s.Serialize("text", ref text);
            s.Serialize("priority", ref priority);
            s.Serialize("image", ref image);
            s.Serialize("bg_image", ref bg_image);
        }

    }
}
