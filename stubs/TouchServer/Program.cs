// Stand-in for the touch server: a device's server that can't be had here. It speaks the touch
// protocol of RALNOLIO.Multitouch's client on the loopback address and replays a touch script.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using RALNOLIO.Multitouch;

namespace RALNOLIO.Multitouch.Stubs
{
    /// <summary>
    /// One line of the script: touch id goes down at frame start at (x0, y0), moves in a straight
    /// line and goes up at frame end at (x1, y1).
    /// </summary>
    class Stroke
    {
        public int Id, Start, End, X0, Y0, X1, Y1, Size;

        public static Stroke Parse(string line)
        {
            int[] v = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => int.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            if (v.Length != 7 && v.Length != 8)
                throw new FormatException("a stroke is: id start end x0 y0 x1 y1 [size]: " + line);
            return new Stroke { Id = v[0], Start = v[1], End = v[2], X0 = v[3], Y0 = v[4], X1 = v[5], Y1 = v[6], Size = v.Length == 8 ? v[7] : 20 };
        }

        /// <summary>
        /// The touch in the given frame as id, action (0 down, 1 move, 2 up), x, y, width, height;
        /// null when the stroke isn't on the screen then.
        /// </summary>
        public int[] At(int frame)
        {
            if (frame < Start || frame > End)
                return null;
            int action = frame == Start ? 0 : frame == End ? 2 : 1;
            double t = End == Start ? 1 : (double)(frame - Start) / (End - Start);
            return new[] { Id, action, (int)Math.Round(X0 + (X1 - X0) * t), (int)Math.Round(Y0 + (Y1 - Y0) * t), Size, Size };
        }
    }

    static class Program
    {
        const int FrameMilliseconds = 20;

        static int Main(string[] args)
        {
            if (args.Length < 1 || args.Length > 2)
            {
                Console.Error.WriteLine("usage: TouchServer.exe SCRIPT [PORT]");
                return 2;
            }
            List<Stroke> script = File.ReadAllLines(args[0])
                .Select(l => l.Trim())
                .Where(l => l.Length > 0 && !l.StartsWith("#"))
                .Select(Stroke.Parse).ToList();
            int port = args.Length > 1 ? int.Parse(args[1]) : TouchOptions.Port;

            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("touch server stand-in on 127.0.0.1:" + port + ", " + script.Count + " strokes");
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    Console.WriteLine("client connected");
                    try
                    {
                        Serve(client.GetStream(), script);
                    }
                    catch (IOException e)
                    {
                        Console.WriteLine("client gone: " + e.Message);
                    }
                }
            }
        }

        static void Serve(NetworkStream stream, List<Stroke> script)
        {
            Console.WriteLine("received: " + ReadMessage(stream));
            Send(stream, "<invoke name=\"version\" returntype=\"xml\"><arguments>" +
                "<number>1</number><number>9</number><number>0</number><number>0</number>" +
                "<string>20260801</string></arguments></invoke>");
            Console.WriteLine("received: " + ReadMessage(stream));

            // The script replays while the client stays, one frame every 20 ms, frames without a
            // touch included, so the client never takes its touches for stale.
            int length = script.Count == 0 ? 1 : script.Max(s => s.End) + 1;
            for (int frame = 0; ; frame++)
            {
                var touches = new StringBuilder();
                int count = 0;
                foreach (Stroke stroke in script)
                {
                    int[] touch = stroke.At(frame % length);
                    if (touch == null)
                        continue;
                    touches.Append("<property id=\"touch\"><array>");
                    foreach (int value in touch)
                        touches.Append("<number>").Append(value).Append("</number>");
                    touches.Append("</array></property>");
                    count++;
                }
                Send(stream, "<invoke name=\"frame\" returntype=\"xml\"><arguments><number>" + frame +
                    "</number><number>" + count + "</number><object>" + touches + "</object></arguments></invoke>");
                Thread.Sleep(FrameMilliseconds);
            }
        }

        /// <summary>
        /// Reads one message up to its closing NUL.
        /// </summary>
        static string ReadMessage(NetworkStream stream)
        {
            var message = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) > 0)
                message.Append((char)b);
            if (b < 0)
                throw new IOException("closed before the message ended");
            return message.ToString();
        }

        static void Send(NetworkStream stream, string message)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(message + '\0');
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
