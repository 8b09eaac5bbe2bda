/*
 * Extension methods that step through a LinkedList as a ring: stepping past the last node wraps to
 * First, and stepping before the first wraps to Last.
 */
using System.Collections.Generic;

namespace Buildings
{
    internal static class CircularLinkedList
    {
        public static LinkedListNode<T> NextOrFirst<T>(this LinkedListNode<T> current)
        {
            return current.Next ?? current.List.First;
        }

        public static LinkedListNode<T> PreviousOrLast<T>(this LinkedListNode<T> current)
        {
            return current.Previous ?? current.List.Last;
        }
    }
}
