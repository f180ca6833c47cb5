using System;

namespace MyCollections {
    /// <summary>
    /// Three values side by side, like Pair with a third member.
    /// </summary>
    [Serializable]
    public class Tuple<T1, T2, T3> {
        public T1 first;
        public T2 second;
        public T3 third;
        public Tuple(T1 first_, T2 second_, T3 third_) {
            first = first_;
            second = second_;
            third = third_;
        }
    }
}
