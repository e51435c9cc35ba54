/*
 * Keeps a buyer's showroom visits, scans, photos, photo notes and showroom notes for a market in
 * the injected data source, and turns stored visits into ShowroomInfo values for display. Visits
 * are read newest first by Timestamp, and a market counts as checked in when its newest visit
 * falls on today's date. Scans, manual check-ins and photo saves either extend today's visit or
 * write a new ShowroomVisit, each inside a BeginWrite transaction. After a commit, the matching
 * event is raised. GetMostRecentShowroomVisit also leaves a live subscription per market and
 * exhibitor, kept until Reset disposes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PriroNia.Common.Interfaces;
using PriroNia.Common.Models;
using PriroNia.DataStorage.Events;
using PriroNia.DataStorage.Extensions;
using PriroNia.DataStorage.Interfaces;
using PriroNia.DataStorage.Models;
using MongoDB.Bson;
using EvsaVia.OblaDor.Realm;
using EvsaVia.OblaDor.Shared.Realm;
using EvsaVia.OblaDor.Shared.Realm.Brand;

namespace PriroNia.DataStorage.Services
{
    public class ShowroomService : BaseDataService, IShowroomService
    {
        #region Class Members
        /// <summary>
        /// Live data subscriptions created by GetMostRecentShowroomVisit, keyed by
        /// GetMostRecentShowroomVisitKey, so that each market and exhibitor pair is subscribed at
        /// most once until Reset disposes them all.
        /// </summary>
        private readonly PriroNia.DataStorage.Models.DisposableDictionary<string> mostRecentShowroomSubscriptions;
        /// <summary>
        /// Passed into every ShowroomInfo built here. SaveShowroomPhotos also uses it to drop
        /// photos whose image no longer exists; that call checks it for null first.
        /// </summary>
        private readonly IPhotoAlbumService photoAlbumService;
        /// <summary>
        /// Receives every exception caught in this class; the catching methods then return a
        /// failure value instead of rethrowing.
        /// </summary>
        private readonly IExternalLoggingService externalLoggingService;
        #endregion

        #region Events
        /// <summary>
        /// Raised from the subscription callback set up in GetMostRecentShowroomVisit, and only
        /// when the recomputed ShowroomInfo is valid.
        /// </summary>
        public event MostRecentShowroomVisitUpdatedEventHandler MostRecentShowroomVisitUpdated;
        public event DataUpdatedEventHandler<ShowroomVisit> ShowroomVisitCreated;
        public event ShowroomNoteUpdatedEventHandler ShowroomNoteUpdated;
        public event PhotoNoteUpdatedEventHandler ShowroomPhotoNoteUpdated;
        public event ShowroomPhotosChangedEventHandler ShowroomPhotosChanged;
        #endregion

        #region Constructors
        /// <summary>
        /// Stores the photo and logging services; the remaining dependencies go to BaseDataService,
        /// which supplies dataSource, dataSubscriptionProvider and dataService to the methods
        /// below.
        /// </summary>
        public ShowroomService(IDataService dataService,
                               IDataSource dataSource,
                               IDataSubscriptionProvider dataSubscriptionProvider,
                               IServiceResolver serviceResolver,
                               IPhotoAlbumService photoAlbumService,
                               IExternalLoggingService externalLoggingService) : base(dataService, dataSource, dataSubscriptionProvider, serviceResolver)
        {
            this.photoAlbumService = photoAlbumService;
            this.externalLoggingService = externalLoggingService;
            mostRecentShowroomSubscriptions = new PriroNia.DataStorage.Models.DisposableDictionary<string>();
        }

        /// <summary>
        /// Disposes the data source only when it was created for a background thread; any other
        /// data source is left for its owner.
        /// </summary>
        ~ShowroomService()
        {
            if(dataSource.IsForBackgroundThread)
            {
                dataSource.Dispose();
            }
        }
        #endregion

        #region IShowroomService Implementation
        /// <summary>
        /// Runs the full GetShowroomVisits query and de-duplication just to test for at least one
        /// visit in the market.
        /// </summary>
        public bool HasVisitedShowrooms(int marketId)
        {
            return GetShowroomVisits(marketId).Count > 0;
        }
            
        /// <summary>
        /// Returns this market's visits for callers that treat index 0 as the newest visit. The
        /// query sorts by Timestamp descending. The loop keeps only the first visit seen for each
        /// Id, so a record yielded twice appears once.
        /// </summary>
        public IList<ShowroomVisit> GetShowroomVisits(int marketId)
        {
            // The query is lazy; it runs when the foreach below enumerates it.
            var showroomVisits = dataSource.All<ShowroomVisit>().Where(sv => sv.MarketId == marketId).OrderByDescending(sv => sv.Timestamp);
            var showroomVisitsOrdered = new List<ShowroomVisit>();

            var visitedDictionary = new Dictionary<string, ShowroomVisit>();
            foreach (var showroomVisit in showroomVisits)
            {
                var key = showroomVisit.Id.ToString();
                if (!visitedDictionary.ContainsKey(key))
                {
                    visitedDictionary.Add(key, showroomVisit);     
                }
            }

            foreach (var kvp in visitedDictionary)
            {
                showroomVisitsOrdered.Add(kvp.Value);
            }

            return showroomVisitsOrdered;
        }

        /// <summary>
        /// Groups the market's visits into one ShowroomInfo per exhibitor core brand id; see
        /// GetVisitedShowroomInfosFromShowroomVisits.
        /// </summary>
        public IList<ShowroomInfo> GetVisitedShowrooms(int marketId)
        {
            var showroomVisits = GetShowroomVisits(marketId);

            return GetVisitedShowroomInfosFromShowroomVisits(showroomVisits);
        }

        /// <summary>
        /// Returns the newest visited showroom only if its VisitedDate is today in UTC. Otherwise,
        /// or when there are no visits, it returns a placeholder with IsValidShowroom false. For
        /// example, a visit dated yesterday at 23:50 gives the placeholder.
        /// </summary>
        public ShowroomInfo GetCheckedInShowroom(int marketId)
        {
            var visitedShowrooms = GetVisitedShowrooms(marketId);

            if (visitedShowrooms.Count > 0)
            {
                var mostRecentVisit = visitedShowrooms[0];

                if (DoesDateTimeRepresentCheckedInState(mostRecentVisit.VisitedDate))
                {
                    return visitedShowrooms[0];
                }
            }

            return new ShowroomInfo() { IsValidShowroom = false };
        }

        /// <summary>
        /// Builds the combined ShowroomInfo for the brand's exhibitor in the brand's market. On the
        /// first call for a market and exhibitor pair it also subscribes to that visit query, so
        /// later changes raise MostRecentShowroomVisitUpdated.
        /// </summary>
        public ShowroomInfo GetMostRecentShowroomVisit(Brand brand)
        {
            var mostRecentVisitInfo = GetMostRecentShowroomVisitWorker(brand);

            // The worker always sets a queryable and a ShowroomInfo. A brand with no visits
            // therefore still gets a subscription, and the caller receives the invalid
            // placeholder.
            if (mostRecentVisitInfo == null || mostRecentVisitInfo.ShowroomVisitsQueryable == null || mostRecentVisitInfo.ShowroomInfo == null)
            {
                return new ShowroomInfo() { IsValidShowroom = false };
            }

            var key = GetMostRecentShowroomVisitKey(brand);

            // if we aren't subscribed, subscribe
            if (!mostRecentShowroomSubscriptions.ContainsKey(key))
            {
                // The callback ignores the change set and recomputes everything through
                // NotifyMostRecentShowroomVisitUpdated. It captures this brand, so the event
                // always reports this brand's market and exhibitor.
                var dataSubscription = dataSubscriptionProvider.SubscribeForUpdates<ShowroomVisit>(results: mostRecentVisitInfo.ShowroomVisitsQueryable,
                                                                                       callback: (_) =>
                {
                    if (MostRecentShowroomVisitUpdated != null)
                    {
                        NotifyMostRecentShowroomVisitUpdated(brand);
                    }
                });

                // Added under the same key checked above; Reset is the only place in this class
                // that removes these entries.
                mostRecentShowroomSubscriptions.Add(key, (IDisposable)dataSubscription);

            }

            return mostRecentVisitInfo.ShowroomInfo;
        }

        /// <summary>
        /// Called from the subscription callback. It re-queries the visits for the brand's
        /// exhibitor and raises the event with the fresh ShowroomInfo. When no handler is attached,
        /// it records an analytics event instead.
        /// </summary>
        private void NotifyMostRecentShowroomVisitUpdated(EvsaVia.OblaDor.Shared.Realm.Brand.Brand brand)
        {
            if(MostRecentShowroomVisitUpdated != null)
            {
                var mostRecentVisitInfo = GetMostRecentShowroomVisitWorker(brand);

                // we may have removed the showroomVisit in which case we have an empty showroomInfo
                if (mostRecentVisitInfo.ShowroomInfo != null && mostRecentVisitInfo.ShowroomInfo.IsValidShowroom)
                {
                    MostRecentShowroomVisitUpdated(this, new MostRecentShowroomVisitUpdatedEventArgs(brand.MarketId, brand.ShownBy.ExhibitorCoreBrandId, mostRecentVisitInfo.ShowroomInfo));
                }
            }
            else
            {
                GetAnalyticsService().TrackEvent(string.Empty, "MostRecentShowroomVisitUpdated not registered during NotifyMostRecentShowroomVisitUpdated");
            }
        }

        public Brand GetExhibitorFor(Brand brand)
        {
            // for some reason, if we don't use the pointer directly (for showrooms), we 
            // get brand IDs that are messed up
            return brand.ShownBy.MainBrand;
        }

        /// <summary>
        /// Scans every brand in the ShowroomInfo's market and returns the first one for which
        /// IsBrandShownbyAnyExhibitor is false and whose ShownBy.Id equals ExhibitorId, or null
        /// when none match.
        /// </summary>
        public Brand GetExhibitorFor(ShowroomInfo showroomInfo)
        {
            var brands = dataSource.All<Brand>().Where(b => b.MarketId == showroomInfo.MarketId);
            foreach (var brand in brands)
            {
                if (!brand.IsBrandShownbyAnyExhibitor())
                {
                    if(brand.ShownBy != null && brand.ShownBy.Id == showroomInfo.ExhibitorId)
                    {
                        return brand;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same lookup as GetExhibitorFor(ShowroomInfo), keyed by an IExhibitorInfo's MarketId and
        /// ExhibitorId.
        /// </summary>
        public Brand GetExhibitor(IExhibitorInfo exhibitor)
        {
            var brands = dataSource.All<Brand>().Where(b => b.MarketId == exhibitor.MarketId);
            foreach (var brand in brands)
            {
                if (!brand.IsBrandShownbyAnyExhibitor())
                {
                    if (brand.ShownBy != null && brand.ShownBy.Id == exhibitor.ExhibitorId)
                    {
                        return brand;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null both when no note exists and when the brand has no exhibitor info.
        /// </summary>
        public string GetShowroomNote(Brand brand)
        {
            var showroomNote = GetShowroomNoteForBrand(brand);

            return showroomNote?.Message;
        }

        /// <summary>
        /// Creates or updates the single note tied to the brand's exhibitor in the brand's market.
        /// It returns true after the commit and after ShowroomNoteUpdated is raised. It returns
        /// false when no exhibitor info exists or any step throws.
        /// </summary>
        public bool SaveShowroomNote(
            string buyerId,
            Brand brand,
            string messageToSet)
        {
            // A null message is stored as an empty string, so the saved note and the event always
            // carry a non-null message.
            var messageToSave = messageToSet ?? string.Empty;

            try
            {
                var showroomNote = GetShowroomNoteForBrand(brand);

                // No existing note for this exhibitor, so a new one is created. This requires
                // exhibitor info to link the note to.
                if (showroomNote == null)
                {
                    var exhibitorInfo = GetExhibitorInfoForBrand(brand);
                    
                    if(exhibitorInfo == null)
                    {
                        GetAnalyticsService().TrackEvent(null,
                                                         "SetShowroomNote",
                                                         $"No exhibitorInfo for brand {brand.ShownBy.ExhibitorCoreBrandId}!",
                                                         messageToSave);
                        return false;
                    }

                    showroomNote = new ShowroomNote()
                    {
                        Id = ObjectId.GenerateNewId(),
                        BuyerId = buyerId,
                        MarketId = brand.MarketId,
                        Exhibitor = exhibitorInfo,
                        Message = messageToSave
                    };

                    using (var transaction = dataSource.BeginWrite())
                    {
                        // The new note is added and committed in one transaction, so either both
                        // happen or neither does.
                        dataSource.Add(showroomNote, false);
                        transaction.Commit();
                        GetAnalyticsService().TrackEvent(null,
                                                         "SetShowroomNote",
                                                         $"Created showroom note!",
                                                         messageToSave);
                    }
                }
                else
                {
                    using (var transaction = dataSource.BeginWrite())
                    {
                        // The existing note is changed inside the write transaction so that Commit
                        // persists the new message.
                        showroomNote.Message = messageToSave;
                        transaction.Commit();
                        GetAnalyticsService().TrackEvent(null,
                                                         "SetShowroomNote",
                                                         $"Saved Note!",
                                                         messageToSave);
                    }
                }

                // Raised after either path has committed, with the normalized message.
                ShowroomNoteUpdated?.Invoke(this, new ShowroomNoteUpdatedEventArgs(buyerId, brand, messageToSave));

                return true;
            }
            catch (Exception ex)
            {
                externalLoggingService.RecordHandledException(ex);

                return false;
            }
        }

        /// <summary>
        /// Compares only the calendar date of the given value with today's UTC date, and uses the
        /// value as given without converting it. For example, 2:00 and 23:59 on the same day both
        /// count as checked in.
        /// </summary>
        private bool DoesDateTimeRepresentCheckedInState(DateTime dateTime)
        {
            return dateTime.Date == DateTime.UtcNow.Date;
        }

        /// <summary>
        /// Looks up the brand's exhibitor info, then returns the first note in the brand's market
        /// whose Exhibitor.Id matches it. It returns null when there is no exhibitor info or no
        /// matching note.
        /// </summary>
        private ShowroomNote GetShowroomNoteForBrand(Brand brand)
        {
            var exhibitorInfo = GetExhibitorInfoForBrand(brand);
            if (exhibitorInfo == null)
            {
                return null;
            }
            var showroomNotes = dataSource.All<ShowroomNote>().Where(n => n.MarketId == brand.MarketId);
            foreach (var note in showroomNotes)
            {
                if (note.Exhibitor.Id == exhibitorInfo.Id)
                {
                    return note;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the brand's ShownBy object as is, so the result is null whenever ShownBy is
        /// null.
        /// </summary>
        public ExhibitorInfo GetExhibitorInfoForBrand(Brand brand)
        {
            return brand.ShownBy;
        }

        /// <summary>
        /// Finds the brand in the given market whose exhibitor core brand id matches. It returns
        /// that brand, the market and the exhibitor's showroom with the lowest RoomId. A blank id,
        /// no matching brand, a missing market or no showrooms all give an empty
        /// MarketBrandShowroom.
        /// </summary>
        public MarketBrandShowroom GetBrandMarketAndShowroom(string coreBrandId, int? marketId)
        {
            if (string.IsNullOrWhiteSpace(coreBrandId))
            {
                return new MarketBrandShowroom();
            }

            // All brands are loaded into a list and filtered in memory by market, exhibitor and
            // core brand id.
            var brands = dataSource.All<Brand>().ToList();
            foreach (var brand in brands)
            {
                if (brand.MarketId == marketId && brand.ShownBy != null && brand.ShownBy.ExhibitorCoreBrandId == coreBrandId)
                {
                    var market = dataSource.All<Market>().FirstOrDefault(x => x.MarketId == marketId);
                    if (market != null && brand.ShownBy.Showrooms.Count > 0)
                    {
                        // Sorting by RoomId makes the chosen showroom the same regardless of the
                        // stored order.
                        var showrooms = brand.ShownBy.Showrooms.OrderBy(x => x.RoomId).ToList();
                        if (showrooms.Count > 0)
                        {
                            return new MarketBrandShowroom()
                            {
                                Market = market,
                                Showroom = showrooms[0],
                                Brand = brand
                            };
                        }
                    }
                }
            }

            return new MarketBrandShowroom();
        }
            
        /// <summary>
        /// Records a badge scan. If today's newest visit in the scanned market is already for the
        /// scanned exhibitor, a ShowroomScan is appended to that visit. Otherwise the private
        /// overload creates a new visit. A null or invalid scan result returns an invalid
        /// placeholder without writing.
        /// </summary>
        public ShowroomInfo SetRecentShowroom(MarketScanResult marketScanResult, string buyerId)
        {
            var showroomInfo = new ShowroomInfo()
            {
                IsValidShowroom = false
            };
            if (marketScanResult == null || !marketScanResult.IsValid)
            {
                return showroomInfo;
            }

            var mostRecentShowroomVisit = GetCheckedInShowroomVisit(marketScanResult.MarketId);
            if (mostRecentShowroomVisit != null &&
                mostRecentShowroomVisit.ExhibitorCoreBrandId == marketScanResult.CoreBrandId)
            {
                // The exhibitor has already been checked in today. Add a showroomScan to the existing 
                // record (necessary for number of unquie scanned badges)
                using (var transaction = dataSource.BeginWrite())
                {
                    // The scan copies its market and exhibitor from the existing visit, so it
                    // links back to that visit.
                    var newShowroomScan = new ShowroomScan
                    {
                        Id = ObjectId.GenerateNewId(),
                        ShowroomVisit = mostRecentShowroomVisit,
                        BuyerId = buyerId,
                        MarketId = mostRecentShowroomVisit.MarketId,
                        ExhibitorCoreBrandId = mostRecentShowroomVisit.ExhibitorCoreBrandId,
                        Timestamp = DateTimeOffset.UtcNow
                    };
                    mostRecentShowroomVisit.ShowroomScans.Add(newShowroomScan);
                    transaction.Commit();
                }

                GetAnalyticsService().TrackEvent(null,
                                                 "showroom scan added to recently visited showroom",
                                                 "exhibitor core brand id",
                                                 mostRecentShowroomVisit.ExhibitorCoreBrandId);

                // Rebuilt from the brands table rather than from the visit, so VisitedDate is the
                // current UTC time.
                return GetDefaultShowroomInfo(mostRecentShowroomVisit.ExhibitorCoreBrandId,
                                              mostRecentShowroomVisit.MarketId);
            }

            // The exhibitor has not been checked into yet today. Set the showroom visited 
            // using the base method.
            return SetRecentShowroom(marketScanResult.CoreBrandId, buyerId, marketScanResult.MarketId);
        }

        /// <summary>
        /// Writes a manual check-in visit for the exhibitor. It returns false only when today's
        /// newest visit in the market is already for this exhibitor, and in that case nothing is
        /// written. Exceptions are passed to the external logging service.
        /// </summary>
        public bool SetShowroomToVisited(
            string exhibitorCoreBrandId,
            string buyerId,
            int marketId)
        {
            try
            {
                var mostRecentShowroomVisit = GetCheckedInShowroomVisit(marketId);

                // If an exhibitor has already been checked into today, we need to check to 
                // ensure this exhibtor is a different exhibitor.
                if(mostRecentShowroomVisit != null &&
                   mostRecentShowroomVisit.ExhibitorCoreBrandId == exhibitorCoreBrandId)
                {
                    return false;
                }

                using (var transaction = dataSource.BeginWrite())
                {
                    // The new visit carries no scans or photos; InitialActivityType marks it as a
                    // manual check-in.
                    var showroomVisit = new ShowroomVisit
                    {
                        Id = ObjectId.GenerateNewId(),
                        BuyerId = buyerId,
                        MarketId = marketId,
                        ExhibitorCoreBrandId = exhibitorCoreBrandId,
                        Timestamp = DateTimeOffset.UtcNow,
                        InitialActivityType = "manual-checkin"
                    };

                    dataSource.Add(showroomVisit, false);
                    transaction.Commit();

                    // Raised inside the using block right after Commit, so handlers see the visit
                    // already stored.
                    ShowroomVisitCreated?.Invoke(this, new DataUpdatedEventArgs<ShowroomVisit>(showroomVisit, buyerId));

                    GetAnalyticsService().TrackEvent(null,
                                                     "manual showroom visit added",
                                                     "exhibitor core brand id",
                                                     exhibitorCoreBrandId);
                }
            }
            catch (Exception ex)
            {
                externalLoggingService.RecordHandledException(ex);
            }

            return true;
        }

        /// <summary>
        /// Builds a ShowroomInfo from the first brand in the market that has ShownBy set, for which
        /// IsBrandShownbyAnyExhibitor is false, and whose exhibitor has the given core brand id and
        /// at least one showroom. It returns an invalid placeholder when no brand qualifies.
        /// </summary>
        public ShowroomInfo GetDefaultShowroomInfo(string coreBrandId, int marketId)
        {
            var showroomInfo = new ShowroomInfo()
            {
                IsValidShowroom = false
            };
            var brands = dataSource.All<Brand>().Where(x => x.MarketId == marketId).ToList();
            foreach (var brand in brands)
            {
                if (brand.ShownBy != null &&
                    !brand.IsBrandShownbyAnyExhibitor() &&
                    brand.ShownBy.ExhibitorCoreBrandId == coreBrandId &&
                    brand.ShownBy.Showrooms != null &&
                    brand.ShownBy.Showrooms.Count > 0)
                {
                    // Location is taken from the exhibitor's first showroom in stored order, and
                    // VisitedDate is always now in UTC.
                    showroomInfo = new ShowroomInfo()
                    {
                        ExhibitorId = brand.ShownBy.Id,
                        IsValidShowroom = true,
                        ExhibitorCoreBrandId = brand.ShownBy.ExhibitorCoreBrandId,
                        VelvizaBrandId = brand.VelvizaBrandId,
                        Location = brand.ShownBy.Showrooms[0].FloorMapId,
                        MarketId = brand.MarketId,
                        ImageUrl = brand.Logo,
                        Name = brand.Name,
                        VisitedDate = DateTime.UtcNow,
                        IsOnVelvizaMarket = brand.IsVelvizaMarket
                    };
                    // Only the first qualifying brand is used.
                    break;
                }
            }

            return showroomInfo;
        }

        /// <summary>
        /// Sets the notes on the photo with the given id, searching every visit for this market and
        /// exhibitor. It stops at the first visit that holds the photo. If no visit holds it, an
        /// analytics event is recorded.
        /// </summary>
        public void SaveShowroomPhotoNotes(int marketId, string exhibitorCoreBrandId, string photoId, string notes)
        {
            try
            {
                var showroomVisits = dataSource.All<ShowroomVisit>().Where(sv => sv.MarketId == marketId && sv.ExhibitorCoreBrandId == exhibitorCoreBrandId);
                // An id string that ObjectId cannot parse throws here, and the catch below handles
                // it.
                var photoObjectId = new ObjectId(photoId);
                foreach (var showroomVisit in showroomVisits)
                {
                    if (AddNotesToShowroomVisitPhoto(showroomVisit, photoObjectId, notes))
                    {
                        return;
                    }
                }

                GetAnalyticsService().TrackEvent(null, "SaveShowroomPhotoNotes", "Couldn't find specified photo!", photoId);
            }
            catch (Exception ex)
            {
                externalLoggingService.RecordHandledException(ex);
                GetAnalyticsService().TrackEvent(null, "Exception in SaveShowroomPhotoNotes", "ExceptionMessage", ex.Message);
            }
        }

        /// <summary>
        /// Removes the photo with the given id from the first visit for this market and exhibitor
        /// that holds it. It returns true on success and false when no visit holds it or any step
        /// throws.
        /// </summary>
        public bool DeleteShowroomPhoto(int marketId, string exhibitorCoreBrandId, string photoId)
        {
            try
            {
                var showroomVisits = dataSource.All<ShowroomVisit>().Where(sv => sv.MarketId == marketId && sv.ExhibitorCoreBrandId == exhibitorCoreBrandId);
                var photoObjectId = new ObjectId(photoId);
                foreach (var showroomVisit in showroomVisits)
                {
                    if (DeleteShowroomVisitPhoto(showroomVisit, photoObjectId))
                    {
                        return true;
                    }
                }

                GetAnalyticsService().TrackEvent(null, "DeleteShowroomPhoto", "Couldn't find specified photo!", photoId);
                return false;
            }
            catch (Exception ex)
            {
                externalLoggingService.RecordHandledException(ex);
                GetAnalyticsService().TrackEvent(null, "Exception in DeleteShowroomPhoto", "ExceptionMessage", ex.Message);
                return false;
            }

        }

        /// <summary>
        /// Returns all stored photos for the brand's market and exhibitor core brand id, sorted
        /// oldest first by Timestamp, across all visits.
        /// </summary>
        public IList<ShowroomPhoto> GetShowroomPhotos(Brand brand)
        {
            var foundPhotos = dataSource.All<ShowroomPhoto>().Where(sp => sp.MarketId == brand.MarketId && sp.ExhibitorCoreBrandId == brand.ShownBy.ExhibitorCoreBrandId).OrderBy(sp => sp.Timestamp).ToList();

            return foundPhotos;
        }

        /// <summary>
        /// Attaches the photos to today's visit when that visit is for the same exhibitor.
        /// Otherwise it creates a new visit with InitialActivityType "photo" in the same
        /// transaction. It returns true only after a successful commit.
        /// </summary>
        public bool SaveShowroomPhotos(string buyerId, int marketId, string exhibitorCoreBrandId, IList<ShowroomPhoto> photos)
        {
            // Thrown before the try, so a null list reaches the caller instead of being logged.
            if (photos == null) throw new ArgumentNullException(nameof(photos));

            // The check-in lookup runs before the write transaction opens.
            var mostRecentShowroomVisit = GetCheckedInShowroomVisit(marketId);
            try
            {
                using (var transaction = dataSource.BeginWrite())
                {
                    var didCreateNewVisit = false;

                    if(mostRecentShowroomVisit == null ||
                       mostRecentShowroomVisit.ExhibitorCoreBrandId != exhibitorCoreBrandId)
                    {
                        mostRecentShowroomVisit = new ShowroomVisit()
                        {
                            Id = ObjectId.GenerateNewId(),
                            BuyerId = buyerId,
                            MarketId = marketId,
                            ExhibitorCoreBrandId = exhibitorCoreBrandId,
                            Timestamp = DateTimeOffset.UtcNow,
                            InitialActivityType = "photo"
                        };
                        dataSource.Add(mostRecentShowroomVisit, false);
                        didCreateNewVisit = true;
                    }

                    foreach (var photo in photos)
                    {
                        // Each photo is linked both ways: it points to the visit and is added to
                        // the visit's Photos list, and it takes the exhibitor id passed in.
                        photo.ShowroomVisit = mostRecentShowroomVisit;
                        photo.ExhibitorCoreBrandId = exhibitorCoreBrandId;
                        mostRecentShowroomVisit.Photos.Add(photo);
                    }

                    // A failed commit is rolled back here and the method falls through to return
                    // false. Failures outside the commit are handled by the outer catch.
                    try
                    {
                        transaction.Commit();

                        // ShowroomVisitCreated is raised only when this call created the visit;
                        // adding photos to an existing visit does not raise it.
                        if(ShowroomVisitCreated != null && didCreateNewVisit)
                        {
                            ShowroomVisitCreated(this, new DataUpdatedEventArgs<ShowroomVisit>(mostRecentShowroomVisit, buyerId));
                        }

                        if (ShowroomPhotosChanged != null)
                        {
                            // The event carries every photo of the visit, not just the new ones,
                            // minus any whose image the photo album no longer has. With no photo
                            // album service, the list is empty.
                            var photoModels = new List<ShowroomPhotoModel>();
                            foreach (var photo in mostRecentShowroomVisit.Photos)
                            {
                                if (photoAlbumService != null && photoAlbumService.ImageExists(photo.PhotoUri))
                                {
                                    photoModels.Add(new ShowroomPhotoModel(photo));
                                }
                            }
                            ShowroomPhotosChanged(this, new ShowroomPhotosChangedEventArgs(marketId, exhibitorCoreBrandId, photoModels));
                        }

                        return true;
                    }
                    catch (Exception ex)
                    {
                        transaction.Rollback();
                        GetAnalyticsService().TrackEvent(null, "Exception in SaveShowroomPhotos commit", "ExceptionMessage", ex.Message);
                    }


                }
            }
            catch (Exception ex)
            {
                externalLoggingService.RecordHandledException(ex);
                GetAnalyticsService().TrackEvent(null, "Exception in SaveShowroomPhotos", "ExceptionMessage", ex.Message);
            }

            return false;
        }


        /// <summary>
        /// Returns the first showroom of the brand's exhibitor when IsBrandShownbyAnyExhibitor is
        /// false and the exhibitor has showrooms. A null brand, null ShownBy or any other case
        /// gives null.
        /// </summary>
        public Showroom GetPrimaryBrandShowroom(Brand startingBrand)
        {
            if (startingBrand == null || startingBrand.ShownBy == null) return null;

            if (!startingBrand.IsBrandShownbyAnyExhibitor() && startingBrand.ShownBy.Showrooms != null && startingBrand.ShownBy.Showrooms.Count > 0)
            {
                return startingBrand.ShownBy.Showrooms[0];
            }
            return null;
        }

        #region ShowroomInfo
        /// <summary>
        /// The showroom may be null when the brand has no primary showroom; the ShowroomInfo
        /// constructor receives it as is.
        /// </summary>
        public ShowroomInfo GetShowroomInfo(Brand brand, ShowroomVisit showroomVisit)
        {
            var showroom = GetPrimaryBrandShowroom(brand);

            return new ShowroomInfo(photoAlbumService, brand, showroomVisit, showroom);
        }
        #endregion
        #endregion

        #region Level Two Method Implementations

        /// <summary>
        /// Finds the photo with the given id in this visit, then writes the notes, commits, records
        /// analytics and raises ShowroomPhotoNoteUpdated. It returns false, without writing, when
        /// the visit has no such photo.
        /// </summary>
        private bool AddNotesToShowroomVisitPhoto(ShowroomVisit showroomVisit, ObjectId photoObjectId, string notes)
        {
            foreach (var photo in showroomVisit.Photos)
            {
                if (photo.Id == photoObjectId)
                {
                    using (var transaction = dataSource.BeginWrite())
                    {
                        photo.Notes = notes;
                        transaction.Commit();
                        GetAnalyticsService().TrackEvent(null, "SaveShowroomPhotoNotes", "Saved Notes!", notes);
                        ShowroomPhotoNoteUpdated?.Invoke(this, new PhotoNoteUpdatedEventArgs(showroomVisit.MarketId, showroomVisit.ExhibitorCoreBrandId, photoObjectId.ToString(), notes));
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Removes the matching photo from storage, then raises ShowroomPhotosChanged with the
        /// visit's remaining photos. It returns false when the visit has no such photo.
        /// </summary>
        private bool DeleteShowroomVisitPhoto(ShowroomVisit showroomVisit, ObjectId photoObjectId)
        {
            foreach (var photo in showroomVisit.Photos)
            {
                if (photo.Id == photoObjectId)
                {
                    using (var transaction = dataSource.BeginWrite())
                    {
                        dataSource.Remove(photo, false);
                        transaction.Commit();

                        GetAnalyticsService().TrackEvent(null, "DeleteShowroomVisitPhoto", "Deleted Photo!", showroomVisit.ExhibitorCoreBrandId);

                        if (ShowroomPhotosChanged != null)
                        {
                            var photoModels = new List<ShowroomPhotoModel>();
                            foreach (var aPhoto in showroomVisit.Photos)
                            {
                                // The deleted id is skipped so that the event lists only the
                                // photos still attached.
                                if (aPhoto.Id != photoObjectId)
                                {
                                    photoModels.Add(new ShowroomPhotoModel(aPhoto));
                                }
                            }
                            ShowroomPhotosChanged(this, new ShowroomPhotosChangedEventArgs(showroomVisit.MarketId, showroomVisit.ExhibitorCoreBrandId, photoModels));
                        }

                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Like GetCheckedInShowroom, but returns the stored newest visit itself, and only when its
        /// Timestamp falls on today's UTC date. Otherwise it returns null.
        /// </summary>
        private ShowroomVisit GetCheckedInShowroomVisit(int marketId)
        {
            var visitedShowrooms = GetShowroomVisits(marketId);

            if (visitedShowrooms.Count > 0)
            {
                var mostRecentVisit = visitedShowrooms[0];

                // DateTimeOffset.DateTime gives the clock time in the stored offset. Visits
                // written here use UtcNow, so that time is already UTC.
                if (DoesDateTimeRepresentCheckedInState(mostRecentVisit.Timestamp.DateTime))
                {
                    return visitedShowrooms[0];
                }
            }

            return null;
        }

        /// <summary>
        /// Creates a visit with InitialActivityType "showroom-scan" and one initial ShowroomScan,
        /// using the market and exhibitor from GetDefaultShowroomInfo. It returns that info whether
        /// or not the write succeeds; exceptions are logged.
        /// </summary>
        private ShowroomInfo SetRecentShowroom(string coreBrandId, string buyerId, int marketId)
        {
            ShowroomInfo showroomInfo = null;
            try
            {
                showroomInfo = GetDefaultShowroomInfo(coreBrandId, marketId);

                using (var transaction = dataSource.BeginWrite())
                {
                    // PRODUCTION BUG RESOLUTION 
                    //
                    // There was a nasty bug where two identical instances of the same 
                    // showroomVisit object were added to the RealmDatabase. One had an id
                    // and other other had an id of 0. This happened because we are setting
                    // initial scan values on the showroomVisit object, to populate activity
                    // date on the recently visited screen.
                    //
                    // It was decided to move the instantiation of the correct showroomScan object 
                    // out of the ShowroomInfo method to avoid a massive change.
                    var showroomVisit = new ShowroomVisit
                    {
                        Id = ObjectId.GenerateNewId(),
                        BuyerId = buyerId,
                        MarketId = showroomInfo.MarketId,
                        ExhibitorCoreBrandId = showroomInfo.ExhibitorCoreBrandId,
                        Timestamp = DateTimeOffset.UtcNow,
                        InitialActivityType = "showroom-scan"
                    };

                    var showroomScan = new ShowroomScan()
                    {
                        Id = ObjectId.GenerateNewId(),
                        ShowroomVisit = showroomVisit,
                        BuyerId = buyerId,
                        MarketId = showroomInfo.MarketId,
                        ExhibitorCoreBrandId = showroomInfo.ExhibitorCoreBrandId,
                        Timestamp = DateTimeOffset.UtcNow
                    };

                    // The scan is added to the visit before the visit is added to the data source,
                    // and both are committed together.
                    showroomVisit.ShowroomScans.Add(showroomScan);
                    dataSource.Add(showroomVisit, false);
                    transaction.Commit();

                    if (ShowroomVisitCreated != null)
                    {
                        ShowroomVisitCreated(this, new DataUpdatedEventArgs<ShowroomVisit>(showroomVisit, buyerId));
                    }

                    GetAnalyticsService().TrackEvent(null, "showroom added to visited showroom list", "showroom name", showroomInfo.Name);
                }
            }
            catch (Exception ex)
            {
                externalLoggingService.RecordHandledException(ex);
            }

            return showroomInfo;
        }

        /// <summary>
        /// Collapses the visits into one ShowroomInfo per exhibitor core brand id. The first visit
        /// seen for an exhibitor builds the info, and later visits are merged into it. The input is
        /// newest first, so each info starts from its newest visit. An empty input or any exception
        /// gives an empty list.
        /// </summary>
        private List<ShowroomInfo> GetVisitedShowroomInfosFromShowroomVisits(IEnumerable<ShowroomVisit> orderedShowroomVisits)
        {
            if (!orderedShowroomVisits.Any()) 
            {
                return new List<ShowroomInfo>(); 
            }

            var brandService = this.dataService.GetBrandService();
            try
            {
                // The market id comes from the first visit only; all visits are assumed to share
                // it, as GetShowroomVisits guarantees.
                var marketId = orderedShowroomVisits.FirstOrDefault().MarketId;

                var visitedShowroomsDictionary = new Dictionary<string, ShowroomInfo>();
                foreach (var showroomVisit in orderedShowroomVisits)
                {
                    if (!visitedShowroomsDictionary.ContainsKey(showroomVisit.ExhibitorCoreBrandId))
                    {
                        var exhibitorBrand = brandService.GetExibitorBrand(marketId, showroomVisit.ExhibitorCoreBrandId);

                        // Visits whose exhibitor brand cannot be found are skipped. No entry is
                        // added for them, so a later visit for the same exhibitor tries the lookup
                        // again.
                        if (exhibitorBrand != null)
                        {
                            var showroomInfo = GetShowroomInfo(exhibitorBrand, showroomVisit);
                            visitedShowroomsDictionary.Add(showroomVisit.ExhibitorCoreBrandId, showroomInfo);
                        }

                    }
                    else
                    {
                        visitedShowroomsDictionary[showroomVisit.ExhibitorCoreBrandId].MergeShowroomVisitIntoShowroomInfo(photoAlbumService, showroomVisit);
                    }
                }

                var visitedShowrooms = new List<ShowroomInfo>();
                foreach (var kvp in visitedShowroomsDictionary)
                {
                    visitedShowrooms.Add(kvp.Value);
                }

                return visitedShowrooms;
            }
            catch (Exception ex)
            {
                externalLoggingService.RecordHandledException(ex);

                return new List<ShowroomInfo>();
            }
        }

        /// <summary>
        /// Pairs the combined ShowroomInfo with the live visit query it was built from, so that
        /// GetMostRecentShowroomVisit can subscribe to that query.
        /// </summary>
        class MostRecentShowroomVisitInfo
        {
            public ShowroomInfo ShowroomInfo { get; set; }

            public IOrderedQueryable<ShowroomVisit> ShowroomVisitsQueryable { get; set; }
        }

        /// <summary>
        /// Always returns an object with a non-null query, and with an invalid placeholder info
        /// when the exhibitor has no visits in the brand's market. For example, three visits build
        /// the info from the newest one and merge the older two into it.
        /// </summary>
        private MostRecentShowroomVisitInfo GetMostRecentShowroomVisitWorker(Brand brand)
        {
            var mostRecentShowroomVisitInfo = new MostRecentShowroomVisitInfo() { ShowroomInfo = new ShowroomInfo() { IsValidShowroom = false } };

            // Only check showroom visits by the exhibitor core brand.
            mostRecentShowroomVisitInfo.ShowroomVisitsQueryable = dataSource.All<ShowroomVisit>().Where(x => x.MarketId == brand.MarketId && x.ExhibitorCoreBrandId == brand.ShownBy.ExhibitorCoreBrandId).OrderByDescending(x => x.Timestamp);
            // Count() and the foreach below each run the query, so the results are read twice.
            if (mostRecentShowroomVisitInfo.ShowroomVisitsQueryable.Count() > 0)
            {
                ShowroomInfo showroomInfo = null;
                foreach (var showroomVisit in mostRecentShowroomVisitInfo.ShowroomVisitsQueryable)
                {
                    if (showroomInfo == null)
                    {
                        showroomInfo = GetShowroomInfo(brand, showroomVisit);
                        continue;
                    }

                    showroomInfo.MergeShowroomVisitIntoShowroomInfo(photoAlbumService, showroomVisit);
                }

                if(showroomInfo != null)
                {
                    // Merging can add photos in visit order, so the photos are sorted oldest first
                    // by Timestamp at the end.
                    showroomInfo.ShowroomPhotos = showroomInfo.ShowroomPhotos.OrderBy(x => x.Timestamp).ToList();
                }

                mostRecentShowroomVisitInfo.ShowroomInfo = showroomInfo;
            }

            return mostRecentShowroomVisitInfo;
        }

        /// <summary>
        /// Joins the market id and exhibitor core brand id with an underscore; for example, market
        /// 12 and core brand id "abc" give "12_abc".
        /// </summary>
        private string GetMostRecentShowroomVisitKey(Brand brand)
        {
            return string.Format("{0}_{1}", brand.MarketId, brand.ShownBy.ExhibitorCoreBrandId);
        }

        /// <summary>
        /// Returns the brands in the exhibitor's market for which IsBrandShownbyAnyExhibitor is
        /// true and whose ShownBy.Id equals the exhibitor's Id. This is the inverse of the filter
        /// used by GetExhibitor and GetDefaultShowroomInfo.
        /// </summary>
        public IList<Brand> GetAllBrandsShownBy(ExhibitorInfo exhibitor)
        {
            var brands = new List<Brand>();
            foreach (var brand in dataSource.All<Brand>().Where(b => b.MarketId == exhibitor.MarketId))
            {
                if (brand.IsBrandShownbyAnyExhibitor() && brand.ShownBy != null && brand.ShownBy.Id == exhibitor.Id)
                {
                    brands.Add(brand);
                }
            }

            return brands;
        }

        /// <summary>
        /// Disposes and clears every subscription, so the next GetMostRecentShowroomVisit call for
        /// any market and exhibitor subscribes again.
        /// </summary>
        public void Reset()
        {
            mostRecentShowroomSubscriptions.DisposeAndRemoveAll();
        }
        #endregion
    }
}
