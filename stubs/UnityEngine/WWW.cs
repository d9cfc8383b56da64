// Stand-in for Unity's WWW, for its URL escaping only: spaces become '+', letters, digits and
// "-_.*" stay, every other UTF-8 byte becomes %xx. UnEscapeURL reverses it.
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Escapes byte by byte over UTF-8, so é becomes two %xx pairs, which UnEscapeURL gathers as
    /// bytes and joins again.
    /// </summary>
    public static class WWW
    {
        public static string EscapeURL(string text)
        {
            var escaped = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(text))
            {
                char c = (char)b;
                if (c == ' ') escaped.Append('+');
                else if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || "-_.*".IndexOf(c) >= 0) escaped.Append(c);
                else escaped.Append('%').Append(b.ToString("x2"));
            }
            return escaped.ToString();
        }

        public static string UnEscapeURL(string text)
        {
            var bytes = new System.Collections.Generic.List<byte>();
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '+') bytes.Add((byte)' ');
                else if (c == '%' && i + 2 < text.Length)
                {
                    bytes.Add(System.Convert.ToByte(text.Substring(i + 1, 2), 16));
                    i += 2;
                }
                else bytes.AddRange(Encoding.UTF8.GetBytes(c.ToString()));
            }
            return Encoding.UTF8.GetString(bytes.ToArray());
        }
    }
}
