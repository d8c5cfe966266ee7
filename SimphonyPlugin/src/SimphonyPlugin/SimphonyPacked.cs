/*
 * Serialises one outgoing frame: ToPacked writes SOH, the interface name and STX, then the
 * sequence number, status byte, application data, error code and error text separated by FS, and
 * ends with ETX and EOT.
 */
using System.IO;
using System.Text;

namespace SimphonyPlugin
{
    class SimphonyPacked
    {
        /// <summary>
        /// Each string field is ASCII-encoded, so characters outside ASCII become '?', and a field
        /// set to null makes ToPacked throw.
        /// </summary>
        public string InterfaceName = string.Empty;
        public string SequenceNumber = string.Empty;
        public byte StatusByte;
        public string ApplicationData = string.Empty;
        public string ErrorCode = string.Empty;
        public string ErrorText = string.Empty;

        public byte[] ToPacked()
        {
            using (var stream = new MemoryStream())
            {
                stream.WriteByte(SimphonyConst.SOH);
                var nameData = Encoding.ASCII.GetBytes(InterfaceName);
                stream.Write(nameData, 0, nameData.Length);
                stream.WriteByte(SimphonyConst.STX);

                var seqData = Encoding.ASCII.GetBytes(SequenceNumber);
                stream.Write(seqData, 0, seqData.Length);
                stream.WriteByte(SimphonyConst.FS);

                // The status byte is written raw rather than as text, e.g. SimphonyConst.RSP in
                // event replies.
                stream.WriteByte(StatusByte);
                stream.WriteByte(SimphonyConst.FS);

                var appData = Encoding.ASCII.GetBytes(ApplicationData);
                stream.Write(appData, 0, appData.Length);
                stream.WriteByte(SimphonyConst.FS);

                var errCode = Encoding.ASCII.GetBytes(ErrorCode);
                stream.Write(errCode, 0, errCode.Length);
                stream.WriteByte(SimphonyConst.FS);

                var errText = Encoding.ASCII.GetBytes(ErrorText);
                stream.Write(errText, 0, errText.Length);

                stream.WriteByte(SimphonyConst.ETX);
                stream.WriteByte(SimphonyConst.EOT);

                return stream.ToArray();
            }
        }
    }
}
