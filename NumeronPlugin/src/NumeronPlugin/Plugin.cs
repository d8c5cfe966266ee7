/*
 * Turns a raw byte stream into a series of transaction-block events. Bytes go to a BlockSplitter
 * that cuts out each span from "<?xml" through "</CCM>". Each span is decoded as UTF-8,
 * deserialized into Msg and replayed through OnDataReady in this order: a Start block, one Info
 * block per Info element, a Counter block with one block per Nominal, then an End block. Every
 * block of a message carries msg.Name as its identifier. Parse failures and exceptions raised
 * while handling a chunk are reported through OnPosError, and OnResponse is never raised.
 */
using System;
using System.Text;
using ForwardCommon.StreamProcessor;
using ForwardContracts;
using DRAREREX.Misc;
using DRAREREX.Misc.Array;
using DRAREREX.Serialization;

namespace NumeronPlugin
{
    class Plugin : IPosPlugin2
    {
        /// <summary>
        /// The splitter opens a block at the XML declaration and closes it at the root closing tag,
        /// so each emitted block holds one whole document.
        /// </summary>
        private const string START_BLOCK = "<?xml";
        private const string END_BLOCK = "</CCM>";
        /// <summary>
        /// FunctionNumber values for the blocks; they are identifiers, not the order in which send
        /// raises the blocks.
        /// </summary>
        private const int INFO_NUM = 1;
        private const int COUNTER_NUM = 2;
        private const int NOMINAL_NUM = 3;
        private const int END_NUM = 4;
        private const int START_NUM = 5;
        private const string INFO_NAME = "Info";
        private const string COUNTER_NAME = "Counter";
        private const string NOMINAL_NAME = "Nominal";
        private const string END_NAME = "End";
        private const string START_NAME = "Start";
        private const string INFO_PARAM = "Info";
        private const string DEPOSIT_PARAM = "DepositID";
        private const string START_PARAM = "StartTime";
        private const string END_PARAM = "EndTime";
        private const string CURRENCY_PARAM = "Currency";
        private const string VALUE_PARAM = "Value";
        private const string NUMBER_PARAM = "Number";
        /// <summary>
        /// Used only to turn the two markers into byte patterns; block contents are decoded as
        /// UTF-8 in onDataReady.
        /// </summary>
        private static readonly Encoding ENCODING = Encoding.ASCII;

        #region IPosPlugin2

        public event EventHandler<DataReadyEventArgs> OnDataReady;

        /// <summary>
        /// The accessors are empty, so subscribing has no effect.
        /// </summary>
        public event EventHandler<ResponseEventArgs> OnResponse
        {
            add { }
            remove { }
        }

        public event EventHandler<PosErrorEventArgs> OnPosError;

        #endregion

        /// <summary>
        /// Keeps its partial buffer across ProcessData calls, so a message split over several
        /// chunks is still put back together.
        /// </summary>
        private IByteStreamSplitter _splitter = new BlockSplitter(
            ENCODING.GetBytes(START_BLOCK), ENCODING.GetBytes(END_BLOCK));

        public Plugin()
        {
            _splitter.OnDataReady += onDataReady;
        }

        public void ProcessData(byte[] data, PluginAdditionalInfo info)
        {
            // Handlers run synchronously inside AddBytes, so errors from parsing, from send and
            // from OnDataReady subscribers all land here; the rest of that chunk is then not fed
            // to the splitter.
            try
            {
                _splitter.AddBytes(data);
            }
            catch (Exception e)
            {
                onError(e);
            }
        }

        public string GetPluginType()
        {
            return "Numeron";
        }

        public string GetFullDescription()
        {
            return "Numeron";
        }

        private void onDataReady(object sender, DataReadyArgs e)
        {
            // The text still starts with "<?xml" because the splitter copies the start marker into
            // its buffer.
            var xml = Encoding.UTF8.GetString(e.Data);
            var serializer = new XmlStringSerializer<Msg>(xml);
            // Returns null on any parse failure; this serializer's OnError has no subscriber, so
            // only the raw text is reported below.
            var msg = serializer.Deserialize();

            if (msg != null)
            {
                send(msg);
            }
            else
            {
                onError(new Exception("Incorrect data: " + xml));
            }
        }

        private void send(Msg msg)
        {
            sendBlock(msg.Name, new TransactionBlock(START_NUM, START_NAME));

            // ForEach skips a null array, so a message without Info elements sends no Info blocks.
            msg.Info.ForEach(info => sendInfo(msg.Name, info));
            sendCounter(msg);

            sendBlock(msg.Name, new TransactionBlock(END_NUM, END_NAME));
        }

        private void sendInfo(string id, string info)
        {
            var block = new TransactionBlock(INFO_NUM, INFO_NAME);
            block.AddValue(INFO_PARAM, info);
            sendBlock(id, block);
        }

        private void sendCounter(Msg msg)
        {
            // A message without a Counter element sends neither Counter nor Nominal blocks.
            if (msg.Counter != null)
            {
                var block = new TransactionBlock(COUNTER_NUM, COUNTER_NAME);
                block.AddValue(DEPOSIT_PARAM, msg.Counter.DepositID);
                block.AddValue(START_PARAM, msg.Counter.StartTime);
                block.AddValue(END_PARAM, msg.Counter.EndTime);
                sendBlock(msg.Name, block);

                // The same null-tolerant ForEach, so a Counter with no Nominal elements yields
                // only its own block.
                msg.Counter.Nominal.ForEach(nominal => sendNominal(msg.Name, nominal));
            }
        }

        private void sendNominal(string id, Nominal nominal)
        {
            var block = new TransactionBlock(NOMINAL_NUM, NOMINAL_NAME);
            block.AddValue(CURRENCY_PARAM, nominal.Currency);
            block.AddValue(VALUE_PARAM, nominal.Value);
            block.AddValue(NUMBER_PARAM, nominal.Number);
            sendBlock(id, block);
        }

        private void sendBlock(string id, TransactionBlock block)
        {
            // CSU.Call does nothing when there is no subscriber, so the block is dropped.
            CSU.Call(this, OnDataReady, new DataReadyEventArgs(id, block.Xml));
        }

        private void onError(Exception ex)
        {
            CSU.Call(this, OnPosError, new PosErrorEventArgs(ex));
        }
    }
}
