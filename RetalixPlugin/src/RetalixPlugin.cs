/*
 * Accepts raw bytes from a point-of-sale stream, decodes them as UTF-8 and appends them to a
 * buffer kept between calls, so an event split across reads is completed by a later call. GetXMLS
 * cuts each complete StorePoint-PositiveEvent element from the front of that buffer and
 * deserializes it. convertToPosXml then turns every event into a TransactionBlock document keyed
 * by terminal. Translate reports the outcome through a ClassRet, whose code indexes a fixed
 * message table and whose data carries any input or text that could not be handled.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Schema;

using System.Xml;
using System.IO;

using ForwardContracts;
using System.Collections.Generic;

namespace RetalixPlugin
{
    public class CRetalixTransl : IPosPlugin, IBasePosPlugin
    {
        private const String startStr = "<StorePoint-PositiveEvent>";
        private const String stopStr = "</StorePoint-PositiveEvent>";

        /// <summary>
        /// Input not yet consumed, carried between Translate calls; it grows by each decoded chunk
        /// and shrinks as complete elements are cut from its front.
        /// </summary>
        private string m_buffer = "";

        /// <summary>
        /// Fills outXml with events that deserialized and have a header, and returns the raw text
        /// of all other elements concatenated; the loop ends when no start tag remains or the last
        /// start tag has no end tag yet.
        /// </summary>
        private string GetXMLS(out List<StorePoint_PositiveEvent> outXml)
        {
            string outVal = "";
            outXml = new List<StorePoint_PositiveEvent>();
            while (true)
            {
                int start = 0;
                int stop = 0;
                start = m_buffer.IndexOf(startStr);
                if (start >= 0)
                {
                    stop = m_buffer.IndexOf(stopStr, start);
                }

                // stop becomes the index just past the end tag, so stop - start is the full
                // element length; the start tag is 26 characters and the end tag 27.
                if (stop > 0)
                    stop += stopStr.Length;

                if (start < 0)
                {
                    // With no start tag, 26 characters are dropped only when the buffer exceeds
                    // 52, e.g. 100 characters shrink to 74 in this call, while 52 or fewer are
                    // kept whole.
                    if (m_buffer.Length > (startStr.Length * 2))
                        m_buffer = m_buffer.Remove(0, startStr.Length);
                    break;
                }

                // An element whose end tag has not arrived stays in the buffer for the next call.
                if ((start >= 0) && (stop <= 0))
                    break;

                if (start < stop)
                {
                    if (stop != 0)
                    {
                        string rawData = m_buffer.Substring(start, stop - start);
                        // Everything up to the end tag is removed, so text before the start tag is
                        // discarded without being reported.
                        m_buffer = m_buffer.Remove(0, stop);

                        XmlSerializer x = new System.Xml.Serialization.XmlSerializer(typeof(StorePoint_PositiveEvent));
                        XmlReaderSettings settings = new XmlReaderSettings();
                        // DTDs are ignored and no resolver is set, so parsing fetches no external
                        // entities or documents.
                        settings.DtdProcessing = DtdProcessing.Ignore;
                        settings.XmlResolver = null;
                        XmlReader reader = XmlReader.Create(new StringReader(rawData), settings);

                        StorePoint_PositiveEvent obj = null;
                        try
                        {
                            obj = x.Deserialize(reader) as StorePoint_PositiveEvent;
                            if (obj.EventHeaderCollection.Count > 0)
                            {
                                outXml.Add(obj);
                            }
                            else
                            {
                                // Events without any EventHeader are reported as unreadable text,
                                // which lets later code read header 0 without checking.
                                outVal += rawData;
                            }
                        }
                        catch (InvalidOperationException g)
                        {
                            outVal += rawData;
                        }
                    }
                }
            }

            return outVal;
        }

        private List<KeyValuePair<string, object>> convertToPosXml(List<StorePoint_PositiveEvent> in_Dat)
        {
            List<KeyValuePair<string, object>> list = new List<KeyValuePair<string, object>>();

            foreach (StorePoint_PositiveEvent obj in in_Dat)
            {
                XmlDocument xml = EventConverter.ToPosXml(obj);
                if(xml != null)
                  list.Add(new KeyValuePair<string,object>(obj.EventHeaderCollection[0].Terminal, xml));
            }

            return list;
        }

        public CRetalixTransl()
        {
        }

        /// <summary>
        /// Replaces out_Val only when the decoded text is non-empty; for empty text it leaves
        /// out_Val unchanged and returns R_OK with null data.
        /// </summary>
        public IReturnType Translate(object in_Val, ref List<KeyValuePair<string, object>> out_Val)
        {
            String str = null;
            int code = (int)ClassRet.R_ERROR.R_OK;
            object outVal = null;

            try
            {
                // Input that is not a byte[] becomes null through as, so GetString throws
                // ArgumentNullException and the input is returned with R_TRANSLATE.
                str = System.Text.Encoding.UTF8.GetString(in_Val as byte[]);
            }
            catch (ArgumentNullException)
            {
                code = (int)ClassRet.R_ERROR.R_TRANSLATE;
                outVal = in_Val;
            }

            if ((str != null) && (str.Length > 0))
            {
                // Above 1,024,000 characters the carried buffer is dropped before appending,
                // losing any partial element it held.
                if (m_buffer.Length > (1024 * 1000))
                {
                    m_buffer = "";
                }

                m_buffer += str;

                List<StorePoint_PositiveEvent> listXml;
                try
                {
                    string outStr = GetXMLS(
                        out listXml
                        );

                    // Unreadable text sets R_GOT_UNREADEBLE, but the parsed events are still
                    // converted and delivered below.
                    if (outStr != null && outStr.Length > 0)
                    {
                        outVal = outStr;
                        code = (int)ClassRet.R_ERROR.R_GOT_UNREADEBLE;
                    }
                }
                catch (Exception ex)
                {
                    // Elements already cut from m_buffer in this call, including the one that
                    // threw, are lost, and out_Val is left unchanged.
                    return new ClassRet((int)ClassRet.R_ERROR.R_UNEXPECTED1, outVal);
                }

                try
                {
                    out_Val = convertToPosXml(listXml);
                }
                catch (Exception ex)
                {
                    return new ClassRet((int)ClassRet.R_ERROR.R_UNEXPECTED2, outVal);
                }
            }

            return new ClassRet(code, outVal);
        }
        public String GetPluginType()
        {
            return "Retalix";
        }
        public String GetFullDescription()
        {
            return "Implementation of the Retalix protocol V.1";
        }

        public event EventHandler<PosErrorEventArgs> OnPosError { add { } remove { } }
    }

    class ClassRet : IReturnType
    {
        internal enum R_ERROR
        {
            R_OK = 0,
            R_TRANSLATE = 1,
            R_UNEXPECTED1 = 2,
            R_GOT_UNREADEBLE = 3,
            R_UNEXPECTED2 = 4,
        }
        long m_error;
        object m_errorData;
        /// <summary>
        /// Indexed by R_ERROR values, so the order must match the enum; for example, entry 3 is the
        /// R_GOT_UNREADEBLE text.
        /// </summary>
        static string[] ErrorString =
                                {   "OK"
                                ,   "Translate(object in_Val - is no a string"
                                ,   "Unexpected exeption on translation. Ask to developer plz. XML1"
                                ,   "We got some untranslatebale date"
                                ,   "Unexpected exeption on translation. Ask to developer plz. XML2"
                                };

        public ClassRet(int inError, object inErrorData)
        {
            m_error = inError;
            m_errorData = inErrorData;
        }

        public Int64 Result() 
        { 
            return m_error; 
        }

        public string GetMessageError()
        {
            // Codes outside the table, including negative ones, get fallback text instead of an
            // index exception.
            if (m_error >= ErrorString.Length || m_error < 0)
                return "Unknown Error";

            return ErrorString[m_error];
        }
        public object GetErrorForPos()
        {
            return null;
        }

        public object GetErrorData() { return m_errorData; }
    }
}
