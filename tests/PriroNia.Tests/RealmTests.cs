/*
 * Tests the Realm models and the join extension over live collections. The first test writes a
 * market plan and a showroom visit to BSON and reads both back, comparing key fields. The second
 * test stores brands and exhibitors in a throwaway realm and joins them on the exhibitor id. It
 * then checks that a later commit reaches a subscriber as a notification carrying the new joined
 * row.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using EvsaVia.OblaDor.Realm;
using EvsaVia.OblaDor.Shared.Realm;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using Realms;
using Velviza.Extensions.Realms;
using Velviza.Extensions.Realms.Extensions;
using Xamarin.Forms.Headless;
using Xunit;

namespace PriroNia.Tests
{
    public class RealmTests
    {
        /// <summary>
        /// Upper bound for awaiting a change notification; WaitAsync throws a TimeoutException once
        /// it passes, so a missing notification fails the test instead of hanging it.
        /// </summary>
        static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);

        /// <summary>
        /// A fresh GUID in the file name gives each test its own empty realm, so rows from one test
        /// never show up in another.
        /// </summary>
        static RealmConfiguration NewConfig() => new RealmConfiguration($"test-{Guid.NewGuid():N}.realm");

        /// <summary>
        /// Visits differ only by exhibitor id and fresh ObjectId; buyer and market are fixed.
        /// </summary>
        static ShowroomVisit NewVisit(string exhibitor) =>
            new ShowroomVisit { Id = ObjectId.GenerateNewId(), BuyerId = "buyer", MarketId = 7, ExhibitorCoreBrandId = exhibitor };

        [Fact]
        public void Bson_ModelsRoundTripThroughTheirGeneratedSerializers()
        {
            var visit = NewVisit("B1");
            visit.Photos.Add(new ShowroomPhoto { Id = ObjectId.GenerateNewId(), BuyerId = "buyer", Notes = "front" });
            var plan = new MarketPlan { Id = ObjectId.GenerateNewId(), MarketId = 7, BuyerId = "buyer" };
            plan.Schedule = new MarketPlanSchedule { AppointmentDateTime = new DateTimeOffset(2024, 1, 15, 10, 0, 0, TimeSpan.Zero) };
            plan.ShowroomVisits.Add(visit);
            plan.Brands.Add(ObjectId.GenerateNewId());

            var planRead = BsonSerializer.Deserialize<MarketPlan>(plan.ToBson());
            var visitRead = BsonSerializer.Deserialize<ShowroomVisit>(visit.ToBson());

            Assert.Equal(plan.Schedule.AppointmentDateTime, planRead.Schedule.AppointmentDateTime);
            Assert.Equal(visit.Id, planRead.ShowroomVisits.Single().Id);
            Assert.Equal(plan.Brands, planRead.Brands);
            // A tuple comparison checks the exhibitor id, timestamp and nested photo id in one
            // assertion, and a failure shows all three values side by side.
            Assert.Equal(("B1", visit.Timestamp, visit.Photos[0].Id), (visitRead.ExhibitorCoreBrandId, visitRead.Timestamp, visitRead.Photos.Single().Id));
        }

        public class JoinBrand : RealmObject
        {
            [PrimaryKey]
            public string Id { get; set; }

            public string ExhibitorId { get; set; }
        }

        public class JoinExhibitor : RealmObject
        {
            [PrimaryKey]
            public string Id { get; set; }

            public string Name { get; set; }
        }

        /// <summary>
        /// Result row of the join, holding the brand id and exhibitor name; it is not a
        /// RealmObject, so it is never stored.
        /// </summary>
        public class BrandOfExhibitor : ILiveObject
        {
            public string Brand { get; set; }

            public string Exhibitor { get; set; }
        }

        [Fact]
        public async Task Join_OverLiveCollections_FollowsCommits()
        {
            using var realm = Realm.GetInstance(NewConfig());
            using (var transaction = realm.BeginWrite())
            {
                realm.Add(new JoinBrand { Id = "b1", ExhibitorId = "e1" });
                realm.Add(new JoinBrand { Id = "b2", ExhibitorId = "e2" });
                realm.Add(new JoinExhibitor { Id = "e1", Name = "First" });
                transaction.Commit();
            }

            // An inner join: b2 points at e2, which is not stored yet, so at first only b1 pairs
            // with an exhibitor.
            var joined = realm.All<JoinBrand>().Join(realm.All<JoinExhibitor>(), b => b.ExhibitorId, e => e.Id,
                (b, e) => new BrandOfExhibitor { Brand = b.Id, Exhibitor = e.Name });
            Assert.Equal(new[] { "b1:First" }, joined.AsLiveCollection().Select(r => r.Brand + ":" + r.Exhibitor).ToArray());

            // TrySetResult keeps only the first notification and ignores any later ones without
            // throwing.
            var changed = new TaskCompletionSource<ILiveCollection<BrandOfExhibitor>>();
            // Subscribed on the main loop, whose first deliveries (which the join skips) run before the commit.
            using var subscription = HeadlessPlatform.Run(() => joined.SubscribeForNotifications((collection, error) => changed.TrySetResult(collection)));
            // Drains the main loop before the write below.
            HeadlessPlatform.WaitIdle();
            using (var transaction = realm.BeginWrite())
            {
                // Adding e2 gives b2 a match, so the join gains a second row.
                realm.Add(new JoinExhibitor { Id = "e2", Name = "Second" });
                transaction.Commit();
            }

            var updated = await changed.Task.WaitAsync(Wait);
            Assert.Equal(new[] { "b1:First", "b2:Second" }, updated.Select(r => r.Brand + ":" + r.Exhibitor).ToArray());
        }
    }
}
