/*
 * Describes changes to an indexed collection as index arrays for inserts, modifications, deletions
 * and moves, plus a flag for a full clear.
 */
using System;

namespace PriroNia.DataStorage.Models
{
    public class ChangeSet
    {
        public int[] InsertedIndices { get; set; }
        public int[] ModifiedIndices { get; set; }
        public int[] NewModifiedIndices { get; set; }
        public int[] DeletedIndices { get; set; }
        public Move[] Moves { get; set; }
        public bool IsCleared { get; set; }

        /// <summary>
        /// Every array starts empty rather than null, so consumers can iterate any of them without
        /// a null check.
        /// </summary>
        public ChangeSet()
        {
            InsertedIndices = new int[] { };
            ModifiedIndices = new int[] { };
            NewModifiedIndices = new int[] { };
            DeletedIndices = new int[] { };
            Moves = new Move[] { };
            IsCleared = false;
        }
    }

    public struct Move : IEquatable<Move>
    {
        public int From { get; set; }
        public int To { get; set; }

        public bool Equals(Move other)
        {
            return From.Equals(other.From) && To.Equals(other.To);
        }
    }
}
