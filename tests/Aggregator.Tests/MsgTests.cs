/*
 * Round-trips one message through its text form. A SETUP message is filled with a value holding
 * pipe, angle brackets, comma, backslash and CR LF, plus a boolean, a null nullable, a date with
 * milliseconds, a GUID and a union of two SERVER messages. It is turned to text, parsed back and
 * checked field by field.
 */
using System;
using System.Linq;
using DRAREREX.Misc;
using Xunit;

namespace Aggregator.Tests
{
    public class MsgTests
    {
        [Fact]
        public void TextForm_ReadsBackTheSameMessage()
        {
            Msg msg = new Msg("POS_AGGREGATOR", "7", "SETUP");
            msg.SetParam("name", "a|b<c>,d\\e\r\nf");
            msg.SetParam("active", true);
            msg.SetParam<int?>("count", null);
            msg.SetParam("when", new DateTime(2024, 5, 6, 7, 8, 9, 10));
            Guid guid = Guid.NewGuid();
            msg.SetParam("guid", guid);
            Msg server = new Msg("SERVER", "0", "SETUP");
            server.SetParam("connectionstring", "Provider=SQLOLEDB.1;Data Source=x;Password=p|<>");
            server.SetParam("active", false);
            msg.SetUnion("SERVER", new[] { server, new Msg("SERVER", "1", "SETUP") });

            string text = msg.ToString();
            Msg back = new Msg(text);

            // The name value holds CR LF, yet the text must stay on one line, so the line break
            // has to be encoded and not written raw.
            Assert.DoesNotContain("\n", text);
            // Writing the parsed message out again must give identical text, which shows that
            // parsing keeps everything the writer emits.
            Assert.Equal(text, back.ToString());
            Assert.Equal(new[] { "POS_AGGREGATOR", "7", "SETUP" }, new[] { back.SourceType, back.SourceId, back.Action });
            Assert.Equal("a|b<c>,d\\e\r\nf", back.GetParam("name"));
            // A boolean is stored as a digit: true reads back as "1" here, and false comes back as
            // 0 through GetParamAsInt32 below.
            Assert.Equal("1", back.GetParam("active"));
            Assert.True(back.GetParamAsBool("active"));
            Assert.True(back.ContainsParam("count"));
            // A null value keeps the parameter present but reads back as an empty string.
            Assert.Equal("", back.GetParam("count"));
            Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9, 10), back.GetParamAsDate("when"));
            Assert.Equal(guid, back.GetParamAsGuid("guid"));
            var servers = back.GetUnion("SERVER").ToList();
            Assert.Equal(2, servers.Count);
            Assert.Equal("Provider=SQLOLEDB.1;Data Source=x;Password=p|<>", servers[0].GetParam("connectionstring"));
            Assert.Equal(0, servers[0].GetParamAsInt32("active"));
        }
    }
}
