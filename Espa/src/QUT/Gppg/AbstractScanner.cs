namespace QUT.Gppg {
  /// <summary>
  /// The parser reads tokens from yylex and each token's value from yylval, so yylval must be set
  /// before yylex returns.
  /// </summary>
  public abstract class AbstractScanner<TValue,TSpan> where TSpan : IMerge<TSpan>
  { // interface between parser and scanner
    public TValue yylval;   // the semantic value of the current token.

        // Support for tracking the text spans of symbols
        public virtual TSpan yylloc { 
            // The base tracks no locations; the getter always returns the default span and the
            // setter discards its value.
            get { return default(TSpan); } set { }
        }

    /// <summary>
    /// This function will be called when the parser encounters an error. By default it does nothing.
    /// </summary>
    /// <param name="format">error message format from parser</param>
    /// <param name="args">arguments for the error message</param>
    /// <remarks>
    /// Superclasses can override this method to customize the error handling.
    /// </remarks>
    public virtual void yyerror(string format, params object[] args) {
    }

    public abstract int yylex();  // call yylex to get new token		
  }
}
