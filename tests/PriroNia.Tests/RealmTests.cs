using System;
using System.Linq;
using System.Threading.Channels;
using System.Threading.Tasks;
using EvsaVia.OblaDor.Realm;
using EvsaVia.OblaDor.Shared.Realm;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using Realms;
using Velviza.Extensions.Realms;
using Velviza.Extensions.Realms.Extensions;
using Xunit;

namespace PriroNia.Tests
{
    public class RealmTests
    {
        static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);

        static RealmConfiguration NewConfig() => new RealmConfiguration($"test-{Guid.NewGuid():N}.realm");

        static ShowroomVisit NewVisit(string exhibitor) =>
            new ShowroomVisit { Id = ObjectId.GenerateNewId(), BuyerId = "buyer", MarketId = 7, ExhibitorCoreBrandId = exhibitor };

        static ExhibitorInfo NewExhibitor(int marketId, params string[] floorMapIds)
        {
            var exhibitor = new ExhibitorInfo { Id = ObjectId.GenerateNewId(), Partition = "public", MarketId = marketId, ExhibitorCoreBrandId = "B" + marketId };
            foreach (var floorMapId in floorMapIds)
            {
                exhibitor.Showrooms.Add(new Showroom { FloorMapId = floorMapId, RoomId = "R-" + floorMapId });
            }

            return exhibitor;
        }

        /// <summary>As MarketPlanService and ShowroomService write a plan, its visit and the visit's photo.</summary>
        static MarketPlan AddPlan(Realm realm, ShowroomVisit visit, ShowroomPhoto photo)
        {
            using var transaction = realm.BeginWrite();
            var plan = new MarketPlan { Id = ObjectId.GenerateNewId(), MarketId = 7, BuyerId = "buyer", Exhibitor = NewExhibitor(7, "F1") };
            plan.Schedule = new MarketPlanSchedule { AppointmentDateTime = new DateTimeOffset(2024, 1, 15, 10, 0, 0, TimeSpan.Zero) };
            plan.ShowroomVisits.Add(visit);
            realm.Add(plan);
            photo.ShowroomVisit = visit;
            visit.Photos.Add(photo);
            transaction.Commit();
            return plan;
        }

        [Fact]
        public void Add_ManagesLinkedEmbeddedAndListedObjects_AndRemoveLetsGoOfThem()
        {
            using var realm = Realm.GetInstance(NewConfig());
            var visit = NewVisit("B7");
            var photo = new ShowroomPhoto { Id = ObjectId.GenerateNewId(), BuyerId = "buyer", ExhibitorCoreBrandId = "B7" };
            var plan = AddPlan(realm, visit, photo);

            var found = realm.Find<MarketPlan>(plan.Id);
            Assert.Equal(plan, found);
            Assert.True(visit.IsManaged && photo.IsManaged && found.Exhibitor.IsManaged && found.Schedule.IsManaged);
            Assert.Equal("F1", found.Exhibitor.Showrooms.Single().FloorMapId);
            Assert.Equal("manual-checkin", realm.All<ShowroomVisit>().Single().InitialActivityType);
            Assert.Equal(photo, realm.All<ShowroomPhoto>().Single(p => p.ShowroomVisit.ExhibitorCoreBrandId == "B7"));
            Assert.Equal(photo, found.ShowroomVisits.Single().Photos.Single());

            using (var transaction = realm.BeginWrite())
            {
                found.Schedule.Realm.Remove(found.Schedule);
                realm.Remove(visit);
                transaction.Commit();
            }

            Assert.Null(plan.Schedule);
            Assert.False(visit.IsValid);
            Assert.Empty(plan.ShowroomVisits);
            Assert.Null(photo.ShowroomVisit);
            Assert.Empty(realm.All<ShowroomVisit>());
        }

        [Fact]
        public void Write_DisposedWithoutCommit_LeavesNothingWritten()
        {
            using var realm = Realm.GetInstance(NewConfig());
            var visit = NewVisit("B1");
            using (var transaction = realm.BeginWrite())
            {
                realm.Add(visit);
                transaction.Commit();
            }

            using (realm.BeginWrite())
            {
                visit.MarketId = 8;
                visit.Photos.Add(new ShowroomPhoto { Id = ObjectId.GenerateNewId(), BuyerId = "buyer", ExhibitorCoreBrandId = "B1" });
                realm.Add(NewVisit("B2"));
            }

            Assert.Equal(7, visit.MarketId);
            Assert.Empty(visit.Photos);
            Assert.Empty(realm.All<ShowroomPhoto>());
            Assert.Equal(new[] { "B1" }, realm.All<ShowroomVisit>().Select(v => v.ExhibitorCoreBrandId).ToArray());
        }

