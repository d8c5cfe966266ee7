namespace QUT.Gppg {
    /// <summary>
    /// Text span of a symbol: start and end line and column.
    /// </summary>
    public class LexLocation : IMerge<LexLocation> {
        public int sLin, sCol, eLin, eCol;

        public LexLocation() { }

        public LexLocation(int sl, int sc, int el, int ec) {
            sLin = sl; sCol = sc; eLin = el; eCol = ec;
        }

        public LexLocation Merge(LexLocation last) {
            return new LexLocation(sLin, sCol, last.eLin, last.eCol);
        }
    }
}
