using System;
using System.Collections.Generic;

using QUT.Gppg;
using QUT.GPGen.Parser;
using Espa.Grammar;
using Espa.Interface;
using Espa.Data;
using Espa.Implementation;

namespace Espa.Grammar
{
    /// <summary>
    /// Summary description for EspaAbstractScanner.
    /// </summary>
    internal class EspaAbstractScanner : AbstractScanner<string, LexLocation>
    {
        #region Private Fields
        IEspaStream _stream;
        #endregion
        /// <summary>
        /// Stores one shared lexer per control byte, built with the integer token value; a later
        /// registration for the same byte replaces the earlier one.
        /// </summary>
        private void registerCommand<TLexer>(byte mark, Tokens token) where TLexer : ILexersCommand
        {
            lock (this)
            {
                _dicCmd[mark] = (TLexer)Activator.CreateInstance(typeof(TLexer), (int)token);
            }
        }
        Dictionary <byte, ILexersCommand> _dicCmd = new Dictionary<byte, ILexersCommand>();
        /// <summary>
        /// Initializes a new instance of the <see cref="EspaAbstractScanner"/> class.
        /// </summary>
        /// <param name="stream">The stream.</param>
        public EspaAbstractScanner(IEspaStream stream) : base()
        {
            _stream = stream;
            // Register simple commands
            registerCommand<BaseLexersCommand>(EspaGrammar.SOH, Tokens.SOH);
            registerCommand<BaseLexersCommand>(EspaGrammar.STX, Tokens.STX);
            registerCommand<BaseLexersCommand>(EspaGrammar.EOT, Tokens.EOT);
            registerCommand<BaseLexersCommand>(EspaGrammar.RS, Tokens.RS);
            registerCommand<BaseLexersCommand>(EspaGrammar.ENQ, Tokens.ENQ);
            // Some custome registrations
            registerCommand<ETXBaselexersCommand>(EspaGrammar.ETX, Tokens.ETX);
            // A unit separator starts a data field, so it is reported as DATA rather than US.
            registerCommand<USBaselexersCommand>(EspaGrammar.US, Tokens.DATA);
        }

        #region Private Methods

        /// <summary>
        /// This is an implementation member of the AbstractScanner class.
        /// Provides a generic way to obtain the next scanner token
        /// </summary>
        /// <returns>The next token</returns>
        public override int yylex()
        {
            // Peek blocks until a byte is queued or the stream is told to exit; an exit yields 0,
            // which ends the parse as EOF (a NUL byte on the line is an ERR).
            byte bcmd = _stream.Peek();
            ILexersCommand lexers;
            if (_dicCmd.TryGetValue(bcmd, out lexers))
            {
                _stream.Pop();
                // When Fill fails, control falls through to the error path below, which pops one
                // more byte and reports ERR; a Fill ended by the exit has no byte left to pop.
                if (lexers.Fill(_stream))
                {
                    yylval = lexers.Value;
                    return lexers.Tokens;
                }
                if (_stream.IsClosed)
                {
                    return (int)Tokens.EOF;
                }
            }
            else
            {
                // Digits are not registered in the lookup, so a run of them is read here as a
                // single NUMBER token.
                if (Char.IsDigit((char)bcmd))
                {
                    yylval = EspaGrammar.ReadDigit(_stream);
                    return (int)Tokens.NUMBER;
                }
                if (bcmd == 0 && _stream.IsClosed)
                {
                    return (int)Tokens.EOF;
                }
            }
            _stream.Pop();
            // An ERR token's value is the decimal value of the skipped byte, e.g. byte 7 gives "7".
            yylval = String.Format("{0}", bcmd);
            return (int)Tokens.ERR;
        }


        #endregion
    }

    /// <summary>
    /// Summary description for EspaGrammar.
    /// </summary>
    internal static class EspaGrammar
    {
        public const byte SOH = 0x01;
        public const byte STX = 0x02;
        public const byte ETX = 0x03;
        public const byte EOT = 0x04;
        public const byte ENQ = 0x05;
        public const byte ACK = 0x06;
        public const byte NAK = 0x15;
        public const byte RS = 0x1E;
        public const byte US = 0x1F;
        public const byte SP = 0x20;
        /// <summary>
        /// Reads digit.
        /// </summary>
        /// <returns>digit number</returns>
        public static string ReadDigit(IEspaStream stream)
        {
            String val = String.Empty;
            byte bChar;
            while (Char.IsDigit((char)(bChar = stream.Peek())))
            {
                val += (char)bChar;
                stream.Pop();
            }
            return val;
        }
    }
}
