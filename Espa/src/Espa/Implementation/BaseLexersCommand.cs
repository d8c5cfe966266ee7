/*
 * Each lexer command turns one control byte into a parser token. Fill reads any text that follows
 * the byte. The base Fill consumes nothing and always succeeds. The ETX variant takes one
 * following byte as its value. The US variant collects characters up to the next RS or ETX.
 */
using System;
using Espa.Interface;
using Espa.Data;
using Espa.Grammar;
using QUT.GPGen.Parser;
using QUT.Gppg;

namespace Espa.Implementation
{
    internal class BaseLexersCommand : ILexersCommand
    {
        public BaseLexersCommand(Tokens token)
        {
            _token = (int)token;
        }
        public BaseLexersCommand(int token)
        {
            _token = token;
        }
        virtual public bool Fill(IEspaStream stream)
        {
            return true;
        }
        int _token;
        public int Tokens { get { return _token; } }
        /// <summary>
        /// Starts empty, so simple tokens carry an empty value to the parser.
        /// </summary>
        string _value = string.Empty;
        public string Value
        {
            get { return _value; }
            protected set { _value = value; }
        }
    }
    internal class ETXBaselexersCommand : BaseLexersCommand
    {
        public ETXBaselexersCommand(Tokens token)
            : base(token)
        {
        }
        public ETXBaselexersCommand(int token)
            : base(token)
        {
        }
        /// <summary>
        /// The byte after ETX is taken as part of the token and kept as its decimal value, e.g.
        /// 0x41 becomes "65"; Fill fails when the stream exits before that byte arrives.
        /// </summary>
        public override bool Fill(IEspaStream stream)
        {
            Value = String.Format("{0}", stream.Peek());
            if (stream.IsClosed) return false;
            stream.Pop();
            return base.Fill(stream);
        }
    }
    internal class USBaselexersCommand : BaseLexersCommand
    {
        public USBaselexersCommand(Tokens token)
            : base(token)
        {
        }
        public USBaselexersCommand(int token)
            : base(token)
        {
        }
        public override bool Fill(IEspaStream stream)
        {
            Value = String.Empty;
            // Stops at RS or ETX without consuming it, so that terminator is scanned as the next
            // token. For example, "AB" then RS gives the value "AB". Any control byte below space
            // fails the token, including the 0 that Peek returns on exit.
            for (byte bChar = stream.Peek(); bChar != EspaGrammar.RS && bChar != EspaGrammar.ETX; bChar = stream.Peek())
            {
                if (bChar < EspaGrammar.SP) return false;
                stream.Pop();
                Value += (char)bChar;
            }
            return base.Fill(stream);
        }
    }
}
