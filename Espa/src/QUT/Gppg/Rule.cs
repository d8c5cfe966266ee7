namespace QUT.Gppg {
    /// <summary>
    /// One grammar rule: the nonterminal on the left and the symbols on the right (negative numbers
    /// are nonterminals).
    /// </summary>
    public class Rule {
        public int lhs;
        public int[] rhs;

        public Rule(int lhs, int[] rhs) {
            this.lhs = lhs;
            this.rhs = rhs;
        }
    }
}
