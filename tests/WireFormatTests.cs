/*
 * Checks the byte frames the library builds and the replies it decodes, using only byte arrays.
 * Framed builds the expected frames, which are compared with PacketGenerator output, and canned
 * replies are fed to ReplyProcessor and Utilities.
 */
using System;
using Jalsavex.IDBlue;
using Jalsavex.IDBlue.Lowlevel;
using Jalsavex.IDBlue.Common.Commands.Responses;
using Xunit;

namespace Tests
{
    /// <summary>Frames the library builds and the replies it parses (no reader needed).</summary>
    public class WireFormatTests
    {
        static byte[] Framed(params byte[] body)
        {
            byte[] frame = new byte[body.Length + 1];
            body.CopyTo(frame, 0);
            // The new array is zero-filled, so the last byte becomes the XOR of every body byte;
            // for 0x20, 0, 1, 0x02 it is 0x23.
            foreach (byte b in body) frame[body.Length] ^= b;
            return frame;
        }

        [Fact]
        public void Frames_carry_length_reversed_tag_id_and_xor_checksum()
        {
            // With two zero bytes, the checksum equals the tag: 0x2F ^ 0 ^ 0 = 0x2F.
            Assert.Equal(new byte[] { 0x2F, 0, 0, 0x2F }, PacketGenerator.SimpleCommand(Definitions.CMD.GET_SESSION_CONFIG));

            // The eight id bytes appear in reverse order, followed by block 5; the 9 equals those
            // eight bytes plus the block byte.
            Assert.Equal(Framed(0x19, 0, 9, 8, 7, 6, 5, 4, 3, 2, 1, 5),
                PacketGenerator.LockBlock(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, 5));
            Assert.Equal(Framed(0x20, 0, 1, 0x02), PacketGenerator.SetProtocol(RFIDProtocol.TAGIT));
        }

        [Fact]
        public void Config_reply_sets_timeouts_protocol_and_buzzer()
        {
            // The 0x02 here is the code that SetProtocol sends for TAGIT.
            byte[] reply = { 0x2F, 0, 7, 30, 2, 1, 1, 0x02, 0, 10, 0 };
            var conf = ((ConfigurationResponse)ReplyProcessor.GetConfig(Definitions.CMD.GET_SESSION_CONFIG, reply)).conf;
            Assert.Equal(30, conf.DevTimeout);
            Assert.Equal(2, conf.OpTimeout);
            Assert.Equal(RFIDProtocol.TAGIT, conf.Protocol);
            Assert.False(conf.BuzzerEnabled);
            Assert.Equal(10, conf.BTTimeout);
        }

        [Fact]
        public void Status_and_time_replies_are_decoded()
        {
            var status = ((StatusResponse)ReplyProcessor.GetStatus(new byte[] { 0x23, 0, 5, 90, 3, 1, 2, 7, 0 })).idStatus;
            Assert.Equal(new Version(1, 2, 7), status.FirmwareVersion);

            var time = (DateTimeResponse)ReplyProcessor.GetTime(new byte[] { 0x29, 0, 6, 26, 12, 13, 15, 30, 5, 0 });
            Assert.Equal(new DateTime(2026, 12, 13, 15, 30, 5), time.dt);
            // Month 13 and day 40 cannot form a date, so the reply decodes to DateTime.MinValue
            // instead of throwing.
            var bad = (DateTimeResponse)ReplyProcessor.GetTime(new byte[] { 0x29, 0, 6, 26, 13, 40, 15, 30, 5, 0 });
            Assert.Equal(DateTime.MinValue, bad.dt);
        }

        [Fact]
        public void Hex_strings_convert_both_ways()
        {
            // Three digits give two bytes, padded with a leading zero; the 0x prefix and lowercase
            // are accepted, and output is uppercase.
            Assert.Equal(new byte[] { 0x0A, 0xBC }, Utilities.GetHexBytes("0xabc"));
            Assert.Equal("0ABC", Utilities.ConvertByteIdToString(Utilities.GetHexBytes("0ABC")));
            Assert.Throws<FormatException>(() => Utilities.GetHexBytes("0G"));
        }
    }
}
