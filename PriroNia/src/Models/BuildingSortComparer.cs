/*
 * Orders market plan entries by building id, then floor, then room id, moving to the next key only
 * when the previous one ties. StringHelper.GetStringComponents splits each key into text and
 * numeric parts. Text parts are compared first, and numeric parts break text ties. The three
 * handlers share the same null rules and call the two component comparers. None of these hold
 * state, so one instance can serve any number of sorts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriroNia.Common.Helpers;
using PriroNia.DataStorage.Models;

namespace PriroNia.Models
{
    public class BuildingSortComparer : IComparer<MarketPlanModel>
    {
        /// <summary>
        /// These values follow the IComparer sign convention: negative puts x first, positive puts
        /// y first, and zero means the current key ties.
        /// </summary>
        private const int xPrecedesY = -1;
        private const int yPrecedesX = 1;
        private const int xAndYEqual = 0;

        /// <summary>
        /// Keys are chained in order, so for two entries in the same building and on the same floor
        /// the room id alone decides.
        /// </summary>
        public int Compare(MarketPlanModel x, MarketPlanModel y)
        {
            var buildingComponentsResult = this.HandleBuildingComponentSort(x, y);

            if (buildingComponentsResult != BuildingSortComparer.xAndYEqual)
            {
                return buildingComponentsResult;
            }

            var floorComponentsResult = this.HandleFloorComponentSort(x, y);

            if (floorComponentsResult != BuildingSortComparer.xAndYEqual)
            {
                return floorComponentsResult;
            }

            return this.HandleRoomComponentSort(x, y);
        }

        /// <summary>
        /// A null entry precedes any entry that has a building id, and ties with a null entry or
        /// one without a building id. The floor and room handlers apply the same rule to their own
        /// fields.
        /// </summary>
        private int HandleBuildingComponentSort(MarketPlanModel x, MarketPlanModel y)
        {
            if (x == null)
            {
                return (y == null) || (y.BuildingId == null) ? BuildingSortComparer.xAndYEqual : BuildingSortComparer.xPrecedesY;
            }

            if (y == null)
            {
                return (x == null) || (x.BuildingId == null) ? BuildingSortComparer.xAndYEqual : BuildingSortComparer.yPrecedesX;
            }
            
            var xComponents = StringHelper.GetStringComponents(x.BuildingId);
            var yComponents = StringHelper.GetStringComponents(y.BuildingId);

            // The raw values are passed along with their components because the blank-string
            // checks and the whole-string fallback need them.
            var textComponentsResult = this.CompareTextComponents(xComponents, yComponents, x.BuildingId, y.BuildingId);

            if (textComponentsResult != BuildingSortComparer.xAndYEqual)
            {
                return textComponentsResult;
            }
            
            return this.CompareNumericComponents(xComponents, yComponents);
        }

        private int HandleFloorComponentSort(MarketPlanModel x, MarketPlanModel y)
        {
            if (x == null)
            {
                return (y == null) || (y.Floor == null) ? BuildingSortComparer.xAndYEqual : BuildingSortComparer.xPrecedesY;
            }

            if (y == null)
            {
                return (x == null) || (x.Floor == null) ? BuildingSortComparer.xAndYEqual : BuildingSortComparer.yPrecedesX;
            }

            var xComponents = StringHelper.GetStringComponents(x.Floor);
            var yComponents = StringHelper.GetStringComponents(y.Floor);

            var textComponentsResult = this.CompareTextComponents(xComponents, yComponents, x.Floor, y.Floor);

            if (textComponentsResult != BuildingSortComparer.xAndYEqual)
            {
                return textComponentsResult;
            }

            return this.CompareNumericComponents(xComponents, yComponents);
        }

        private int HandleRoomComponentSort(MarketPlanModel x, MarketPlanModel y)
        {
            if (x == null)
            {
                return (y == null) || (y.RoomId == null) ? BuildingSortComparer.xAndYEqual : BuildingSortComparer.xPrecedesY;
            }

            if (y == null)
            {
                return (x == null) || (x.RoomId == null) ? BuildingSortComparer.xAndYEqual : BuildingSortComparer.yPrecedesX;
            }

            var xComponents = StringHelper.GetStringComponents(x?.RoomId);
            var yComponents = StringHelper.GetStringComponents(y?.RoomId);

            var textComponentsResult = this.CompareTextComponents(xComponents, yComponents, x.RoomId, y.RoomId);

            if (textComponentsResult != BuildingSortComparer.xAndYEqual)
            {
                return textComponentsResult;
            }

            return this.CompareNumericComponents(xComponents, yComponents);
        }

        /// <summary>
        /// A blank or text-free value sorts before one with text, and two such values tie here,
        /// leaving the order to the numeric parts.
        /// </summary>
        private int CompareTextComponents(AlphaNumericComponents xComponents, AlphaNumericComponents yComponents, string xOriginal, string yOriginal)
        {
            if ((string.IsNullOrWhiteSpace(xOriginal) && string.IsNullOrWhiteSpace(yOriginal)) ||
                (yComponents.TextComponents.Count == 0 && xComponents.TextComponents.Count == 0))
            {
                return BuildingSortComparer.xAndYEqual;
            }

            if ((string.IsNullOrWhiteSpace(xOriginal) && !string.IsNullOrWhiteSpace(yOriginal)) ||
                (xComponents.TextComponents.Count == 0 && yComponents.TextComponents.Count > 0))
            {
                return BuildingSortComparer.xPrecedesY;
            }

            if ((string.IsNullOrWhiteSpace(yOriginal) && !string.IsNullOrWhiteSpace(xOriginal)) ||
                (yComponents.TextComponents.Count == 0 && xComponents.TextComponents.Count > 0))
            {
                return BuildingSortComparer.yPrecedesX;
            }

            // Only x's counts are checked here: when x has several text or numeric parts, the
            // whole raw strings are compared ordinally, ignoring case, instead of part by part.
            if (xComponents.TextComponents.Count > 1 || xComponents.NumericComponents.Count > 1)
            {
                return string.Compare(xOriginal, yOriginal, StringComparison.OrdinalIgnoreCase);
            }

            // Otherwise only the first text part of each side is compared, using the current
            // culture's rules.
            return string.Compare(xComponents.TextComponents[0], yComponents.TextComponents[0]);
        }

        /// <summary>
        /// A value with fewer numeric parts sorts first whatever their values. With equal counts
        /// only the first numeric part is compared, as a number, so a first part of 3 precedes 12
        /// even though "12" precedes "3" as text.
        /// </summary>
        private int CompareNumericComponents(AlphaNumericComponents xComponents, AlphaNumericComponents yComponents)
        {
            if (xComponents.NumericComponents.Count < yComponents.NumericComponents.Count)
            {
                return BuildingSortComparer.xPrecedesY;
            }

            if (yComponents.NumericComponents.Count < xComponents.NumericComponents.Count)
            {
                return BuildingSortComparer.yPrecedesX;
            }

            if (xComponents.NumericComponents.Count == 0)
            {
                return BuildingSortComparer.xAndYEqual;
            }

            if (xComponents.NumericComponents[0] < yComponents.NumericComponents[0])
            {
                return BuildingSortComparer.xPrecedesY;
            }

            if (xComponents.NumericComponents[0] > yComponents.NumericComponents[0])
            {
                return BuildingSortComparer.yPrecedesX;
            }

            return BuildingSortComparer.xAndYEqual;
        }
    }
}
