/*
 * Tests the touch client's parts. RawBlob's checks on each raw sample and its per-touch queue are
 * covered, along with the cutting of the NUL-ended socket text into XML messages and
 * MTSocketServer's reading of the version reply and the strings it sends. MTSocketClient and
 * MTSocketServer keep their state in static fields such as dataStr, protocolFormat, appExePath and
 * appProcessId, so each test sets the fields it depends on before the call.
 */
using System.Collections.Generic;
using System.Xml;
using RALNOLIO.Multitouch.Client;
using Xunit;

namespace RALNOLIO.Multitouch.Tests
{
    public class ClientTests
    {
        /// <summary>
        /// Each row is action, then the previous action. A down is accepted only after an up, and a
        /// move or up only after a down or a move. The unknown previous action 7 refuses even a
        /// down.
        /// </summary>
        [Theory]
        [InlineData(RawBlob.TouchDown, RawBlob.TouchUp, true)]
        [InlineData(RawBlob.TouchMove, RawBlob.TouchUp, false)]
        [InlineData(RawBlob.TouchUp, RawBlob.TouchUp, false)]
        [InlineData(RawBlob.TouchDown, RawBlob.TouchDown, false)]
        [InlineData(RawBlob.TouchMove, RawBlob.TouchDown, true)]
        [InlineData(RawBlob.TouchUp, RawBlob.TouchDown, true)]
        [InlineData(RawBlob.TouchDown, RawBlob.TouchMove, false)]
        [InlineData(RawBlob.TouchMove, RawBlob.TouchMove, true)]
        [InlineData(RawBlob.TouchUp, RawBlob.TouchMove, true)]
        [InlineData(RawBlob.TouchDown, 7, false)]
        public void CheckInputBlob_AcceptsOnlyLegalTransitions(int action, int lastAction, bool accepted)
        {
            Assert.Equal(accepted, RawBlob.CheckInputBlob(0, 0, action, lastAction));
        }

        [Fact]
        public void CheckIsMoving_DropsOnlyMovesShorterThanTheThreshold()
        {
            int threshold = TouchOptions.MoveDistThreshold;
            // With the threshold of 2, a 1-pixel move on x is dropped and a 2-pixel move on y
            // counts. A down or an up passes without moving at all.
            Assert.False(RawBlob.CheckIsMoving(10, 10, 10 + threshold - 1, 10, RawBlob.TouchMove));
            Assert.True(RawBlob.CheckIsMoving(10, 10, 10, 10 + threshold, RawBlob.TouchMove));
            Assert.True(RawBlob.CheckIsMoving(10, 10, 10, 10, RawBlob.TouchDown));
            Assert.True(RawBlob.CheckIsMoving(10, 10, 10, 10, RawBlob.TouchUp));
        }

        [Fact]
        public void RawBlobQueue_MergesConsecutiveMovesAndShiftsInOrder()
        {
            // A down at 1,1, moves to 10,10 and 12,10, then an up at 12,11. The two moves in a row
            // merge into the later one, so three samples shift out.
            var blob = new RawBlob();
            Queue(blob, RawBlob.TouchDown, 1, 1);
            Queue(blob, RawBlob.TouchMove, 10, 10);
            Queue(blob, RawBlob.TouchMove, 12, 10);
            Queue(blob, RawBlob.TouchUp, 12, 11);
            Assert.Equal(RawBlob.TouchUp, blob.lastAction);

            var shifted = new List<string>();
            RawBlobStruct? next;
            while ((next = blob.ShiftRawTouch()) != null)
            {
                shifted.Add(next.Value.action + ":" + next.Value.x + "," + next.Value.y);
                // Shifting copies the sample into the blob's own fields.
                Assert.Equal(next.Value.x, blob.x);
                Assert.Equal(next.Value.action, blob.action);
            }

            // Actions print as numbers, so this also pins TouchDown, TouchMove and TouchUp to 0, 1
            // and 2.
            Assert.Equal(new[] { "0:1,1", "1:12,10", "2:12,11" }, shifted);
            // An empty queue leaves the body as the last shifted sample.
            Assert.Equal(11, blob.y);
        }

