/*
 * Runs each POS protocol plug-in through Chain with short inputs in its protocol, then asserts on
 * what Chain collected: the blocks raised (their Key, Text, raw Buffer or XML fields), the replies
 * sent back and the errors caught. Most tests feed several records, in one Feed or in several.
 * That way record splitting, carrying on after a failed record and per-instance buffering are
 * checked together with decoding. X reads the text of one XPath node from a block's XML.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using ForwardContracts;
using Xunit;

/// <summary>Each POS plug-in decoding two events of its protocol inside MixForward's chain.</summary>
public class PluginTests
{
    /// <summary>
    /// SelectSingleNode returns null when nothing matches, and ?. turns that into a null result, so
    /// a wrong path fails as a value mismatch rather than a NullReferenceException.
    /// </summary>
    static string X(DataReadyEventArgs e, string path) => e.XML.SelectSingleNode(path)?.InnerText;

    [Fact]
    public void AlohaSpyLinesBecomeBlocksKeyedByRegister()
    {
        // Two tab-separated lines whose last field is 7; both blocks are expected under that
        // register key.
        var c = new Chain("AlohaSpyPlugin").Feed("TK\tOpen Ticket 101\t7\r\nIT\tCola\t1,50\t2\t7\r\n");
        Assert.Equal(new[] { "7", "7" }, c.Out.Select(e => e.Key));
        Assert.Equal("101", X(c.Out[0], "//check_number"));
        Assert.Equal("Cola", X(c.Out[1], "//item_name"));
        // Only the presence of the item total is checked, so its number format is left open.
        Assert.NotNull(X(c.Out[1], "//item_total"));
        Assert.Empty(c.Errors);
    }

    [Fact]
    public void VelreRioRecordsGoToTheRuleTerminalWithCleanFields()
    {
        // CRLF between records: the LF outside a record must not reach the next one (slip A).
        var c = new Chain("VelreRio").Feed("junk$A1,12,Cola\r\n$B2,5\r\n");
        // The leading junk before the first $ yields no block, and both records are keyed "1"
        // although neither carries a terminal.
        Assert.Equal(new[] { "1", "1" }, c.Out.Select(e => e.Key));
        Assert.Equal(new[] { "A1", "B2" }, c.Out.Select(e => X(e, "//item0")));
        Assert.Equal("Cola", X(c.Out[0], "//item2"));
    }

    [Fact]
    public void BC4000ForwardsBytesToTheSender()
    {
        var c = new Chain("BC4000Plugin").Feed("ABC\r\n");
        var e = Assert.Single(c.Out);
        Assert.Equal("127.0.0.1", e.Key);
        // The buffer passes through byte for byte, CRLF included.
        Assert.Equal("ABC\r\n", Encoding.ASCII.GetString(e.Buffer));
    }

    [Fact]
    public void JsonObjectBecomesBlockOfTheHandedTerminal()
    {
        // The terminal handed in through Info.Terminal becomes the key; the second Feed is broken
        // JSON and must give one error and no block.
        var c = new Chain("JsonPlugin", "T1").Feed("{\"Item\":\"Cola\",\"Price\":\"1.50\"}").Feed("{oops");
        var e = Assert.Single(c.Out);
        Assert.Equal("T1", e.Key);
        Assert.Equal("Cola", X(e, "/TransactionBlock/Item"));
        // Chain puts both OnPosError reports and exceptions escaping ProcessData into Errors, so
        // either route counts as the one error.
        Assert.Single(c.Errors);
    }

    [Fact]
    public void KKMRecordsAreNamedFromKkmXmlAndKeyedByUnquotedPosId()
    {
        // The POS id is the field after c: quoted in the first record and bare in the second, yet
        // both keys come out without quotes.
        var c = new Chain("KKM").Feed("#CREP;1;1;a;b;c;\"POS1\";x\r\n#CREP;2;2;a;b;c;POS2;y\r\n");
        Assert.Equal(new[] { "POS1", "POS2" }, c.Out.Select(e => e.Key)); // slip C: no quotes in the key
        Assert.Equal("POS1", X(c.Out[0], "//PosId"));
        // The event code in the third field, 2, is expected to be named "Event 2".
        Assert.Equal("Event 2", X(c.Out[1], "//FunctionName"));
    }

    [Fact]
    public void KKMGoesOnAfterRecordsWithoutPosIdOrDescription()
    {
        // slip B: the empty POS id fails, the next record must not be glued onto it.
        var c = new Chain("KKM").Feed("#CREP;1;1;a;b;c;;x\r\n").Feed("#CREP;1;9;a;b;c;P;x\n").Feed("#CREP;1;1;a;b;c;POS3;x\n");
        // The empty POS id and the record with code 9 each give one error; only the third record
        // becomes a block.
        Assert.Equal(2, c.Errors.Count);
        Assert.Equal("POS3", Assert.Single(c.Out).Key);
    }

    [Fact]
    public void KKMDecodesCyrillicCodes()
    {
        var c = new Chain("KKM").Feed("#CREP;1;1;a;b;c;POS1;&CA&CA&CC\r\n");
        // Each &XX code is expected to become one Cyrillic letter, so three codes give the
        // three-letter Field7.
        Assert.Equal("ККМ", X(Assert.Single(c.Out), "//Field7"));
    }

    [Fact]
    public void Micros9700EventLinesGoOutRawByEventId()
    {
        var c = new Chain("Micros9700Plugin").Feed("\u0002EVENT10842 OPEN\r\nnoise\r\nEVENT10807 X\n");
        // The key is the two characters after EVENT108: 42 from the first event line and 07 from
        // the last; the noise line yields nothing.
        Assert.Equal(new[] { "42", "07" }, c.Out.Select(e => e.Key));
        // Text keeps the leading STX and the trailing CR, so lines are cut at LF alone and nothing
        // is trimmed.
        Assert.Equal("\u0002EVENT10842 OPEN\r", c.Out[0].Text);
    }

    [Fact]
    public void MiniPosEventsBecomeBlocksKeyedByPosId()
    {
        var c = new Chain("MiniPosPlugin").Feed("SVC1;1;20260101120000;POS7;12;Ivan;1;100;55.00;\nSVC1;1;20260101120100;POS8;12;Ivan;2;100;10.00;\n");
        // The POS id in the fourth field keys each line's block.
        Assert.Equal(new[] { "POS7", "POS8" }, c.Out.Select(e => e.Key));
        Assert.Equal("POS7", X(c.Out[0], "//PosId"));
    }

    [Fact]
    public void MiniPosPaybackIsExactAndWithAPointInAnyCulture()
    {
        var thread = System.Threading.Thread.CurrentThread;
        var culture = thread.CurrentCulture;
        // ru-RU writes decimals with a comma, so this shows Payback is formatted with a point
        // whatever the thread's culture.
        thread.CurrentCulture = new System.Globalization.CultureInfo("ru-RU");
        try
        {
            var c = new Chain("MiniPosPlugin").Feed("SVC1;13;20260101120000;POS7;12;Ivan;1;100;1;1000.00;987.30;\n");
            // 1000.00 minus 987.30 must give exactly "12.70", with no binary rounding tail and no
            // comma.
            Assert.Equal("12.70", X(Assert.Single(c.Out), "//Payback"));
        }
        finally
        {
            // The original culture is restored even if the assert fails, so later tests on this
            // thread are unaffected.
            thread.CurrentCulture = culture;
        }
    }

    [Fact]
    public void NumeronMessageBecomesStartInfoCounterNominalEnd()
    {
        // The end key after the message, outside any message, must not bring it again.
        var c = new Chain("Numeron").Feed("<?xml version=\"1.0\"?><CCM Type=\"D\" Name=\"N1\"><Info>hi</Info>"
            + "<Counter DepositID=\"5\" StartTime=\"s\" EndTime=\"e\"><Nominal Currency=\"RUB\" Value=\"100\" Number=\"3\"/></Counter></CCM>")
            .Feed("</CCM>");
        Assert.All(c.Out, e => Assert.Equal("N1", e.Key));
        // One message yields five blocks in order: start, info, counter, nominal and end, with
        // function numbers 5, 1, 2, 3 and 4.
        Assert.Equal(new[] { "5", "1", "2", "3", "4" }, c.Out.Select(e => X(e, "//FunctionNumber")));
        // The fourth block is the nominal, which carries the Value attribute.
        Assert.Equal("100", X(c.Out[3], "//Value"));
    }

    [Fact]
    public void BelroLiaMessagesGoThroughTheStylesheetToTheirTill()
    {
        // The stray end tag between the messages must not bring the first one again.
        var c = new Chain("BelroLia").Feed("<POSEventMessage><till>3</till><event>Sale</event></POSEventMessage>"
            + "</POSEventMessage><POSEventMessage><event>Open</event></POSEventMessage>");
        Assert.Empty(c.Errors);
        // The second message has no till element, so its block is keyed "*".
        Assert.Equal(new[] { "3", "*" }, c.Out.Select(e => e.Key));
        Assert.Equal("Sale", X(c.Out[0], "/TransactionBlock/event"));
    }

    [Fact]
    public void PSILinesGoToTheirChannel()
    {
        var c = new Chain("PSIPlugin").Feed("Type=Cam, Channel=2, ID=5, Status=03\r\nType=Cam, Channel=2, ID=5, Status=00\r\n");
        Assert.Equal(new[] { "2", "2" }, c.Out.Select(e => e.Key));
        // Status 03 and status 00 on the same channel are expected to map to function numbers 1
        // and 2.
        Assert.Equal(new[] { "1", "2" }, c.Out.Select(e => X(e, "//FunctionNumber")));
    }

    [Fact]
    public void PSILineWhoseEventFailsLeavesTheBuffer()
    {
        // The blank channel makes the first event fail; the second line, fed separately, must
        // still decode on its own.
        var c = new Chain("PSIPlugin").Feed("Type=Motion, Channel= , ID=5, Status=03\r\n").Feed("Type=Door, Channel=3, ID=6, Status=00\r\n");
        Assert.Single(c.Errors);
        var e = Assert.Single(c.Out);
        Assert.Equal("3", e.Key);
        Assert.Equal("Door", X(e, "//Type"));
    }

    [Fact]
    public void RetalixMSMQMessageGoesEncryptedToTheQueueTerminal()
    {
        string ev = "<StorePoint-PositiveEvent><EventHeader Terminal=\"9\" TransactionType=\"1\" Status=\"0\"/>"
            + "<Params><Param Name=\"Item Name\" Value=\"Cola\"/></Params></StorePoint-PositiveEvent>";
        // The event travels base64-encoded inside an MSMQ_MSG wrapper, and the whole wrapper is
        // fed as UTF-16 bytes.
        string msg = "<MSMQ_MSG><MESSAGE>" + Convert.ToBase64String(Encoding.UTF8.GetBytes(ev)) + "</MESSAGE><SIGNATURE/></MSMQ_MSG>";
        var c = new Chain("RetalixMSMQ", "T1").Feed(Encoding.Unicode.GetBytes(msg));
        var e = Assert.Single(c.Out);
        Assert.Equal("T1", e.Key);
        using (var aes = new AesManaged())
        {
            // The key is derived from the same passphrase and salt the plug-in must use, taking 16
            // bytes for AES-128.
            var key = new PasswordDeriveBytes("PASSWORD_PLACEHOLDER", new byte[7]).GetBytes(16);
            var data = Convert.FromBase64String(X(e, "/TransactionBlock/SpecialData"));
            // SpecialData is base64 of the AES ciphertext; decrypting it with this key and IV must
            // give UTF-16 text.
            var plain = aes.CreateDecryptor(key, Encoding.ASCII.GetBytes("IV_PLACEHOLDER16")).TransformFinalBlock(data, 0, data.Length);
            var text = Encoding.Unicode.GetString(plain);
            Assert.Contains("<Terminal>T1</Terminal>", text);
            // The param name "Item Name" is expected as an element named Param_ plus the name with
            // its space turned into an underscore.
            Assert.Contains("<Param_Item_Name>Cola</Param_Item_Name>", text);
        }
    }

    [Fact]
    public void RetalixRecordsGoToTheirTerminal()
    {
        const string rec = "<StorePoint-PositiveEvent><EventHeader Terminal=\"{0}\" TransactionType=\"{1}\"/></StorePoint-PositiveEvent>";
        // Two records back to back in one Feed, with the terminal in {0} and the transaction type
        // in {1}; each must come out separately.
        var c = new Chain("Retalix").Feed(string.Format(rec, "T2", "1") + string.Format(rec, "T3", "2"));
        Assert.Equal(new[] { "T2", "T3" }, c.Out.Select(e => e.Key));
        // TransactionType 2 on the second record gives FunctionNumber 2.
        Assert.Equal("2", X(c.Out[1], "//FunctionNumber"));
    }

    const byte DLE = 0x10, STX = 0x02, ETX = 0x03, ENQ = 0x05;
    /// <summary>
    /// A frame is DLE STX, the ASCII body, DLE ETX, then two bytes of ASCII '0'.
    /// </summary>
    static byte[] SBFrame(string body) => new[] { DLE, STX }.Concat(Encoding.ASCII.GetBytes(body)).Concat(new byte[] { DLE, ETX, 0x30, 0x30 }).ToArray();
    /// <summary>
    /// A fixed header, a fixed field, then the two-character status under test.
    /// </summary>
    static string SBFueling(string status) => "01023000114122026120000" + "0200901" + status;

    [Fact]
    public void ScheidtBachmannAnswersEnqAndFramesAndDecodesFueling()
    {
        var c = new Chain("ScheidtBachmann");
        c.Feed(new[] { ENQ }).Feed(SBFrame(SBFueling("01"))).Feed(new[] { ENQ }).Feed(SBFrame(SBFueling("02")));
        // Every ENQ and every frame gets one reply of DLE plus a digit: '0' after an ENQ and '1'
        // after a frame.
        Assert.Equal(new[] { "\x10" + "0", "\x10" + "1", "\x10" + "0", "\x10" + "1" }, c.Replies.Select(r => Encoding.ASCII.GetString(r)));
        Assert.Equal(new[] { "01", "01" }, c.Out.Select(e => e.Key));
        // Statuses 01 and 02 are expected to become function numbers 4 and 5.
        Assert.Equal(new[] { "4", "5" }, c.Out.Select(e => X(e, "//FunctionNumber")));
        // The timestamp is decoded from the fixed header and written in ISO form with
        // milliseconds.
        Assert.Equal("2026-12-14T12:00:00.000", X(c.Out[0], "//TransactionTimestamp"));
    }

    [Fact]
    public void ScheidtBachmannTakesTheNextFrameAfterAFailedOne()
    {
        // slip D: a frame that fails to decode must not keep its bytes for the next ENQ/frame.
        var c = new Chain("ScheidtBachmann");
        c.Feed(new[] { ENQ }).Feed(SBFrame(SBFueling("09"))).Feed(new[] { ENQ }).Feed(SBFrame(SBFueling("03")));
        Assert.NotEmpty(c.Errors);
        // The failed frame is still answered, so there are four replies, one for each ENQ and
        // frame.
        Assert.Equal(4, c.Replies.Count);
        // Only the status 03 frame yields a block, with function number 6.
        Assert.Equal("6", X(Assert.Single(c.Out), "//FunctionNumber"));
    }

    [Fact]
    public void ScheidtBachmannSkipsAHeaderOnlyFrameAndSellsWithoutSpecialBlock()
    {
        var c = new Chain("ScheidtBachmann");
        // The header-only frame must give neither a block nor an error; the sale frame that
        // follows is decoded on its own.
        c.Feed(new[] { ENQ }).Feed(SBFrame("01023000114122026120000")).Feed(new[] { ENQ })
            .Feed(SBFrame("01023000114122026120000" + "03079000100000000100001000000420001000000010,5000000000000001Cola              "));
        Assert.Empty(c.Errors);
        var e = Assert.Single(c.Out);
        Assert.Equal("0001", e.Key);
        Assert.Equal("2", X(e, "//FunctionNumber"));
    }

    /// <summary>
    /// SOH, "hdr", STX, the fields joined by FS (0x1c), then ETX and EOT.
    /// </summary>
    static byte[] SimphonyFrame(params string[] fields) => Encoding.ASCII.GetBytes("\x01hdr\x02" + string.Join("\x1c", fields) + "\x03\x04");

    [Fact]
    public void SimphonyEventIsForwardedAndAcknowledgedAndPingAnswered()
    {
        var c = new Chain("SimphonyPlugin").Feed(SimphonyFrame("7", "M", "EVENT", "", "", "12", "", "", "", "", "", "TOTAL 5.00"));
        var e = Assert.Single(c.Out);
        // The sixth field, 12, is the key, and the last field becomes the text followed by a
        // newline.
        Assert.Equal("12", e.Key);
        Assert.Equal("TOTAL 5.00" + Environment.NewLine, e.Text);
        // The acknowledgement echoes the sequence number 7 and the event name, with R in place of
        // M.
        Assert.Contains("\x02" + "7\x1cR\x1c" + "EVENT\x1c", Encoding.ASCII.GetString(Assert.Single(c.Replies)));
        c.Feed(SimphonyFrame("8", "M", "PING"));
        // The single PING frame must bring the replies from one to five.
        Assert.Equal(5, c.Replies.Count);
    }

    [Fact]
    public void SplitterSendsBlocksToTheirStationOrTheSender()
    {
        var c = new Chain("SplitterPlugin").Feed("<TransactionBlock><StationNumber>5</StationNumber><A>1</A></TransactionBlock><TransactionBlock><A>2</A></TransactionBlock>");
        // The first block has StationNumber 5; the second has none and goes to the sender's
        // address.
        Assert.Equal(new[] { "5", "127.0.0.1" }, c.Out.Select(e => e.Key));
        Assert.Equal("2", X(c.Out[1], "//A"));
    }

    [Fact]
    public void ThermalCommandsFromThermalCommandsXmlBecomeBlocks()
    {
        // Command 01 takes parameter 7 before the bar, and its items are split at slashes and at
        // CR; 02 carries one item.
        var c = new Chain("ThermalPlugin").Feed("01;7|Cola/2\r1.50\n02|Total\n");
        Assert.Equal(new[] { "127.0.0.1", "127.0.0.1" }, c.Out.Select(e => e.Key));
        Assert.Equal(new[] { "1", "2" }, c.Out.Select(e => X(e, "//FunctionNumber")));
        // Command0 is the parameter before the bar; Item0 to Item2 are the items in order.
        Assert.Equal(new[] { "7", "Cola", "2", "1.50" }, new[] { "Command0", "Item0", "Item1", "Item2" }.Select(n => X(c.Out[0], "//" + n)));
    }

    [Fact]
    public void ThermalUnknownCommandIsReportedOnceAndTheOthersOnce()
    {
        // slip E: an unknown command must not make the commands around it come out again.
        var c = new Chain("ThermalPlugin").Feed("ZZ|x\n01|a\n").Feed("02|b\n");
        Assert.Single(c.Errors);
        // The unknown ZZ costs one error, and 01 and 02 each come out exactly once across the two
        // Feed calls.
        Assert.Equal(new[] { "1", "2" }, c.Out.Select(e => X(e, "//FunctionNumber")));
    }

    [Fact]
    public void ThermalWithoutErrorHandlerGoesOnAfterAnUnknownCommand()
    {
        var info = new Chain("ThermalPlugin").Info;   // the chain loads the plug-ins; this one has no OnPosError handler
        var thermal = (IPosPlugin2)MixForward.PluginLoader.Instance.GetPosTranslator("ThermalPlugin");
        var functions = new System.Collections.Generic.List<string>();
        thermal.OnDataReady += (s, e) => functions.Add(X(e, "//FunctionNumber"));
        // These calls are not wrapped in try, so an exception from the unknown command with no
        // OnPosError subscriber would fail the test.
        thermal.ProcessData(Encoding.ASCII.GetBytes("ZZ|x\n01|a\n"), info);
        thermal.ProcessData(Encoding.ASCII.GetBytes("02|b\n"), info);
        Assert.Equal(new[] { "1", "2" }, functions);
    }

    [Fact]
    public void ThermalTerminalsKeepTheirOwnPartialData()
    {
        // MixForward makes one plug-in per terminal: A's unfinished command must not take in B's.
        var a = new Chain("ThermalPlugin").Feed("01|Alpha/1");
        var b = new Chain("ThermalPlugin").Feed("02|Beta/2\n");
        // A's closing newline arrives after B has run, so A's block must hold only its own partial
        // command.
        a.Feed("\n");
        Assert.Equal(new[] { "Beta", "2" }, new[] { "Item0", "Item1" }.Select(n => X(Assert.Single(b.Out), "//" + n)));
        Assert.Equal(new[] { "Alpha", "1" }, new[] { "Item0", "Item1" }.Select(n => X(Assert.Single(a.Out), "//" + n)));
    }
}
