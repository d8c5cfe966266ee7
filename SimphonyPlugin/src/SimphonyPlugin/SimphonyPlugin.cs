/*
 * Bridges a byte stream from the POS peer to the host. ProcessData buffers bytes across calls,
 * cuts a frame at each EOT and splits its STX–ETX body on FS; it then either answers a ping or
 * raises OnDataReady for an event and acknowledges it. Every outgoing frame goes through response,
 * which logs a readable copy and raises OnResponse. Nothing is sent while OnResponse has no
 * subscribers, and events are neither delivered nor acknowledged while OnDataReady has none.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using ForwardContracts;

namespace SimphonyPlugin
{

    public class SimphonyPlugin : IPosPlugin2
    {
        /// <summary>
        /// Holds the bytes of the frame in progress and is kept across ProcessData calls, so a
        /// frame may arrive split over several chunks; it is cleared on SOH and after each EOT.
        /// </summary>
        private readonly List<byte> _receivedBytes = new List<byte>();

        public SimphonyPlugin()
        {
        }

        public string GetPluginType()
        {
            return "SimphonyPlugin";
        }

        
        public string GetFullDescription()
        {
            return "Simphony splitter";
        }

        
        /// <summary>
        /// Maps each delimiter byte, as a one-character string, to its name, so traces show e.g.
        /// [STX] instead of an invisible control character.
        /// </summary>
        private readonly Dictionary<string, string> _replaceStrings = new Dictionary<string, string>
        {
            {((char) SimphonyConst.SOH).ToString(), "SOH"},
            {((char) SimphonyConst.STX).ToString(), "STX"},
            {((char) SimphonyConst.ETX).ToString(), "ETX"},
            {((char) SimphonyConst.EOT).ToString(), "EOT"},
            {((char) SimphonyConst.FS).ToString(), "FS"}
        };

        private void response(byte[] data, bool replaceName = false)
        {
            // With replaceName, the bytes before the first STX are replaced by SOH plus
            // PluginName.
            var send = replaceName ? replaceInterfaceName(data) : data;
            if (OnResponse != null)
            {
                Trace.WriteLine(string.Format("SimphonyPlugin: SEND ANSWER TO SIMPHONY : {0}", formattedText(send)));
                OnResponse(this, new ResponseEventArgs(send));
            }
        }

        private string formattedText(byte[] values)
        {
            var result = Encoding.ASCII.GetString(values);

            foreach (var pattern in _replaceStrings)
            {
                result = result.Replace(pattern.Key, string.Format("[{0}]", pattern.Value));
            }

            return result;
        }

        /// <summary>
        /// Acknowledges an event frame by echoing its sequence number id, with status RSP, data
        /// EVENT, error code 0 and OK text.
        /// </summary>
        public void event_response(string id)
        {
            var sp = new SimphonyPacked
            {
                InterfaceName = PluginName,
                SequenceNumber = id,
                StatusByte = SimphonyConst.RSP,
                ApplicationData = SimphonyConst.EVENT,
                ErrorCode = "0",
                ErrorText = SimphonyConst.OK_TEXT
            };
            response(sp.ToPacked());
        }

        protected string PluginName
        {
            get { return "        0EMON INTFC      "; }
        }

        private byte[] replaceInterfaceName(byte[] values)
        {
            using (var stream = new MemoryStream())
            {
                stream.WriteByte(SimphonyConst.SOH);
                var nameData = Encoding.ASCII.GetBytes(PluginName);
                stream.Write(nameData, 0, nameData.Length);

                // Keeps everything from the first STX onward, so the original SOH and name are
                // dropped; if values holds no STX, only SOH and the name are returned.
                var data = values.SkipWhile(o => o != SimphonyConst.STX).ToArray();

                stream.Write(data, 0, data.Length);

                return stream.ToArray();
            }
        }
        
        /// <summary>
        /// Answers a ping with four fixed frames in a fixed order, each passed through response
        /// with its name replaced by PluginName.
        /// </summary>
        public void ping_response()
        {
            var pingReplyFrame = new byte[] { 0x01, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x30, 0x45, 0x4d, 0x4f, 0x4e, 0x20, 0x49, 0x4e, 0x54, 0x46, 0x43, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x02, 0x1c, 0x52, 0x1c, 0x50, 0x49, 0x4e, 0x47, 0x1c, 0x30, 0x1c, 0x4f, 0x4b, 0x03, 0x04 };
            var restartFrame = new byte[] { 0x01, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x30, 0x45, 0x4d, 0x4f, 0x4e, 0x20, 0x49, 0x4e, 0x54, 0x46, 0x43, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x02, 0x1c, 0x4d,  0x1C, 0x52,  0x45, 0x53,  0x54, 0x41, 0x52,  0x54, 0x03, 0x04 };

            var enableFrame = new byte[] { 0x01, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x30, 0x45, 0x4d, 0x4f, 0x4e, 0x20, 0x49, 0x4e, 0x54, 0x46, 0x43, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x02, 0x30, 0x32,  0x1c, 0x4D, 0x1c, 0x45, 0x4E, 0x41, 0x42, 0x4C, 0x45, 0x03, 0x04 };
            var startAllFrame = new byte[] { 0x01, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x30, 0x45, 0x4d, 0x4f, 0x4e, 0x20, 0x49, 0x4e, 0x54, 0x46, 0x43, 0x20, 0x20, 0x20, 0x20, 0x20, 0x20, 0x02, 0x30, 0x31,  0x1C, 0x4D, 0x1C,  0x53, 0x45, 0x54, 0x1c, 0x31, 0x1c, 0x34, 0x1C, 0x53, 0x1C, 0x30, 0x1C, 0x20, 0x42,  0x20, 0x1C, 0x41, 0x4C, 0x4C, 0x03, 0x04 };

            Trace.WriteLine("SimphonyPlugin::SEND PING RESPONCE");
            response(pingReplyFrame, true);
            Trace.WriteLine("SimphonyPlugin::SEND RESTART");
            response(restartFrame, true);
            Trace.WriteLine("SimphonyPlugin::SEND ENABLE");
            response(enableFrame, true);
            Trace.WriteLine("SimphonyPlugin::SEND STARTALL");
            response(startAllFrame, true);
            
        }

        public void ProcessData(byte[] data, PluginAdditionalInfo info)
        {
            foreach (var b in data)
            {
                // SOH starts a new frame and discards any unterminated partial frame before it.
                if (b == SimphonyConst.SOH)
                {
                    _receivedBytes.Clear();
                }

                _receivedBytes.Add(b);

                if (b != SimphonyConst.EOT)
                {
                    continue;
                }

                var processData = new List<byte>();
                var readToData = false;

                // Collects only the bytes between STX and ETX, excluding both markers, so the
                // leading name and the trailing EOT drop out.
                foreach (var item in _receivedBytes)
                {
                    if (item == SimphonyConst.STX)
                    {
                        readToData = true;
                    }
                    else if (item == SimphonyConst.ETX)
                    {
                        readToData = false;
                    }
                    else if (readToData)
                    {
                        processData.Add(item);
                    }
                }

                // Zero bytes are removed before decoding, so they never appear in any field.
                processData = processData.Where(o => o != 0).ToList();
                _receivedBytes.Clear();

                Trace.WriteLine(string.Format("SimphonyPlugin: SIMPHONY EVENT: {0}", formattedText(processData.ToArray())));

                var received = Encoding.ASCII.GetString(processData.ToArray());
                // Fields follow the SimphonyPacked layout: [0] is the sequence number, [1] the
                // status byte and [2] the application data that names the function.
                var parameters = received.Split((char)SimphonyConst.FS);

                // Frames with fewer than three fields carry no function name and are ignored.
                if (parameters.Length <= 2)
                {
                    continue;
                }

                if (parameters[2] == SimphonyConst.PING_FUN)
                {
                    ping_response();
                    continue;
                }

                // Event frames need at least 12 fields; [5] becomes the first DataReadyEventArgs
                // value and [11] the text, which gets a trailing newline if it lacks one.
                if (parameters.Length > 11 && parameters[2] == SimphonyConst.EVENT && OnDataReady != null)
                {
                    var chk = parameters[5];
                    received = parameters[11];

                    if (!received.EndsWith(Environment.NewLine))
                    {
                        received += Environment.NewLine;
                    }

                    OnDataReady(this, new DataReadyEventArgs(chk, received));

                    // The acknowledgement is sent only after the OnDataReady handlers return, and
                    // it reuses the incoming sequence number.
                    event_response(parameters[0]);
                }
            }
        }

        public event EventHandler<DataReadyEventArgs> OnDataReady;
        public event EventHandler<ResponseEventArgs> OnResponse;
        public event EventHandler<PosErrorEventArgs> OnPosError;
    }
}
