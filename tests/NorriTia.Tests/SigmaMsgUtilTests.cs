/*
 * Checks the framing in SigmaMsgUtil. MaskMsg wraps a command and text into a byte frame, and
 * ParseMsg reads it back into entries named "command" and "message", with the message still
 * URL-encoded. Bad frames must give an empty result.
 */
using System.Text;
using System.Web;
using NorriTia.Utils;
using NorriTia.Utils.Tcp;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NorriTia.Tests
{
    public class SigmaMsgUtilTests
    {
        [Fact]
        public void MaskedFrameParsesBackToCommandAndText()
        {
            string text = "{\"name\": \"平板 A&B\", \"port\": 13013}";
            byte[] frame = SigmaMsgUtil.MaskMsg(SigmaMsgCmd.TCP_SetPassword, text);

            var parsed = SigmaMsgUtil.ParseMsg(frame, frame.Length);

            Assert.Equal(SigmaMsgCmd.TCP_SetPassword, (int)parsed["command"]);
            // The text includes CJK characters, "&", quotes and spaces, so decoding it as UTF-8
            // must restore each of them exactly.
            Assert.Equal(text, HttpUtility.UrlDecode((string)parsed["message"], Encoding.UTF8));
            // Every frame must begin with this fixed four-byte marker.
            Assert.Equal(new byte[] { 0x52, 0x43, 0x4D, 0x53 }, new[] { frame[0], frame[1], frame[2], frame[3] });
        }

        [Fact]
        public void WrongMagicEmptyOrShortBufferGivesEmptyResult()
        {
            byte[] frame = SigmaMsgUtil.MaskMsg(SigmaMsgCmd.DeviceInfo, "x");
            byte[] whole = SigmaMsgUtil.MaskMsg(SigmaMsgCmd.DeviceInfo, "xyz");
            // Clearing the first byte breaks the marker, while the rest of the frame stays valid.
            frame[0] = 0x00;

            Assert.Empty(SigmaMsgUtil.ParseMsg(frame, frame.Length));
            Assert.Empty(SigmaMsgUtil.ParseMsg(new byte[0], 0));
            // A length one byte short of the whole frame stands for a partial read. ParseMsg must
            // reject it rather than return a cut-off message.
            Assert.Empty(SigmaMsgUtil.ParseMsg(whole, whole.Length - 1));
        }
    }
}
