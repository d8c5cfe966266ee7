/*
 * Holds parser state records and a growable stack for the parser. A State either fills ParserTable
 * and optionally Goto from flat arrays read as key, value pairs, or keeps a single defaultAction.
 * PushdownPrefixState is an array-backed stack that doubles its capacity when full and exposes its
 * contents by index from the bottom.
 */
namespace QUT.Gppg {
    using System;

    public class State {
        internal int number;
        internal System.Collections.Generic.Dictionary<int,int> ParserTable;
        internal System.Collections.Generic.Dictionary<int,int> Goto;
        internal int defaultAction = 0;

        public State(int[] actions, int[] goToList) : this(actions) {
            this.Goto = new System.Collections.Generic.Dictionary<int,int>();
            // Expects an even-length array: {5,2,7,3} gives 5→2 and 7→3; a repeated key makes Add
            // throw.
            for(int i = 0; i < goToList.Length; i+=2) {
                this.Goto.Add(goToList[i], goToList[i+1]);
            }
        }
        public State(int[] actions) {
            this.ParserTable = new System.Collections.Generic.Dictionary<int,int>();
            for(int i = 0; i < actions.Length; i+=2) {
                this.ParserTable.Add(actions[i], actions[i+1]);
            }
        }
        /// <summary>
        /// Here ParserTable and Goto stay null; only defaultAction is set.
        /// </summary>
        public State (int defaultAction) {
            this.defaultAction = defaultAction;
        }
        public State(int defaultAction, int[] goToList) : this(defaultAction) {
            this.Goto = new System.Collections.Generic.Dictionary<int,int>();
            for(int i = 0; i < goToList.Length; i+=2) {
                this.Goto.Add(goToList[i], goToList[i+1]);
            }
            
        }
    }

    public class PushdownPrefixState<T> {
        private T[] array = new T[8];
        private int tos = 0;

        /// <summary>
        /// Index 0 is the bottom and Depth-1 the top.
        /// </summary>
        public T this[int index] { 
            get { 
                return this.array[index]; 
            }
        }

        public int Depth { 
            get { 
                return this.tos; 
            }
        }

        internal void Push(T value) {
            // Capacity goes 8, 16, 32, and so on, copying only the tos live elements.
            if (this.tos >= this.array.Length) {
                T[] newArray = new T[array.Length*2];
                Array.Copy(this.array, newArray, this.tos);
                this.array = newArray;
            }
            this.array[this.tos++] = value;			
        }

        internal T Pop() {
            // On an empty stack the index becomes -1 and the access throws.
            T val = this.array[--tos];
            // Clearing the vacated slot releases its reference.
            this.array[tos] = default(T);
            return val;
        }

        internal T TopElement() {
            return this.array[tos-1];
        }

        internal bool IsEmpty() {
              return tos == 0;
            }
    }
}