        [Fact]
        public async Task Notifications_CallFirstWithoutChangesThenWithTheChangeSetOfEachCommit()
        {
            using var realm = Realm.GetInstance(NewConfig());
            var calls = Channel.CreateUnbounded<ChangeSet>();
            using var subscription = realm.All<ShowroomVisit>().Where(v => v.MarketId == 7)
                .SubscribeForNotifications((sender, changes) => calls.Writer.TryWrite(changes));
            Assert.Null(await calls.Reader.ReadAsync().AsTask().WaitAsync(Wait));

            var visit = NewVisit("B1");
            using (var transaction = realm.BeginWrite())
            {
                realm.Add(visit);
                transaction.Commit();
            }

            Assert.Equal(new[] { 0 }, (await calls.Reader.ReadAsync().AsTask().WaitAsync(Wait)).InsertedIndices);

            using (var transaction = realm.BeginWrite())
            {
                visit.InitialActivityType = "photo";
                transaction.Commit();
            }

            var modified = await calls.Reader.ReadAsync().AsTask().WaitAsync(Wait);
            Assert.Equal(new[] { 0 }, modified.ModifiedIndices);
            Assert.Empty(modified.InsertedIndices);
        }

        [Fact]
        public void Filter_MatchesStoredNamesAndAnyShowroomOnThePath()
        {
            using var realm = Realm.GetInstance(NewConfig());
            using (var transaction = realm.BeginWrite())
            {
                realm.Add(NewExhibitor(7, "F1", "F2"));
                realm.Add(NewExhibitor(8, "F2"));
                transaction.Commit();
            }

            // As BrandService.GetExhibitorInfoByFloorMapId asks for it.
            ExhibitorInfo Query(int marketId, string floorMapId)
            {
                QueryArgument[] parameters = { marketId, floorMapId };
                return realm.All<ExhibitorInfo>().Filter("marketId == $0 AND showrooms.floorMapId == $1", parameters).FirstOrDefault();
            }

            Assert.Equal("B7", Query(7, "F2").ExhibitorCoreBrandId);
            Assert.Equal("B8", Query(8, "F2").ExhibitorCoreBrandId);
            Assert.Null(Query(8, "F1"));
        }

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
            Assert.Equal(("B1", visit.Timestamp, visit.Photos[0].Id), (visitRead.ExhibitorCoreBrandId, visitRead.Timestamp, visitRead.Photos.Single().Id));
        }

        [Fact]
        public void Realm_ReopenedFromItsFile_FindsWhatWasCommitted()
        {
            var config = NewConfig();
            var visit = NewVisit("B1");
            var photo = new ShowroomPhoto { Id = ObjectId.GenerateNewId(), BuyerId = "buyer", ExhibitorCoreBrandId = "B1" };
            using (var realm = Realm.GetInstance(config))
            {
                AddPlan(realm, visit, photo);
            }

            using var reopened = Realm.GetInstance(config);
            var plan = reopened.All<MarketPlan>().Single();
            Assert.NotSame(visit, plan.ShowroomVisits.Single());
            Assert.Equal(visit.Id, plan.ShowroomVisits.Single().Id);
            Assert.Equal(visit.Timestamp, plan.ShowroomVisits.Single().Timestamp);
            Assert.Equal(photo.Id, plan.ShowroomVisits.Single().Photos.Single().Id);
            Assert.Equal("F1", plan.Exhibitor.Showrooms.Single().FloorMapId);
            Assert.Equal(new DateTimeOffset(2024, 1, 15, 10, 0, 0, TimeSpan.Zero), plan.Schedule.AppointmentDateTime);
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

            var joined = realm.All<JoinBrand>().Join(realm.All<JoinExhibitor>(), b => b.ExhibitorId, e => e.Id,
                (b, e) => new BrandOfExhibitor { Brand = b.Id, Exhibitor = e.Name });
            Assert.Equal(new[] { "b1:First" }, joined.AsLiveCollection().Select(r => r.Brand + ":" + r.Exhibitor).ToArray());

            var changed = new TaskCompletionSource<ILiveCollection<BrandOfExhibitor>>();
            using var subscription = joined.SubscribeForNotifications((collection, error) => changed.TrySetResult(collection));
            using (var transaction = realm.BeginWrite())
            {
                realm.Add(new JoinExhibitor { Id = "e2", Name = "Second" });
                transaction.Commit();
            }

            var updated = await changed.Task.WaitAsync(Wait);
            Assert.Equal(new[] { "b1:First", "b2:Second" }, updated.Select(r => r.Brand + ":" + r.Exhibitor).ToArray());
        }
    }
}
