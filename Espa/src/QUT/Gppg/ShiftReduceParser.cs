namespace QUT.Gppg {
    using System;
    using System.Globalization;

    /// <summary>
    /// Table-driven LALR parser run by the generated Parser: Initialize fills the states and rules,
    /// Parse reads tokens from the scanner, shifts and reduces, calls DoAction on every reduce and
    /// recovers from errors through the grammar's error token.
    /// </summary>
    public abstract class ShiftReduceParser<TValue, TSpan> where TSpan : IMerge<TSpan> {
        protected AbstractScanner<TValue, TSpan> Scanner { get; set; }

        protected TValue CurrentSemanticValue;

        private PushdownPrefixState<State> StateStack = new PushdownPrefixState<State>();
        protected PushdownPrefixState<TValue> ValueStack = new PushdownPrefixState<TValue>();

        private State[] states;
        private Rule[] rules;
        private int errorToken;
        private int endOfFileToken;

        private State FsaState;
        private int NextToken;

        protected ShiftReduceParser(AbstractScanner<TValue, TSpan> scanner) {
            Scanner = scanner;
        }

        protected abstract void Initialize();
        protected abstract void DoAction(int actionNumber);
        protected abstract string TerminalToString(int terminal);

        protected void InitSpecialTokens(int err, int end) {
            errorToken = err;
            endOfFileToken = end;
        }

        protected void InitStateTable(int size) {
            states = new State[size];
        }

        protected void AddState(int stateNumber, State state) {
            states[stateNumber] = state;
            state.number = stateNumber;
        }

        protected void InitRules(Rule[] rules) {
            this.rules = rules;
        }

        /// <summary>
        /// The names would only serve messages about nonterminals, which this parser does not write.
        /// </summary>
        protected void InitNonTerminals(string[] names) {
        }

        protected static string CharToString(char input) {
            switch (input) {
                case '\a': return @"'\a'";
                case '\b': return @"'\b'";
                case '\f': return @"'\f'";
                case '\n': return @"'\n'";
                case '\r': return @"'\r'";
                case '\t': return @"'\t'";
                case '\v': return @"'\v'";
                case '\0': return @"'\0'";
                default: return string.Format(CultureInfo.InvariantCulture, "'{0}'", input);
            }
        }

        /// <summary>
        /// Returns true when the input is accepted, false when it ends in an error that can't be
        /// recovered from (e.g. end of input while recovering).
        /// </summary>
        public bool Parse() {
            Initialize();
            NextToken = 0;
            FsaState = states[0];
            StateStack.Push(FsaState);
            ValueStack.Push(CurrentSemanticValue);

            while (true) {
                int action = FsaState.defaultAction;
                if (FsaState.ParserTable != null) {
                    if (NextToken == 0)
                        NextToken = Scanner.yylex();
                    int tableAction;
                    if (FsaState.ParserTable.TryGetValue(NextToken, out tableAction))
                        action = tableAction;
                }

                if (action > 0) {
                    Shift(action);
                } else if (action < 0) {
                    Reduce(-action);
                    if (action == -1)
                        return true;
                } else if (!ErrorRecovery()) {
                    return false;
                }
            }
        }

        private void Shift(int stateNumber) {
            FsaState = states[stateNumber];
            ValueStack.Push(Scanner.yylval);
            StateStack.Push(FsaState);
            if (NextToken != endOfFileToken)
                NextToken = 0;
        }

        private void Reduce(int ruleNumber) {
            Rule rule = rules[ruleNumber];
            CurrentSemanticValue = rule.rhs.Length == 1 ? ValueStack.TopElement() : default(TValue);

            DoAction(ruleNumber);

            for (int i = 0; i < rule.rhs.Length; i++) {
                StateStack.Pop();
                ValueStack.Pop();
            }
            FsaState = StateStack.TopElement();
            int gotoState;
            if (FsaState.Goto != null && FsaState.Goto.TryGetValue(rule.lhs, out gotoState))
                FsaState = states[gotoState];
            StateStack.Push(FsaState);
            ValueStack.Push(CurrentSemanticValue);
        }

        private bool ErrorRecovery() {
            ReportError();
            if (!FindErrorRecoveryState())
                return false;
            // Shift the error token, keeping the token that caused the error as lookahead.
            int lookahead = NextToken;
            NextToken = errorToken;
            Shift(FsaState.ParserTable[errorToken]);
            NextToken = lookahead;
            return DiscardInvalidTokens();
        }

        private void ReportError() {
            string unexpected = NextToken == endOfFileToken ? "end of input" : TerminalToString(NextToken);
            Scanner.yyerror("syntax error, unexpected {0}", unexpected);
        }

        /// <summary>
        /// Pops states until one that shifts the error token is on top.
        /// </summary>
        private bool FindErrorRecoveryState() {
            while (true) {
                int action;
                if (FsaState.ParserTable != null && FsaState.ParserTable.TryGetValue(errorToken, out action) && action > 0)
                    return true;
                StateStack.Pop();
                ValueStack.Pop();
                if (StateStack.IsEmpty())
                    return false;
                FsaState = StateStack.TopElement();
            }
        }

        /// <summary>
        /// Skips tokens until one the state after the error token can act on; end of input ends
        /// the parse.
        /// </summary>
        private bool DiscardInvalidTokens() {
            while (true) {
                if (NextToken == 0)
                    NextToken = Scanner.yylex();
                if (NextToken == endOfFileToken)
                    return false;
                if (FsaState.ParserTable.ContainsKey(NextToken))
                    return true;
                NextToken = 0;
            }
        }
    }
}
