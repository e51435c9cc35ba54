using System.Collections.Generic;
using EvsaVia.OblaDor.Realm;
using EvsaVia.OblaDor.Shared.Realm.Brand;
using PriroNia.Common.Models;
using PriroNia.DataStorage.Events;
using PriroNia.DataStorage.Models;

namespace PriroNia.DataStorage.Interfaces
{
    /// <summary>
    /// Showroom visits, notes and photos. Write methods take a buyer id and report success as a
    /// bool. Change events fire when visits, notes or photos change.
    /// </summary>
    public interface IShowroomService
    {

        /// <summary>
        /// Gets showroom visits.
        /// </summary>
        /// <returns>The showroom visits.</returns>
        /// <param name="marketId">Market identifier.</param>
        IList<ShowroomVisit> GetShowroomVisits(int marketId);

        /// <summary>
        /// Gets the visited showrooms.
        /// </summary>
        /// <returns>The visited showrooms.</returns>
        /// <param name="marketId">Market identifier.</param>
        IList<ShowroomInfo> GetVisitedShowrooms(int marketId);

        /// <summary>
        /// Checks to see if the user visited any showrooms.
        /// </summary>
        /// <returns>True if showroom visits are found. Otherwise false.</returns>
        /// <param name="marketId">Market identifier.</param>
        bool HasVisitedShowrooms(int marketId);

        /// <summary>
        /// Gets the showroom most recently visisted and considered to be checked in.
        /// </summary>
        /// <returns>The checked in showroom.</returns>
        /// <param name="marketId">Market identifier.</param>
        ShowroomInfo GetCheckedInShowroom(int marketId);

        /// <summary>
        /// Gets the exhibitor for the brand.
        /// </summary>
        /// <returns>The exhibitor for.</returns>
        /// <param name="brand">Brand.</param>
        Brand GetExhibitorFor(Brand brand);

        /// <summary>
        /// Gets the exhibitor for.
        /// </summary>
        /// <returns>The exhibitor for.</returns>
        /// <param name="showroomInfo">Showroom info.</param>
        Brand GetExhibitorFor(ShowroomInfo showroomInfo);
        
        /// <summary>
        /// Gets the exhibitor.
        /// </summary>
        /// <returns>The exhibitor.</returns>
        /// <param name="exhibitor">Exhibitor.</param>
        Brand GetExhibitor(IExhibitorInfo exhibitor);
        
        /// <summary>
        /// Returns the exhibitor info for the brand.
        /// </summary>
        /// <returns>The exhibitor info for.</returns>
        /// <param name="brand">Brand.</param>
        ExhibitorInfo GetExhibitorInfoForBrand(Brand brand);

        /// <summary>
        /// Returns any existing showroom note.
        /// </summary>
        /// <returns>Showroom user note content (notes).</returns>
        /// <param name="brand">Brand.</param>
        string GetShowroomNote(Brand brand);

        /// <summary>
        /// Saves the message.
        /// </summary>
        /// <returns>True if the messageToSet was saved, false otherwise.</returns>
        /// <param name="buyerId">Buyer identifier.</param>
        /// <param name="brand">Brand.</param>
        /// <param name="messageToSet">Message to set.</param>
        bool SaveShowroomNote(string buyerId, Brand brand, string messageToSet);

        /// <summary>
        /// Occurs when MostRecentShowroomVisit updated as a user visit 
        /// a showroom or when the MRSV is outdated
        /// </summary>
        event MostRecentShowroomVisitUpdatedEventHandler MostRecentShowroomVisitUpdated;

        /// <summary>
        /// Occurs when a showroom visit has been created.
        /// </summary>
        event DataUpdatedEventHandler<ShowroomVisit> ShowroomVisitCreated;

        /// <summary>
        /// Occurs when the user updates their notes within 
        /// a showroom detail model
        /// </summary>
        event ShowroomNoteUpdatedEventHandler ShowroomNoteUpdated;

        /// <summary>
        /// Occurs when the user updates their photo notes within 
        /// a showroom detail model
        /// </summary>
        event PhotoNoteUpdatedEventHandler ShowroomPhotoNoteUpdated;

        /// <summary>
        /// Occurs when showroom photos array has changed (add or delete)
        /// </summary>
        event ShowroomPhotosChangedEventHandler ShowroomPhotosChanged;

