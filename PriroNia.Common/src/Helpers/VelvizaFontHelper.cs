/*
 * Maps names to one-character strings for the glyphs of the Velviza icon font, so UI code can pick
 * an icon by name rather than by code. Every value is a const string, and GetAllValues gathers
 * them by reflection into name/value pairs, so adding or renaming a constant changes that list
 * with no other edit. Because these are constants, the compiler copies their values into each
 * assembly that uses them, so a changed value only takes effect after those assemblies are
 * rebuilt. No two constants here share a value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;


namespace PriroNia.Common.Helpers
{
	/// <summary>
	/// Provides a set of all of the font character names (keys) and their Unicode character values (values) for the custom Velviza font file.
	/// </summary>
	public static class VelvizaFontHelper
	{
		/// <summary>
		/// Empty is not an empty string. It holds one character, so String.IsNullOrEmpty returns
		/// false for it, and GetAllValues returns it like any other icon.
		/// </summary>
		public const string Empty = "\u0001";
		public const string VelvizaCalendar = "\ue900";
		/// <summary>
		/// Sits next to VelvizaCalendar by name, but its value lies after the contiguous run, near
		/// VelvizaStarz; declaration order says nothing about value order.
		/// </summary>
		public const string VelvizaCalendarEmpty = "\ue9da";
		public const string VelvizaAddFavorite = "\ue901";
		public const string VelvizaAddList = "\ue902";
		/// <summary>
		/// Names ending in V2 are separate glyphs with their own codes, not aliases of the name
		/// without the suffix.
		/// </summary>
		public const string VelvizaAddV2 = "\ue903";
		public const string VelvizaAdd = "\ue904";
		public const string VelvizaAgency = "\ue905";
		public const string VelvizaAlert = "\ue906";
		public const string VelvizaBackArrow = "\ue907";
		public const string VelvizaBuyers = "\ue908";
		public const string VelvizaCart = "\ue909";
		public const string VelvizaChannels = "\ue90a";
		public const string VelvizaCloseV2 = "\ue90b";
		public const string VelvizaClose = "\ue90c";
		public const string VelvizaConnect = "\ue90d";
		public const string VelvizaDashboard = "\ue90e";
		public const string VelvizaDirectory = "\ue90f";
		public const string VelvizaDownload = "\ue910";
		public const string VelvizaEdit = "\ue911";
		public const string VelvizaEmail = "\ue912";
		public const string VelvizaBellNotifications = "\ue913";
		public const string VelvizaGridView = "\ue914";
		public const string VelvizaHistory = "\ue915";
		public const string VelvizaHome = "\ue916";
		public const string VelvizaInfo = "\ue917";
		public const string VelvizaLineColumns = "\ue918";
		public const string VelvizaListView = "\ue919";
		public const string VelvizaLocation = "\ue91a";
		public const string VelvizaLock = "\ue91b";
		public const string VelvizaLogout = "\ue91c";
		public const string VelvizaMedia = "\ue91d";
		public const string VelvizaMoreMenu = "\ue91e";
		public const string VelvizaNotification = "\ue91f";
		public const string VelvizaOrders = "\ue920";
		public const string VelvizaPending = "\ue921";
		public const string VelvizaCheckDone = "\ue922";
		public const string VelvizaProducts = "\ue923";
		public const string VelvizaPushData = "\ue924";
		public const string VelvizaRefresh = "\ue925";
		public const string VelvizaRep = "\ue926";
		public const string VelvizaRightChevron = "\ue927";
		public const string VelvizaSearchCategory = "\ue928";
		public const string VelvizaSearchOrders = "\ue929";
		public const string VelvizaSearch = "\ue92a";
		public const string VelvizaSettings = "\ue92b";
		public const string VelvizaShareColumn = "\ue92c";
		public const string VelvizaShareV2 = "\ue92d";
		public const string VelvizaStaticNotification = "\ue92e";
		public const string VelvizaStatusReview = "\ue92f";
		public const string VelvizaSuccess = "\ue930";
		public const string VelvizaTableFilter = "\ue931";
		public const string VelvizaTrash = "\ue932";
		public const string VelvizaUpChevron = "\ue933";
		public const string VelvizaUpload = "\ue934";
		public const string VelvizaUser = "\ue935";
		public const string VelvizaVendorV2 = "\ue936";
		public const string VelvizaVendors = "\ue937";
		public const string VelvizaLogo = "\ue938";
		public const string VelvizaActiveChannel = "\ue939";
		public const string VelvizaForwardArrow = "\ue93a";
		public const string VelvizaGlobe = "\ue93b";
		public const string VelvizaHeartFilled = "\ue93c";
		public const string VelvizaHeart = "\ue93d";
		public const string VelvizaLeftChevron = "\ue93e";
		public const string VelvizaLargeQRCode = "\ue93f";
		public const string VelvizaFavorite = "\ue940";
		public const string VelvizaStatusPending = "\ue941";
		public const string VelvizaDownChevron = "\ue942";
		public const string VelvizaBinoculars = "\ue943";
		public const string VelvizaDiscoverSearch = "\ue944";
		public const string VelvizaProgressCompleted = "\ue945";
		public const string VelvizaUnlock = "\ue946";
		public const string VelvizaSignIn = "\ue947";
		public const string VelvizaFax = "\ue948";
		/// <summary>
		/// VelvizaArrowDown and VelvizaDownArrow are two different constants with different codes,
		/// as are the other arrow pairs; choose by the exact name.
		/// </summary>
		public const string VelvizaArrowDown = "\ue949";
		/// <summary>
		/// Underscores and mixed case in names like this one are kept as they stand, and
		/// GetAllValues reports the field name exactly, so renaming changes its output.
		/// </summary>
		public const string VelvizaCM_ATL_Stacked_Black = "\ue94a";
		public const string VelvizaArrowRight = "\ue94b";
		public const string VelvizaArrowUp = "\ue94c";
		public const string VelvizaBriefcase = "\ue94d";
		public const string VelvizaFilter = "\ue94e";
		public const string VelvizaCartAdd = "\ue94f";
		public const string VelvizaThreeDots = "\ue950";
		public const string VelvizaArrowsFlatten = "\ue951";
		public const string VelvizaBulletList = "\ue952";
		public const string VelvizaFilePdf = "\ue953";
		public const string VelvizaMerge = "\ue954";
		public const string VelvizaStatisticsChart = "\ue955";
		public const string VelvizaPrint = "\ue956";
		public const string VelvizaHamburger = "\ue957";
		public const string VelvizaRepDetail = "\ue958";
		public const string VelvizaUserSingleSelect = "\ue959";
		public const string VelvizaAccessDenied = "\ue95a";
		public const string VelvizaCostBoards = "\ue95b";
		public const string VelvizaPinterest = "\ue95c";
		public const string VelvizaBoards = "\ue95d";
		public const string VelvizaFacebook = "\ue95e";
		public const string VelvizaInstagram = "\ue95f";
		public const string VelvizaLinkedin = "\ue960";
		public const string VelvizaTwitter = "\ue961";
		public const string VelvizaYoutube = "\ue962";
		public const string VelvizaCcStripe = "\ue963";
		public const string VelvizaTags = "\ue964";
		public const string VelvizaCcPaypal = "\ue965";
		public const string VelvizaCcJcb = "\ue966";
		public const string VelvizaCcDinersClub = "\ue967";
		public const string VelvizaCcApplePay = "\ue968";
		public const string VelvizaCcAmazonPay = "\ue969";
		public const string VelvizaCcVisa = "\ue96a";
		public const string VelvizaCcMastercard = "\ue96b";
		public const string VelvizaCcDiscover = "\ue96c";
		public const string VelvizaCcAmex = "\ue96d";
		public const string VelvizaResetPassword = "\ue96e";
		public const string VelvizaCheck = "\ue96f";
		public const string VelvizaSearchV2 = "\ue970";
		public const string VelvizaHelpSupport = "\ue971";
		public const string VelvizaEmailAlt = "\ue972";
		public const string VelvizaShare = "\ue973";
		public const string VelvizaTutorial = "\ue974";
		public const string VelvizaDetails = "\ue975";
		public const string VelvizaPhone = "\ue976";
		public const string VelvizaDownArrow = "\ue977";
		public const string VelvizaUpArrow = "\ue978";
		public const string VelvizaCurrency = "\ue979";
		public const string VelvizaJcredit = "\ue97a";
		public const string VelvizaScan = "\ue97b";
		public const string VelvizaNoImageFound = "\ue97c";
		public const string VelvizaDocument = "\ue97d";
		public const string VelvizaNotes = "\ue97e";
		public const string VelvizaCopy = "\ue97f";
		public const string VelvizaDropdownArrow = "\ue980";
		public const string VelvizaNoCam = "\ue981";
		public const string VelvizaCam = "\ue982";
		public const string VelvizaWarning = "\ue983";
		public const string VelvizaMinusV2 = "\ue984";
		public const string VelvizaExit = "\ue985";
		public const string VelvizaStatisticsPercentage = "\ue986";
		public const string VelvizaMenu = "\ue987";
		public const string VelvizaEditV2 = "\ue988";
		public const string VelvizaChatMessages = "\ue989";
		public const string VelvizaMapMarker = "\ue98a";
		public const string VelvizaQrCode = "\ue98b";
		public const string VelvizaSignature = "\ue98c";
		public const string VelvizaAlertFilled = "\ue98d";
		public const string VelvizaCustomerFilled = "\ue98e";
		public const string VelvizaFileExportFilled = "\ue98f";
		public const string VelvizaHelpFilled = "\ue990";
		public const string VelvizaThreeDotsMore = "\ue991";
		/// <summary>
		/// The Android and iOS share icons are distinct glyphs; choosing between them by platform
		/// is left to the caller.
		/// </summary>
		public const string VelvizaShareAndroid = "\ue992";
		public const string VelvizaShareIos = "\ue993";
		public const string VelvizaTrashInCircle = "\ue994";
		public const string VelvizaLog = "\ue995";
		public const string VelvizaScanNSnap = "\ue996";
		public const string VelvizaShipping = "\ue997";
		public const string VelvizaCreditCard = "\ue998";
		public const string VelvizaLogoAm = "\ue999";
		public const string VelvizaLogoLvm = "\ue99a";
		public const string VelvizaOpenLink = "\ue99b";
		public const string VelvizaScanJm = "\ue99c";
		public const string VelvizaSnapchat = "\ue99d";
		public const string VelvizaLogotypeLvm = "\ue99e";
		public const string VelvizaLogotypeAm = "\ue99f";
		public const string VelvizaDirectionArrow = "\ue9a0";
		public const string VelvizaSearchResults = "\ue9a1";
		public const string VelvizaBadge = "\ue9a2";
		public const string VelvizaLayers = "\ue9a3";
		public const string VelvizaCheckboxFilled = "\ue9a4";
		public const string VelvizaCheckboxMinus = "\ue9a5";
		public const string VelvizaCheckboxUnchecked = "\ue9a6";
		/// <summary>
		/// The doubled prefix is part of the field name and appears that way in GetAllValues.
		/// </summary>
		public const string VelvizaVelvizaRepContact = "\ue9a7";
		public const string VelvizaVelvizaBulletList = "\ue9a8";
		public const string VelvizaImageGalleryFull = "\ue9a9";
		public const string VelvizaCheckboxChecked = "\ue9aa";
		public const string VelvizaAddToPlan = "\ue9ab";
		public const string VelvizaAddedToPlan = "\ue9ac";
		public const string VelvizaBadgeText = "\ue9ad";
		public const string VelvizaMarketPlan = "\ue9ae";
		public const string VelvizaUpDownArrows = "\ue9af";
		public const string VelvizaEditCustomSort = "\ue9b0";
		public const string VelvizaSortAlphabetical = "\ue9b1";
		public const string VelvizaBuilding = "\ue9b2";
		public const string VelvizaCustomSort = "\ue9b3";
		public const string VelvizaAtlantaSelveLixMktLogo = "\ue9b4";
		public const string VelvizaLasVegasSelveLixMktLogo = "\ue9b5";
		/// <summary>
		/// Not every name starts with Velviza; Empty, Icon12 and AMLogo don't either. Code that
		/// filters GetAllValues by that prefix skips these.
		/// </summary>
		public const string PriroNiaSelveLixLogo = "\ue9b6";
		public const string VelvizaSolidCheckmark = "\ue9b7";
		public const string VelvizaSelveLixParenthesis = "\ue9b8";
		public const string VelvizaSelveLixParenthesisInverted = "\ue9b9";
		public const string VelvizaSelveLixStoreFront = "\ue9ba";
		public const string VelvizaSelveLixTruck = "\ue9bb";
		public const string VelvizaLasVegasApparelSelveLixMktLogo = "\ue9bc";
		public const string VelvizaSelveLixLogo = "\ue9bd";
		public const string VelvizaAtlantaApparelSelveLixMktLogo = "\ue9be";
		public const string VelvizaShop = "\ue9bf";
		public const string VelvizaAtlantaApparelFormalConcurrentMktLogo = "\ue9c0";
		public const string VelvizaLasVegasApparelFormalConcurrentMktLogo = "\ue9c1";
		public const string VelvizaHPLogo = "\ue9c2";
		public const string VelvizaArrowNortheast = "\ue9c3";
		public const string VelvizaShow = "\ue9c4";
		public const string VelvizaHide = "\ue9c5";
		public const string VelvizaPlanner = "\ue9c6";
		public const string VelvizaBrands2 = "\ue9c7";
		public const string VelvizaHomer = "\ue9c8";
		public const string VelvizaInsights = "\ue9c9";
		public const string VelvizaMap01 = "\ue9ca";
		public const string Icon12 = "\ue9cb";
		public const string VelvizaCM_ATL_Horz_black = "\ue9cc";
		public const string VelvizaOnPlan = "\ue9cd";
		public const string VelvizaPhotoGallery = "\ue9ce";
		public const string VelvizaUserIcon = "\ue9cf";
		/// <summary>
		/// The code just before this one is not used, so the contiguous run ends at
		/// VelvizaUserIcon.
		/// </summary>
		public const string VelvizaFormalSelveLixMktLogo = "\ue9d1";
		/// <summary>
		/// These two values jump well above the rest, and the next two fall back below them, so the
		/// constants are not sorted by value.
		/// </summary>
		public const string VelvizaCASMRKSTK = "\uea18";
		public const string VelvizaSearchV3 = "\uea19";
		public const string VelvizaStarz = "\ue9de";
		/// <summary>
		/// Last constant; any constant added after it is picked up by GetAllValues as well.
		/// </summary>
		public const string AMLogo = "\ue9e2";

		/// <summary>
		/// Gets a list of all font names and values, reflected from the constant key/value pairs defined in this class.
		/// </summary>
		public static List<(String name, String value)> GetAllValues()
		{
			// A new list is built on every call, so callers may change the returned list without
			// affecting later calls.
			var values = new List<(String name, String value)>();
			// IsLiteral is true only for const fields and IsInitOnly only for readonly ones, so
			// this keeps the const strings and would skip any static readonly field added later.
			// GetFields does not promise declaration order, so callers should not rely on the
			// order of the list.
			var constants = typeof(VelvizaFontHelper).GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy).Where(fi => fi.IsLiteral && !fi.IsInitOnly).ToList();
			foreach (var constant in constants)
			{
				// GetRawConstantValue reads the value stored in metadata without needing an
				// instance. Every const here is a string, so the cast succeeds, but a const of
				// another type would make it throw InvalidCastException.
				values.Add((constant.Name, (String)constant.GetRawConstantValue()));
			}

			// Each entry pairs a field name, such as VelvizaCalendar, with its one-character
			// value.
			return values;
		}
	}
}
