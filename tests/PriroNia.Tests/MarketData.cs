/*
 * Builds the server's JSON documents as strings and hands each collection's documents to a device
 * harness through Serve, so a test starts with an active market, a past market and one buyer's
 * data. Small helpers format values (dates as tick/offset pairs, ids as extended-JSON $oid
 * objects) and whole documents. ServeMarket assembles them from the shared constants, so the
 * references between documents line up: brands name exhibitors by _exhibitor_id, exhibitors name a
 * main brand by _brand_id, and the plan names past-market ids. Dates are worked out from today's
 * UTC date each time ServeMarket runs, so the active market always spans today.
 */
using System;

namespace PriroNia.Tests
{
    /// <summary>
    /// The markets a device finds on the server, in the stored (MapTo) names of the 001 models: an active market
    /// (two exhibitors, four brands, showrooms on floor maps, channel categories, location, filters, specials, new
    /// brands), a past market with the buyer's plan, the app configuration, and the buyer's registrations.
    /// </summary>
    public static class MarketData
    {
        /// <summary>
        /// The market documents, the active market's brands, exhibitors, filters, location and
        /// channel, and the plan all carry these ids in marketId; the past market's documents use
        /// PastMarketId.
        /// </summary>
        public const int MarketId = 301, PastMarketId = 201;
        /// <summary>
        /// Market takes the season from the first word of the name, so these give "Spring" and
        /// "Winter".
        /// </summary>
        public const string MarketName = "Spring Gift Market", PastMarketName = "Winter Gift Market";
        /// <summary>
        /// Registrations are linked to a market only by this code, not by marketId.
        /// </summary>
        public const string EventCode = "SGM25", PastEventCode = "WGM24";
        /// <summary>The market's ChannelShortName: the one Meridian site in PriroNia.appSettings.json.</summary>
        public const string Site = "LOCAL";
        /// <summary>A signed-in buyer's user id (the JWT subject), registered for both markets.</summary>
        public const string Buyer = "buyer-0001";

        /// <summary>Exhibitor A (core brand id "CORE-A") shows its own brand Alder Home and Alder Kids; B shows Birch Studio and Birch Garden.</summary>
        public const string ExhibitorA = "CORE-A", ExhibitorB = "CORE-B";
        /// <summary>
        /// AlderHome is also the name of the past market's brand, which has its own id.
        /// </summary>
        public const string AlderHome = "Alder Home", AlderKids = "Alder Kids", BirchStudio = "Birch Studio", BirchGarden = "Birch Garden";
        /// <summary>
        /// Each id is 24 hex digits, the length a BSON ObjectId needs, and Oid wraps it as {"$oid":
        /// ...}.
        /// </summary>
        public const string AlderHomeId = "6650000000000000000b0001", AlderKidsId = "6650000000000000000b0002",
            BirchStudioId = "6650000000000000000b0003", BirchGardenId = "6650000000000000000b0004";
        /// <summary>
        /// The brands' _exhibitor_id values point at these, and each exhibitor's _brand_id points
        /// back at one of its brands.
        /// </summary>
        public const string ExhibitorAId = "6650000000000000000e0001", ExhibitorBId = "6650000000000000000e0002";
        /// <summary>Showrooms: A in Building 1, floor 1, room 1200; B in Building 2, floor 3, room 3305.</summary>
        public const string RoomA = "1200", FloorMapA = "FM-1200", RoomB = "3305", FloorMapB = "FM-3305";
        /// <summary>What a QR code on showroom A carries (WebConstants.MobileAppRootUrl + core brand id).</summary>
        public const string ScanCodeA = "https://mobileapp.example/" + ExhibitorA;
        /// <summary>
        /// Served as the value of the single AppConfiguration entry, under the key SellerLink.
        /// </summary>
        public const string SellerLink = "https://seller.example/beta";

        /// <summary>A date as MongoDB.Bson writes a DateTimeOffset: [ticks, offset minutes].</summary>
        static string Date(int days) => $"[{DateTime.UtcNow.Date.AddDays(days).Ticks}, 0]";

        /// <summary>
        /// The $$ raw string makes single braces literal JSON, and only double braces interpolate.
        /// </summary>
        static string Oid(string id) => $$"""{"$oid": "{{id}}"}""";

        /// <summary>
        /// from and to are day offsets from today, and the cycle is one day wider on each side:
        /// from -1 and to 3 give a cycle from -2 to 4. Values are inserted without JSON escaping,
        /// so they must hold no quote or backslash.
        /// </summary>
        static string Market(string id, int marketId, string name, string eventCode, int from, int to) => $$"""
            {"_id": {{Oid(id)}}, "marketId": {{marketId}}, "name": "{{name}}", "eventCode": "{{eventCode}}", "season": "{{name.Split(' ')[0]}}", "channelId": 7,
             "channelName": "Gift", "channelShortName": "{{Site}}", "siteCode": "{{Site}}", "isSELVELIXRegistration": true,
             "registrationLink": "https://register.example/{{eventCode}}", "categories": ["Gift", "Home"],
             "cycleFromDate": {{Date(from - 1)}}, "cycleToDate": {{Date(to + 1)}}, "fromDate": {{Date(from)}}, "toDate": {{Date(to)}},
             "marketInformation": [{"sortOrder": 1, "text": "Market hours", "textUrl": "https://market.example/hours"}, {"sortOrder": 2, "text": "Parking"}]}
            """;