        /// <summary>
        /// Gets the showroom info.
        /// </summary>
        /// <returns>The showroom info.</returns>
        /// <param name="brand">Brand.</param>
        /// <param name="showroomVisit">Showroom visit.</param>
        ShowroomInfo GetShowroomInfo(Brand brand, ShowroomVisit showroomVisit);

        /// <summary>
        /// Gets the primary brand showroom.
        /// </summary>
        /// <returns>The primary brand showroom.</returns>
        /// <param name="startingBrand">Starting brand.</param>
        Showroom GetPrimaryBrandShowroom(Brand startingBrand);

        /// <summary>
        /// Gets most recient showroom visit for a brand.
        /// </summary>
        /// <returns>The most recent showroom visit.</returns>
        /// <param name="brand">Brand.</param>
        ShowroomInfo GetMostRecentShowroomVisit(Brand brand);

        /// <summary>
        /// Gets the default showroom info.
        /// </summary>
        /// <returns>The default showroom info.</returns>
        /// <param name="coreBrandId">Core brand identifier of exhibitor.</param>
        /// <param name="marketId">Market identifier.</param>
        ShowroomInfo GetDefaultShowroomInfo(string coreBrandId, int marketId);

        /// <summary>
        /// Gets market, showroom and exhibitor.
        /// </summary>
        /// <returns>The market and showroom.</returns>
        /// <param name="coreBrandId">Core brand identifier of exhibitor.</param>
        /// <param name="marketId">Market identifier.</param>
        MarketBrandShowroom GetBrandMarketAndShowroom(string coreBrandId, int? marketId);

        /// <summary>
        /// Sets most recent showroom for logged in user. Exit if all three do not exist
        /// in the system.
        /// </summary>
        /// <returns>The recent showroom.</returns>
        /// <param name="marketScanResult">Market scan result.</param>
        /// <param name="buyerId">Buyer identifier.</param>
        ShowroomInfo SetRecentShowroom(MarketScanResult marketScanResult, string buyerId);

        /// <summary>
        /// Sets a showroom or if not exist, created a new ShowroomVisit for this exhibitor.
        /// </summary>
        /// <returns>True if supplied exhibitor coreBrandId could be set to visited, false otherwise.</returns>
        /// <param name="exhibitorCoreBrandId">Exhibitor core brandId.</param>
        /// <param name="buyerId">Buyer identifier.</param>
        /// <param name="marketId">Market identifier.</param>
        bool SetShowroomToVisited(string exhibitorCoreBrandId, string buyerId, int marketId);
        
        /// <summary>
        /// Gets a list of brand objects within the exhibitor's ShowroomBrands array
        /// </summary>
        /// <returns>The all brands shown by.</returns>
        /// <param name="exhibitor">Exhibitor.</param>
        IList<Brand> GetAllBrandsShownBy(ExhibitorInfo exhibitor);

        /// <summary>
        /// Returns any existing showroom photos.
        /// </summary>
        /// <returns>The showroom photos.</returns>
        /// <param name="brand">Brand.</param>
        IList<ShowroomPhoto> GetShowroomPhotos(Brand brand);

        /// <summary>
        /// Saves a set of newly added showroom photos.
        /// </summary>
        /// <returns>True if photos added successfully. Otherwise false.</returns>
        /// <param name="buyerId">Buyer identifier.</param>
        /// <param name="marketId">Market identifier.</param>
        /// <param name="exhibitorCoreBrandId">Exhibitor core brand identifier.</param>
        /// <param name="photos">Photos.</param>
        bool SaveShowroomPhotos(string buyerId, int marketId, string exhibitorCoreBrandId, IList<ShowroomPhoto> photos);

        /// <summary>
        /// Unlike the other photo writes, this returns nothing, so callers get no success result.
        /// </summary>
        void SaveShowroomPhotoNotes(int marketId, string exhibitorCoreBrandId, string photoId, string notes);

        /// <summary>
        /// Deletes a given showroom photo.
        /// </summary>
        /// <returns>True if deleted. Otherwise false.</returns>
        /// <param name="marketId">Market identifier.</param>
        /// <param name="exhibitorCoreBrandId">Exhibitor core brand identifier.</param>
        /// <param name="photoId">Photo identifier.</param>
        bool DeleteShowroomPhoto(int marketId, string exhibitorCoreBrandId, string photoId);

        /// <summary>
        /// Resets the service by clearing out all received documents from 
        /// the store.
        /// </summary>
        void Reset();
    }
}
