/*
 * Tests EspaAlertNursesConnector's link layer against Line, an in-memory connector. Line records
 * every byte the connector Puts and lets the test push bytes in as if they came from the host.
 * Client, built by Line with a reference back to it, collects each decoded AlertNursesData. Each
 * test starts the line, feeds polls, selections and frames made by Frame, and reads the answers
 * back byte by byte with a timeout. The last tests check that Stop and Dispose end the link layer.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AlertNursesContract;
using AlertNursesContract.Data;
using AlertNursesContract.Data.Interface;
using DRAREREX.Misc;
using Espa;
using Xunit;

namespace NurseCall.Tests
{
    /// <summary>The host's side: an ESPA line in memory and a client that keeps what it gets.</summary>
    internal class Line : IAlertNursesConnector
    {
        /// <summary>
        /// Bytes the connector Puts, kept in send order for Answer to take one by one.
        /// </summary>
        public readonly BlockingCollection<byte> Sent = new BlockingCollection<byte>();
        public readonly Client Client;
        public Line() { Client = new Client(this); }

        public bool IsEmpty { get { return true; } }
        public bool IsConnected { get; private set; }
        public int CommandInterval { get; set; }
        public void Put(byte[] command) { foreach (byte b in command) Sent.Add(b); }
        /// <summary>
        /// IsConnected is set before OnStarted is raised, so handlers already see the line as
        /// connected.
        /// </summary>
        public void Start() { IsConnected = true; OnStarted?.Invoke(this, EventArgs.Empty); }
        public void Stop() { IsConnected = false; OnStopped?.Invoke(this, EventArgs.Empty); }
        public void Dispose() { }
        public event ContainingEventHandler<object> OnDataReceived;
        public event ContainingEventHandler<Exception> OnError;
        public event EventHandler OnStarted;
        public event EventHandler OnStopped;
        public event EventHandler OnInit;

        /// <summary>
        /// Raises OnDataReceived with the byte array as the event's object, as if those bytes had
        /// come in from the host.
        /// </summary>
        public void Feed(params byte[] data) { OnDataReceived?.Invoke(this, new ContainingEventArgs<object>(data)); }
        public void Feed(string text) { Feed(Encoding.ASCII.GetBytes(text)); }

        /// <summary>The next count bytes the station sent, or fewer when it stops answering.</summary>
        public byte[] Answer(int count, int timeoutMs = 5000)
        {
            var answer = new List<byte>();
            // TryTake waits up to timeoutMs for each byte, so a silent station ends the loop and
            // returns what came. The whole call can wait up to count times the timeout.
            byte b;
            while (answer.Count < count && Sent.TryTake(out b, timeoutMs)) answer.Add(b);
            return answer.ToArray();
        }
    }

    internal class Client : IAlertNursesClient
    {
        public readonly BlockingCollection<AlertNursesData> Received = new BlockingCollection<AlertNursesData>();
        public Client(IAlertNursesConnector connector) { Connector = connector; }
        public int ControlStation { get { return 1; } }
        public int PoolStation { get { return 2; } }
        public IAlertNursesConnector Connector { get; private set; }
        public void OnObtainData(IAlertNursesCommand data) { Received.Add((AlertNursesData)data); }
        public void OnError(Exception error) { }
    }

    public class EspaConnectorTests
    {
        const byte SOH = 1, STX = 2, ETX = 3, EOT = 4, ENQ = 5, ACK = 6, NAK = 0x15, RS = 0x1E, US = 0x1F;
        /// <summary>
        /// Poll addresses station 2, the Client's PoolStation; Selection sends 1 and then 2, each
        /// followed by ENQ.
        /// </summary>
        const string Poll = "2\u0005", Selection = "1\u00052\u0005";

        /// <summary>SOH header STX n US text {RS n US text} ETX BCC, BCC = XOR after SOH up to ETX.</summary>
        static byte[] Frame(string header, params string[] records)
        {
            var body = new List<byte>(Encoding.ASCII.GetBytes(header)) { STX };
            for (int i = 0; i < records.Length; i++)
            {
                if (i > 0) body.Add(RS);
                // Records are numbered from 1 in ASCII decimal, which the tests read back as
                // identifiers 1, 2, 3.
                body.AddRange(Encoding.ASCII.GetBytes((i + 1).ToString()));
                body.Add(US);
                body.AddRange(Encoding.ASCII.GetBytes(records[i]));
            }
            body.Add(ETX);
            // BCC is taken before SOH is inserted, so it covers the header through ETX. For header
            // "1" and record "1234", the XOR of the hex bytes 31 02 31 1F 31 32 33 34 03 is 1A.
            body.Add(body.Aggregate((byte)0, (bcc, b) => (byte)(bcc ^ b)));
            body.Insert(0, SOH);
            return body.ToArray();
        }

        [Fact]
        public void LinkLayer_AnswersPollsSelectionsAndData()
        {
            var line = new Line();
            using (new EspaAlertNursesConnector(line.Client))
            {
                line.Start();
                // Right after Start the station sends EOT, before any input.
                Assert.Equal(new[] { EOT }, line.Answer(1));
                line.Feed(Frame("1", "1234"));
                // A frame with no selection before it is answered with the bytes 3 and NAK.
                Assert.Equal(new byte[] { 3, NAK }, line.Answer(2));
                line.Feed(Poll);
                Assert.Equal(new[] { EOT }, line.Answer(1));
                line.Feed("3\u0005" + Poll); // a poll of another station first
                Assert.Equal(new[] { EOT }, line.Answer(1));
                line.Feed(Selection);
                // The selection is acknowledged, and the frame that follows is accepted with ACK.
                Assert.Equal(new[] { ACK }, line.Answer(1));
                line.Feed(Frame("1", "1234"));
                Assert.Equal(new[] { ACK }, line.Answer(1));
                line.Feed(Selection);
                // Selecting again before any EOT gets the bytes 2 and NAK.
                Assert.Equal(new byte[] { 2, NAK }, line.Answer(2));
                line.Feed(EOT);
                line.Feed(Frame("1", "1234"));
                // After the host's EOT, a frame is refused again, as at the start.
                Assert.Equal(new byte[] { 3, NAK }, line.Answer(2));
                line.Stop();
            }
        }

        [Fact]
        public void DataFrames_ReachTheClientWithRecordsInOrder()
        {
            var line = new Line();
            using (new EspaAlertNursesConnector(line.Client))
            {
                line.Start();
                line.Feed(Selection);
                // The EOT sent on Start and the ACK for the selection come back in that order.
                Assert.Equal(new[] { EOT, ACK }, line.Answer(2));
                line.Feed(Frame("1", "1234", "Room 12 bed 1", "2"));
                byte[] second = Frame("1", "5678", "Room 14 bed 2", "1");
                // The second frame arrives in two pieces split after 9 bytes, so the parser must
                // join data across OnDataReceived calls.
                line.Feed(second.Take(9).ToArray());
                line.Feed(second.Skip(9).ToArray());
                Assert.Equal(new[] { ACK, ACK }, line.Answer(2));

                foreach (var expected in new[] { new[] { "1234", "Room 12 bed 1", "2" }, new[] { "5678", "Room 14 bed 2", "1" } })
                {
                    AlertNursesData data;
                    Assert.True(line.Client.Received.TryTake(out data, 5000));
                    Assert.Equal(1, data.Header);
                    // Identifiers are the record numbers Frame writes, and the values keep their
                    // order.
                    Assert.Equal(new[] { 1, 2, 3 }, data.AlertNursesRecords.Select(r => r.Identifier));
                    Assert.Equal(expected, data.AlertNursesRecords.Select(r => r.Value));
                }
                line.Stop();
            }
        }

        [Fact]
        public void NulByte_DoesNotEndTheLinkLayer()
        {
            var line = new Line();
            using (new EspaAlertNursesConnector(line.Client))
            {
                line.Start();
                Assert.Equal(new[] { EOT }, line.Answer(1));
                // A lone zero byte is fed before the poll, which must still get its EOT.
                line.Feed(0);
                line.Feed(Poll);
                Assert.Equal(new[] { EOT }, line.Answer(1));
                line.Stop();
            }
        }

        [Theory]
        [InlineData("\x01" + "1\x02" + "1\x1F" + "Room")] // inside a record
        [InlineData("\x01" + "1")]                           // inside the header number
        public void StopWhileAFrameIsHalfReceived_Returns(string halfFrame)
        {
            var line = new Line();
            var espa = new EspaAlertNursesConnector(line.Client);
            line.Start();
            line.Feed(Selection);
            Assert.Equal(new[] { EOT, ACK }, line.Answer(2));
            line.Feed(halfFrame);
            Thread.Sleep(300); // the parser waits inside the frame now
            // Stop runs on another task, so a hang shows up as a failed five-second Wait instead
            // of blocking the test run.
            Assert.True(Task.Run(() => line.Stop()).Wait(5000), "Stop hangs");
            espa.Dispose();
        }

        [Fact]
        public void Dispose_StopsTheLinkLayer()
        {
            var line = new Line();
            var espa = new EspaAlertNursesConnector(line.Client);
            line.Start();
            Assert.Equal(new[] { EOT }, line.Answer(1));
            espa.Dispose();
            line.Feed(Selection);
            line.Feed(Frame("1", "1234"));
            // After Dispose, no answer comes to the selection or the frame within half a second.
            Assert.Empty(line.Answer(1, 500));
        }
    }
}
