using System;

namespace MyCollections {
    /// <summary>
    /// Two values side by side; serializable, so Unity can show the derived pairs in the inspector.
    /// </summary>
    [Serializable]
    public class Pair<T1, T2> {
        public T1 first;
        public T2 second;
        public Pair() {
        }
        public Pair(T1 first_, T2 second_) {
            first = first_;
            second = second_;
        }
    }
}
