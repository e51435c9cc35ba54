/*
 * Copies a Realm change set into the app's own ChangeSet model. The index arrays and the cleared
 * flag are assigned directly. Each move is converted one at a time through the second Convert
 * overload and collected into a new array.
 */
using PriroNia.DataStorage.Models;
using System.Collections.Generic;

namespace PriroNia.DataStorage.RealmData.Extensions
{
    public static class ChangeSetExtensions
    {
        public static ChangeSet Convert(this Realms.ChangeSet changes)
        {
            var change = new ChangeSet
            {
                DeletedIndices = changes.DeletedIndices,
                InsertedIndices = changes.InsertedIndices,
                IsCleared = changes.IsCleared,
                ModifiedIndices = changes.ModifiedIndices,
                NewModifiedIndices = changes.NewModifiedIndices
            };
            // Sized to the source move count so the list never grows. Order is kept, so Moves[i]
            // in the result matches Moves[i] in the input, and an empty input gives an empty array
            // rather than null.
            List<Move> moves = new List<Move>(changes.Moves.Length);
            foreach (var move in changes.Moves)
            {
                moves.Add(move.Convert());
            }
            change.Moves = moves.ToArray();
            return change;
        }

        public static Move Convert(this Realms.ChangeSet.Move move)
        {
            return new Move
            {
                From = move.From, To = move.To
            };
        }
    }
}
