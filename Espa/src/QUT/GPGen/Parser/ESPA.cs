/*
 * Token numbers shared by the scanner, which returns them, and the parser, which consumes them.
 */
namespace QUT.GPGen.Parser {
    using System.CodeDom.Compiler;
    
    
    public enum Tokens {
        error=1,EOF=2,SOH=3,STX=4,ETX=5,US=6,
        RS=7,NUMBER=8,ENQ=9,DATA=10,EOT=11,ERR=12,};
}

namespace QUT.Gppg {
    public interface IMerge<TSpan> {
        TSpan Merge(TSpan last);
    }
}
