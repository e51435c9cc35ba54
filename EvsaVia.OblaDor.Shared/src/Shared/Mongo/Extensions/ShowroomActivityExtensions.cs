/*
 * Decides whether two showroom activities, or a badge scan and an activity, belong to one visit.
 * They match when ExhibitorCoreBrandId is the same and Timestamp falls on the same calendar date.
 * A null node or scan gives false, as does a null activity in the second overload. Each date is
 * taken in its value's own offset, so 08:00 and 23:30 on one day match, while 23:59 and 00:01 the
 * next day do not.
 */
using System.Collections.Generic;
using EvsaVia.OblaDor.Shared.Mongo.Badge;

namespace EvsaVia.OblaDor.Shared.Mongo.Extensions
{
    public static class ShowroomActivityExtensions
    {
        public static bool SharesVisitWith(
            this LinkedListNode<ShowroomActivity> current,
            LinkedListNode<ShowroomActivity> other
        )
        {
            if (current is null)
            {
                return false;
            }
            if (other is null)
            {
                return false;
            }
            return current.Value.ExhibitorCoreBrandId == other.Value.ExhibitorCoreBrandId
                ? current.Value.Timestamp.Date == other.Value.Timestamp.Date
                : false;
        }
        public static bool SharesVisitWith(
            this BadgeScan badgeScan,
            LinkedListNode<ShowroomActivity>? showroomActivity
        )
        {
            if (badgeScan is null)
            {
                return false;
            }
            return badgeScan.ExhibitorCoreBrandId == showroomActivity?.Value.ExhibitorCoreBrandId
                ? badgeScan.Timestamp.Date == showroomActivity.Value.Timestamp.Date
                : false;
        }
    }
}