        /// <summary>
        /// newToMarket is written as a bare JSON true or false, and velvizaUri is built from
        /// velvizaId.
        /// </summary>
        static string Brand(string id, int marketId, string name, string exhibitorId, int velvizaId, string category, bool isNew) => $$"""
            {"_id": {{Oid(id)}}, "marketId": {{marketId}}, "name": "{{name}}", "channelId": 7, "velvizaBrandId": {{velvizaId}},
             "velvizaUri": "https://shop.example/brands/{{velvizaId}}", "isVelvizaMarket": true, "newToMarket": {{(isNew ? "true" : "false")}},
             "categories": ["{{category}}"], "_exhibitor_id": {{Oid(exhibitorId)}}}
            """;

        /// <summary>
        /// specials is placed raw inside the showSpecials brackets: "" gives an empty array and one
        /// JSON object gives a single special. The email and the URLs are built from coreBrandId.
        /// </summary>
        static string Exhibitor(string id, int marketId, string coreBrandId, string mainBrandId, string building, string floor, string room, string floorMap,
            string style, string pricePoint, string attribute, string detail, string specials, bool isNew) => $$"""
            {"_id": {{Oid(id)}}, "marketId": {{marketId}}, "exhibitorCoreBrandId": "{{coreBrandId}}", "_brand_id": {{Oid(mainBrandId)}},
             "newToMarket": {{(isNew ? "true" : "false")}}, "exhibitorUri": "https://shop.example/exhibitors/{{coreBrandId}}",
             "showrooms": [{"buildingId": "{{building}}", "floor": "{{floor}}", "roomId": "{{room}}", "floorMapId": "{{floorMap}}"}],
             "contactInfo": {"contactName": "Sam Lee", "telephone": "555-0100", "smsNumber": "555-0101", "email": "{{coreBrandId}}@showroom.example",
                             "streetAddress1": "1 Market St", "city": "Atlanta", "stateProvince": "GA", "postalCode": "30303", "country": "US",
                             "instagramUrl": "https://instagram.example/{{coreBrandId}}"},
             "companyInformation": {"briefDescription": "Showroom {{room}}", "completeDescription": "Showroom {{room}}, {{building}}",
                                    "companyWebsiteUrl": "https://shop.example/{{coreBrandId}}"},
             "styles": ["{{style}}"], "pricePoints": ["{{pricePoint}}"], "specialProductServiceOfferings": ["{{attribute}}"],
             "exhibitorBuyingPreferences": ["{{detail}}"], "showSpecials": [{{specials}}]}
            """;

        /// <summary>
        /// _partition is the buyer's id, which ties the registration to that user. Only the id and
        /// the event code differ between calls.
        /// </summary>
        static string Registration(string id, string eventCode) => $$"""
            {"_id": {{Oid(id)}}, "_partition": "{{Buyer}}", "eventCode": "{{eventCode}}", "firstName": "Jo", "lastName": "Buyer", "badgeId": 4711,
             "accountName": "Jo's Gifts", "contactAltId": "C-4711", "userCity": "Macon", "stateProvince": "GA", "postalCode": "31201", "activity": true}
            """;

        /// <summary>
        /// Items are joined with a quoted comma, so ("Styles", "Farmhouse", "Modern") gives items
        /// ["Farmhouse", "Modern"]. With no items the result is [""], one empty string.
        /// </summary>
        static string Filter(string name, params string[] items) => $$"""{"displayName": "{{name}}", "items": ["{{string.Join("\", \"", items)}}"]}""";

