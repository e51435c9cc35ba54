namespace PriroNia.Constants
{
    /// <summary>
    /// Pill names are matched by their exact text. Casing varies ("Velviza", "textSearch").
    /// "location" is also the value of BrandAnalyticsPropNames.Location.
    /// </summary>
    public static class FilterPillConstants
    {
        public const string LocationFilterPillName = "location";
        public const string CategoryFilterPillName = "category";
        public const string VelvizaFilterPillName = "Velviza";
        public const string VisitedFilterPillName = "visited";
        public const string TextSearchFilterPillName = "textSearch";
        public const string StyleSearchFilterPillName = "style";
        public const string PricePointSearchFilterPillName = "price point";
        public const string ProductAttributesSearchFilterPillName = "product attributes";
        public const string ShowroomDetailsSearchFilterPillName = "showroom details";
        public const string ShowroomSpecialsFilterPillName = "showroom specials";
        public const string ShowroomIsNewFilterPillName = "new";
    }
}