        static void Queue(RawBlob blob, int action, int x, int y)
        {
            var sample = new RawBlobStruct { action = action, x = x, y = y, w = 20, h = 20 };
            blob.QueueRawTouch(ref sample);
        }

        [Fact]
        public void ParseDataCallback_HandsOnEachCompleteMessageAndSkipsBadOnes()
        {
            var parsed = new List<string>();
            // collect reads the static MTSocketClient.xml, so ParseDataCallback must load each
            // message there before it calls back.
            ZeroParamHandler collect = () => parsed.Add(MTSocketClient.xml.DocumentElement.GetAttribute("name"));

            // An empty message, a NUL right at the front, is dropped like a bad one.
            MTSocketClient.dataStr = "\0<invoke name=\"a\"/>\0<invoke name=<\0\0<invoke name=\"b\"/>\0<invoke na";
            MTSocketClient.ParseDataCallback(collect);
            Assert.Equal(new[] { "a", "b" }, parsed);
            // Text after the last NUL stays in dataStr.
            Assert.Equal("<invoke na", MTSocketClient.dataStr);

            // The rest of a split message arrives with the next read.
            MTSocketClient.dataStr += "me=\"c\"/>\0";
            MTSocketClient.ParseDataCallback(collect);
            Assert.Equal(new[] { "a", "b", "c" }, parsed);
            // Nothing follows the last NUL, so dataStr ends up empty.
            Assert.Equal("", MTSocketClient.dataStr);
        }

        [Fact]
        public void ParserXml2ServerInfor_PassesOverNodesWithoutAttributesAndFallsBackWithoutArguments()
        {
            var xml = new XmlDocument();
            // The declaration and the comment come before invoke. invoke carries no arguments, so
            // the preset Format1 falls back to Format0.
            xml.LoadXml("<?xml version=\"1.0\"?><!-- server --><invoke name=\"version\"/>");
            MTSocketServer.protocolFormat = SocketProtocolFormat.Format1;

            MTSocketServer.ParserXml2ServerInfor(xml);

            Assert.Equal(SocketProtocolFormat.Format0, MTSocketServer.protocolFormat);
        }

        [Fact]
        public void GetMoveThresholdString_SendsAZeroThreshold()
        {
            // The threshold is sent as 0 and ends in a NUL like every message on the stream.
            Assert.Equal("<invoke name=\"send_threshold\" returntype=\"xml\"><arguments><object>" +
                "<property id=\"move_threshold\"><number>0</number></property></object></arguments></invoke>\0",
                MTSocketServer.GetMoveThresholdString());
        }

        [Fact]
        public void GetRequestString_IdentifiesTheAppOnlyUnderFormat0x0102()
        {
            MTSocketClient.appExePath = "C:\\apps\\table.exe";
            MTSocketClient.appProcessId = 4242;

            MTSocketServer.protocolFormat = SocketProtocolFormat.Format0x0102;
            string request = MTSocketServer.GetRequestString();
            Assert.EndsWith("\0", request);
            var xml = new XmlDocument();
            xml.LoadXml(request.TrimEnd('\0'));
            Assert.Equal("send_request", xml.DocumentElement.GetAttribute("name"));
            // 258 is 0x0102, the number of the format set above.
            Assert.Equal("258", Property(xml, "version"));
            Assert.Equal(TouchOptions.Request.ToString(), Property(xml, "type"));
            // This also pins the default request type to 1.
            Assert.Equal("1", Property(xml, "type"));
            Assert.Equal("C:\\apps\\table.exe", Property(xml, "app_name"));
            Assert.Equal("4242", Property(xml, "process_id"));

            MTSocketServer.protocolFormat = SocketProtocolFormat.Format1;
            // Under Format1 no request is built.
            Assert.Equal("", MTSocketServer.GetRequestString());
        }

        static string Property(XmlDocument xml, string id)
        {
            // Returns the text of the property with the given id under invoke's argument object.
            return xml.SelectSingleNode("/invoke/arguments/object/property[@id='" + id + "']").InnerText;
        }
    }
}