        /// <summary>Serves the markets, their data, the app configuration and the buyer's registrations.</summary>
        public static void ServeMarket(this AppHarness device)
        {
            // The active market runs from yesterday to three days ahead. The past market ran from
            // 120 to 116 days ago, so only the first is current.
            device.Serve("Market",
                Market("6650000000000000000a0301", MarketId, MarketName, EventCode, -1, 3),
                Market("6650000000000000000a0201", PastMarketId, PastMarketName, PastEventCode, -120, -116));
            // Each active exhibitor has two brands, and only B's are new to market. The fifth
            // brand belongs to the past market and points at the past exhibitor, which the plan
            // below also names.
            device.Serve("Brand",
                Brand(AlderHomeId, MarketId, AlderHome, ExhibitorAId, 5001, "Candles", false),
                Brand(AlderKidsId, MarketId, AlderKids, ExhibitorAId, 5002, "Toys", false),
                Brand(BirchStudioId, MarketId, BirchStudio, ExhibitorBId, 5003, "Frames", true),
                Brand(BirchGardenId, MarketId, BirchGarden, ExhibitorBId, 5004, "Planters", true),
                Brand("6650000000000000000b0201", PastMarketId, AlderHome, "6650000000000000000e0201", 5001, "Candles", false));
            // A's one special carries velvizaBrandId 5001, the Alder Home brand. B has no specials
            // and is new to market. The past exhibitor reuses core brand id CORE-A and showroom
            // 1200 under its own ids.
            device.Serve("ExhibitorInfo",
                Exhibitor(ExhibitorAId, MarketId, ExhibitorA, AlderHomeId, "Building 1", "1", RoomA, FloorMapA, "Farmhouse", "$$", "Made in USA", "Accepts walk-ins",
                    """{"description": "10% off opening orders", "velvizaBrandId": 5001, "lineName": "Alder Home", "showSpecialsId": "SP-1"}""", false),
                Exhibitor(ExhibitorBId, MarketId, ExhibitorB, BirchStudioId, "Building 2", "3", RoomB, FloorMapB, "Modern", "$$$", "Eco-friendly", "Appointment only",
                    "", true),
                Exhibitor("6650000000000000000e0201", PastMarketId, ExhibitorA, "6650000000000000000b0201", "Building 1", "1", RoomA, FloorMapA, "Farmhouse", "$$",
                    "Made in USA", "Accepts walk-ins", "", false));
            // The options of each filter are exactly the values the two active exhibitors carry,
            // so every option matches one exhibitor.
            device.Serve("ExhibitorFilters", $$"""
                {"_id": {{Oid("6650000000000000000f0301")}}, "marketId": {{MarketId}}, "styles": {{Filter("Styles", "Farmhouse", "Modern")}},
                 "pricePoints": {{Filter("Price Points", "$$", "$$$")}}, "specialProductServiceOfferings": {{Filter("Product Attributes", "Made in USA", "Eco-friendly")}},
                 "exhibitorBuyingPreferences": {{Filter("Showroom Details", "Accepts walk-ins", "Appointment only")}}}
                """);
            // Building names and floor numbers match the exhibitors' buildingId and floor strings.
            // Floor 2 of Building 1 has no showroom.
            device.Serve("Location", $$"""
                {"_id": {{Oid("6650000000000000000c0301")}}, "marketId": {{MarketId}}, "channelId": 7, "channelName": "Gift", "shortChannelName": "{{Site}}",
                 "siteCode": "{{Site}}", "buildings": [
                   {"name": "Building 1", "meridianLocationId": "B1", "hasWayFinding": true, "floors": [
                     {"name": "Floor 1", "number": "1", "meridianLocationId": "B1-F1"}, {"name": "Floor 2", "number": "2", "meridianLocationId": "B1-F2"}]},
                   {"name": "Building 2", "meridianLocationId": "B2", "hasWayFinding": true, "floors": [
                     {"name": "Floor 3", "number": "3", "meridianLocationId": "B2-F3"}]}]}
                """);
            // The tree has three levels with parentId mirroring the nesting, and its four leaves
            // are the four active brands' categories.
            device.Serve("Channel", $$"""
                {"_id": {{Oid("6650000000000000000d0301")}}, "marketId": {{MarketId}}, "channelId": 7, "channelName": "Gift", "channelCode": "GIFT", "siteCode": "{{Site}}",
                 "categories": [{"categoryId": 1, "categoryName": "Gift", "displayName": "Gift", "categories": [
                   {"categoryId": 11, "parentId": 1, "categoryName": "Home Decor", "displayName": "Home Decor", "categories": [
                     {"categoryId": 111, "parentId": 11, "categoryName": "Candles", "displayName": "Candles"},
                     {"categoryId": 112, "parentId": 11, "categoryName": "Frames", "displayName": "Frames"}]},
                   {"categoryId": 12, "parentId": 1, "categoryName": "Kids & Garden", "displayName": "Kids & Garden", "categories": [
                     {"categoryId": 121, "parentId": 12, "categoryName": "Toys", "displayName": "Toys"},
                     {"categoryId": 122, "parentId": 12, "categoryName": "Planters", "displayName": "Planters"}]}]}]}
                """);
            // The plan is in the buyer's partition for the past market, listing the past exhibitor
            // and its one brand. createdOn, at day -121, falls on that market's cycle start (-120
            // minus one).
            device.Serve("MarketPlan", $$"""
                {"_id": {{Oid("665000000000000000050201")}}, "_partition": "{{Buyer}}", "marketId": {{PastMarketId}},
                 "_exhibitor_id": {{Oid("6650000000000000000e0201")}}, "_brand_ids": [{{Oid("6650000000000000000b0201")}}], "createdOn": {{Date(-121)}}}
                """);
            // There is one registration per market, matched by event code.
            device.Serve("UserRegistration", Registration("665000000000000000010301", EventCode), Registration("665000000000000000010201", PastEventCode));
            device.Serve("AppConfiguration", $$"""{"_id": {{Oid("665000000000000000020001")}}, "key": "SellerLink", "value": "{{SellerLink}}"}""");
        }
    }
}
