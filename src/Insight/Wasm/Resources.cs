/*
 * Gathers the UI's fixed text, colors, parameter names, validation patterns and interop
 * identifiers as static members of nested classes, so other code refers to them by name instead of
 * repeating literals. Palette, Messages, Labels and Validations derive from BaseValueOnly and have
 * private constructors, so only each class itself can create instances. Parameters, NetInteropRefs
 * and JsInteropRefs hold only string constants. Strings containing {0} or {1} are composite format
 * strings: they must go through a formatting call with enough arguments, or formatting throws.
 */
using DraveRa.Core;

namespace DraveRa.Insight.Wasm;

/// <summary>
/// Defines selected string resources for supporting localized text.
/// </summary>
internal static class Resources
{
    /// <summary>
    /// Six-digit hex RGB colors: two general colors, a three-level rating scale and a five-level
    /// maturity scale. Low and Collaborative carry the same value.
    /// </summary>
    internal sealed class Palette : BaseValueOnly
    {
        private Palette(string value) : base(value) { }

        internal static Palette Primary = new("#4D34D0");
        internal static Palette Secondary = new("#9DA8B0");

        internal static Palette High = new("#EA3358");
        internal static Palette Medium = new("#F19E36");
        internal static Palette Low = new("#1DBE73");

        internal static Palette Initial = new("#84929C");
        internal static Palette Developing = new("#CED4D8");
        internal static Palette Defined = new("#715DD9");
        internal static Palette Tested = new("#A599E7");
        internal static Palette Collaborative = new("#1DBE73");

        /// <summary>
        /// Builds a new list on every call in the order High, Medium, Low, with the optional color
        /// appended last. For example, Rating(Palette.Secondary) yields four values ending in
        /// #9DA8B0, while Rating() yields three.
        /// </summary>
        internal static IEnumerable<string> Rating(Palette? color = null)
        {
            List<string> list = new() { High.Value, Medium.Value, Low.Value };
            if (color is not null) list.Add(color.Value);
            return list;
        }

        /// <summary>
        /// Follows the same pattern as Rating, with the five maturity colors in order from Initial
        /// to Collaborative. Reordering them changes which color a caller receives at each index.
        /// </summary>
        internal static IEnumerable<string> Maturity(Palette? color = null)
        {
            List<string> list = new() { Initial.Value, Developing.Value, Defined.Value, Tested.Value, Collaborative.Value };
            if (color is not null) list.Add(color.Value);
            return list;
        }
    }

    /// <summary>
    /// User-facing status and error sentences. Some embed HTML anchors, which appear as links only
    /// when the text is rendered as markup rather than as plain text.
    /// </summary>
    internal sealed class Messages : BaseValueOnly
    {
        private Messages(string value) : base(value) { }

        internal static Messages NotFound = new("Sorry, there is nothing at this address.");
        internal static Messages NotAuthorized = new("You are not authorized to access this resource.");

        internal static Messages Authorizing = new("Establishing a secure connection...");
        internal static Messages LogInError = new("There was an error trying to log you in.");
        internal static Messages LoggingOut = new("Logging out...");
        internal static Messages LogOutError = new("There was an error trying to log you out.");
        internal static Messages LoggedOut = new("You are logged out.");
        internal static Messages CreatingProfile = new("Registering...");
        internal static Messages LoadingProfile = new("Loading the profile...");

        internal static Messages NotGranted = new("Access not granted");
        /// <summary>
        /// {0} appears twice, in the link target and in the link text, so a single argument fills
        /// both. The target is written with HTML character references, which a browser resolves
        /// before following the link.
        /// </summary>
        internal static Messages ErrorContact = new("Optional: email a screen shot to <a href=\"&#109;&#097;&#105;&#108;&#116;&#111;&#058;{0}?subject=Customer Portal Failure\">{0}</a> so that NORRELIX will be aware of the issue.");
        /// <summary>
        /// Starts with a space so it can be appended directly after another sentence. {0} takes the
        /// button's caption and {1} adds trailing text after the request to retry.
        /// </summary>
        internal static Messages ErrorRetry = new(" Please click the {0} button and try again. {1}");
        internal static Messages InfoContact = new("You may contact NORRELIX Support at <a href=\"&#109;&#097;&#105;&#108;&#116;&#111;&#058;{0}\">{0}</a>.");

        internal static Messages SignUpProcess = new("Your account is being set up. This usually takes just a minute or less.");
        internal static Messages SignUpSuccess = new("Thank you for registering with DraveRa (NORRELIX). You will receive a welcome email in the next 30 minutes with instructions for logging in.");
        internal static Messages SignUpApproval = new("Thank you for registering with DraveRa (NORRELIX). We are taking care of your request and you will receive an email shortly with login instructions.");
        /// <summary>
        /// Ends with {0}, so formatting appends a further sentence after the explanation.
        /// </summary>
        internal static Messages SignUpNoDomain = new("Please check that you entered your email address correctly. If so, your organization is not yet set up. {0}");

        internal static Messages Confidential = new("Confidential");
        internal static Messages InternalUse = new("For Internal Use Only");
        internal static Messages LoadingData = new("Loading data...");

        internal static Messages NoFeature = new("This feature is not available.");
        internal static Messages NoDisasters = new("No disasters near the monitored sites");
        internal static Messages NoCompanyNews = new("No recent company news");
        internal static Messages NoGeneralNews = new("No recent general threat news");
        internal static Messages NoReports = new("No reports available");

        /// <summary>
        /// The three download messages place {0} first, so the formatted argument opens the
        /// sentence as its subject.
        /// </summary>
        internal static Messages DownloadingFile = new("{0} will be ready in a few moments...");
        internal static Messages DownloadSuccess = new("{0} is successfully downloaded.");
        internal static Messages DownloadError = new("{0} could not be downloaded, please try again later.");
    }

    /// <summary>
    /// Short UI captions and tooltip texts. Several keep leading or trailing spaces, or {0}
    /// placeholders, that carry into the output when the text is concatenated or formatted.
    /// </summary>
    internal sealed class Labels : BaseValueOnly
    {
        private Labels(string value) : base(value) { }

        internal static Labels SignUpKnownHeader = new("Please enter your name and confirm.");
        internal static Labels SignUpUnknownHeader = new("Please enter your name, organization and confirm.");
        internal static Labels SignUpConfirm = new("I confirm that this is my contact information and organization.");

        internal static Labels ServiceTermsLabel = new("Terms of Service");
        internal static Labels ServiceTermsTitle = new("Open Terms of Service in a separate page");
        internal static Labels ServiceTermsAccepted = new("Yes, I accept the Terms of Service");
        internal static Labels ServiceTermsAgreed = new("I have read and agree to the Terms of Service");

        internal static Labels MenuPrevent = new("Prevent");
        internal static Labels MenuTransparency = new("Transparency");
        internal static Labels MenuRespond = new("Respond");
        internal static Labels MenuNews = new("News");
        internal static Labels MenuFinancial = new("Financial");
        internal static Labels MenuTraining = new("Training/FAQ");
        internal static Labels MenuSettings = new("Settings");
        internal static Labels MenuAccounts = new("Accounts");
        internal static Labels MenuUpgrades = new("Upgrade Offer");
        internal static Labels MenuCollapse = new("Collapse sidebar");
        internal static Labels MenuExpand = new("Expand sidebar");

        internal static Labels SearchCompany = new("Enter company name, ticker or number");
        internal static Labels SearchDisaster = new("Enter disaster name or month");
        internal static Labels SearchFilter = new("Enter name or category");
        internal static Labels SearchContact = new("Enter name, job title or email");
        internal static Labels SearchCompanyStory = new("Enter company, topic, date, month, or year");
        internal static Labels SearchGeneralStory = new("Enter topic, port, union, date, month, or year");

        internal static Labels HeaderHome = new("Home");
        internal static Labels HeaderAccept = new("Accept");
        internal static Labels HeaderAgree = new("Agree");
        internal static Labels HeaderConfirm = new("Confirm");
        internal static Labels HeaderContinue = new("Continue");
        internal static Labels HeaderLogout = new("Log out");
        internal static Labels HeaderAdd = new("Add");
        internal static Labels HeaderDelete = new("Delete");
        internal static Labels HeaderSave = new("Save");
        internal static Labels HeaderCancel = new("Cancel");
        internal static Labels HeaderSelectAll = new("Select All");
        internal static Labels HeaderUnselectAll = new("Select None");
        internal static Labels HeaderUnselectCompany = new("Deselect All ");
        internal static Labels HeaderUnselectCategory = new("Deselect All Categories");
        internal static Labels HeaderReports = new("Reports");
        internal static Labels HeaderRecommendations = new("Recommendations");
        internal static Labels HeaderIcons = new("Icons");
        internal static Labels HeaderSites = new("Sites");
        internal static Labels HeaderMap = new("Map");
        internal static Labels HeaderHybrid = new("Hybrid");
        /// <summary>
        /// {0} precedes the word Settings, so formatting with "Account" gives "Account Settings".
        /// </summary>
        internal static Labels HeaderSettings = new("{0} Settings");
        /// <summary>
        /// Begins with a space, so it stays separated from text placed immediately before it.
        /// </summary>
        internal static Labels HeaderCompanies = new(" Filters");
        internal static Labels HeaderCompaniesByName = new("By Name");
        internal static Labels HeaderCompaniesByCategory = new("By Category");
        internal static Labels HeaderAlerts = new("Alerts");
        internal static Labels HeaderNews = new("News Filters");
        internal static Labels HeaderAccounts = new("Manage Accounts");
        internal static Labels HeaderNewAccount = new("New Account");
        internal static Labels HeaderEditAccount = new("Account Details");
        internal static Labels HeaderDeleteConfirmation = new("Delete Confirmation");

        internal static Labels NotFound = new("Not found");
        internal static Labels BackToSummary = new("Back to Summary");

        /// <summary>
        /// {0} fills in the view name, so "Map" gives "Show Map view".
        /// </summary>
        internal static Labels ViewType = new("Show {0} view");
        internal static Labels FullScreen = new("Maximize or minimize window");
        internal static Labels ShowReports = new("List reports");
        internal static Labels ShowRecommendations = new("Show recommendations");

        internal static Labels CreateRecord = new("Create a new record");
        internal static Labels DeleteRecord = new("Delete the record");
        internal static Labels SaveRecordChanges = new("Save changes");
        internal static Labels CancelRecordChanges = new("Cancel changes");
        internal static Labels DeleteConfirmation = new("Are you sure that you want to delete the record ?");

        internal static Labels SelectTime = new("Select a time");
        internal static Labels SelectAllItems = new("Select all items");
        internal static Labels UnselectAllItems = new("Deselect all items");

        internal static Labels OpenSettings = new("Open account settings");
        internal static Labels ResetPassword = new("Change password");
        internal static Labels Logout = new("Log out");

        internal static Labels RefreshView = new("Retrieve the latest data");
        internal static Labels SaveToFile = new("Save to a file");
        internal static Labels ToggleType = new("Show {0} values");
        internal static Labels OpenRiskReport = new("Produce company assessment report");
        /// <summary>
        /// The 0% custom format multiplies the argument by 100 and rounds to a whole percent, so
        /// 0.256 gives "Disruptions cut 26% to date". The argument must therefore be a fraction,
        /// not an already scaled percentage.
        /// </summary>
        internal static Labels DisruptionsCutToDate = new("Disruptions cut {0:0%} to date");
        /// <summary>
        /// Uses the same percent format, so 1 gives "Cut 100% when actions completed".
        /// </summary>
        internal static Labels DisruptionsCutNoGaps = new("Cut {0:0%} when actions completed");

        internal static Labels ShowDisaster = new("Zoom to the location on the map");
        internal static Labels OpenDisaster = new("Open the details in a separate page");

        internal static Labels ShowStory = new("Open the article details");
        internal static Labels OpenArticle = new("Open the article in a separate page");
        /// <summary>
        /// The leading space keeps this label apart from an icon or word placed right before it.
        /// </summary>
        internal static Labels FullArticle = new(" Full article");

        internal static Labels RelevantArticle = new("Good");
        internal static Labels IrrelevantArticle = new("Irrelevant");

        internal static Labels ResetMap = new("Reset the map to defaults");
        internal static Labels RoadMap = new("Show road map");
        internal static Labels HybridMap = new("Show satellite map with street names");
        internal static Labels MaximizeMap = new("Maximize map view");
        internal static Labels MinimizeMap = new("Restore original map view");
        internal static Labels ViewMapMenu = new("Choose icons and sites to display on map");
        internal static Labels CloseMapMenu = new("Close the menu");
        internal static Labels CollapseMapMenu = new("Collapse the menu");
        internal static Labels ExpandMapMenu = new("Expand the menu");
        internal static Labels AddMapPin = new("Click this icon and drag or click map to drop a pin");

        internal static Labels SearchPlace = new("Enter address or place");
        internal static Labels SearchCompanyOnly = new("Enter company name or code");
        internal static Labels SearchCompanyOrProduct = new("Enter company or product");
        internal static Labels SelectCategory = new("Select items");
        internal static Labels SearchCategory = new("Search items");
        internal static Labels OpenSiteReport = new("Produce site details report for the area");
        internal static Labels OpenPartReport = new("Produce product details report for the area");
        internal static Labels ShowSiteSubtier = new("Show or hide sub-tier relationships");
        internal static Labels AnalyzeGeoRisks = new("Produce risk ratings report for the area");

        internal static Labels ViewSitesWithDisaster = new("Current Disasters with Sites in Area, including future Forecast area");
        internal static Labels ViewSitesNoDisaster = new("Current Disasters with No Sites");
        internal static Labels ViewHistoricalDisaster = new("Historical Disasters");
        internal static Labels ViewGeopoliticalFootprint = new("Geopolitical Footprint");
        internal static Labels ViewEntityConflicts = new("Regional Conflict Areas");
        internal static Labels ViewEntityShippings = new("Shipping Choke Points");
        
        internal static Labels GroupIncident = new("Disasters with Sites");
        internal static Labels GroupForecast = new("Forecasted Disasters");

        internal static Labels PrefixChanged = new("It was changed");
        internal static Labels PrefixSubmitted = new("It was submitted");

        /// <summary>
        /// These hint prefixes end with a space because they open a sentence that appended text
        /// completes. Without the space, the last word would run into the appended text.
        /// </summary>
        internal static Labels PrefixAccmHint = new("Shows the proportion of ");
        internal static Labels PrefixAnalysisHint = new("Analyzes ");
        internal static Labels PrefixTrendHint = new("Highlights trends in ");
        internal static Labels PrefixDrilldownHint = new("Run the ");

        internal static Labels PrefixSubscribe = new("Subscribe");
        internal static Labels PrefixUnsubscribe = new("Unsubscribe");
    }

    /// <summary>
    /// Parameter name strings. Action, state, error, error_description and login_hint match names
    /// defined by OAuth 2.0 and OpenID Connect.
    /// </summary>
    internal sealed class Parameters
    {
        public Parameters() { }

        internal const string Action = "action";
        internal const string State = "state";
        internal const string Error = "error";
        internal const string ErrorDescription = "error_description";
        internal const string LoginHint = "login_hint";

        internal const string Message = "message";
        internal const string Token = "token";
        internal const string Data = "data";
        /// <summary>
        /// Flag, Identifier, CompanyName and EmailAddress use abbreviated keys. Changing one of
        /// these strings means a value written under the old key is no longer found by code that
        /// reads the new key.
        /// </summary>
        internal const string Flag = "f";
        internal const string Identifier = "id";
        internal const string CompanyName = "cmp";
        internal const string EmailAddress = "em";
    }

    /// <summary>
    /// Regular expressions and message templates for input checks. Every member is a constant or a
    /// static array, so the private constructor is never called within the class.
    /// </summary>
    internal sealed class Validations : BaseValueOnly
    {
        private Validations(string value) : base(value) { }
        #region Constants

        /// <summary>
        /// \A and \z anchor the whole string, so no text may come before or after, not even the
        /// trailing newline that $ would allow. The local part is runs of letters, digits, _, + or
        /// - separated by single dots, and segments after the first may also contain an apostrophe.
        /// After @ come letter, digit or hyphen labels joined by dots, ending in a final label of 2
        /// to 10 letters, so a value with no dot after @ fails.
        /// </summary>
        internal const string RegexEmailAddress = @"\A[a-zA-Z\d_\+-]+(\.[\x27a-zA-Z\d_\+-]+)*@[a-zA-Z\d-]+(\.[a-zA-Z\d-]+)*\.([a-zA-Z]{2,10})\z";
        /// <summary>
        /// Allows only space, apostrophe, hyphen, period and ASCII letters, with at least one
        /// character, so digits or accented letters fail.
        /// </summary>
        internal const string RegexLatinName = @"\A[\x20\x27\x2D\x2Ea-zA-Z]+\z";
        /// <summary>
        /// The first alternative matches the empty string, so an empty value passes. Otherwise
        /// every character must be printable ASCII, from space through tilde, so tabs and line
        /// breaks fail.
        /// </summary>
        internal const string RegexLatinValue = @"(\A\z|\A[\u0020-\u007e]+\z)";
        /// <summary>
        /// Digits only, 6 to 15 of them, so a plus sign, spaces or dashes fail. In .NET, \d also
        /// matches non-ASCII decimal digits unless RegexOptions.ECMAScript is set.
        /// </summary>
        internal const string RegexPhoneNumber = @"\A\d{6,15}\z";
        /// <summary>
        /// Same form as the phone number pattern, but with 1 to 8 digits.
        /// </summary>
        internal const string RegexPhoneExtension = @"\A\d{1,8}\z";

        internal const string GenericRequiredValue = "The value is required.";
        /// <summary>
        /// The generic length templates use only {1}, so a formatting call must still pass an
        /// argument at index 0, or string.Format throws a FormatException.
        /// </summary>
        internal const string GenericMinLength = "The value must be at least {1} characters in length.";
        internal const string GenericMaxLength = "The value must not exceed {1} characters in length.";

        internal const string GenericLatinValue = "The value is not valid. Only Latin characters, numbers and symbols are allowed.";

        /// <summary>
        /// Field templates take the field name as {0} and, for the length checks, the limit as {1}.
        /// For example, FieldMaxLength with "Name" and 50 gives "Name must not exceed 50 characters
        /// in length."
        /// </summary>
        internal const string FieldRequiredValue = "{0} is required.";
        internal const string FieldInvalidValue = "{0} is not valid. Please enter a valid value.";
        internal const string FieldInvalidDomain = "{0} is not valid. The value does not belong to a valid domain for this company.";
        internal const string FieldMinLength = "{0} must be at least {1} characters in length.";
        internal const string FieldMaxLength = "{0} must not exceed {1} characters in length.";

        internal const string FieldLatinName = "{0} is not valid. Only Latin characters and symbols (' - .) are allowed.";
        internal const string FieldLatinValue = "{0} is not valid. Only Latin characters, numbers and symbols are allowed.";

        internal const string FieldEmailAddress = "{0} is not valid. The value must be a valid email address.";
        internal const string FieldPhoneNumber = "{0} in not valid. The value must be a number that has from 6 to 15 digits.";
        internal const string FieldPhoneExtension = "{0} in not valid. The value must be a number that has from 1 to 8 digits.";

        /// <summary>
        /// Lowercase filler answers, including misspellings and both slash directions. Because
        /// every entry is lowercase, an exact comparison matches only input that has been
        /// lowercased first.
        /// </summary>
        internal static string[] ListBlankInvalid =
        {
            "no",
            "none",
            "n a",
            "na",
            "not applicable",
            "notapplicable",
            "not applicible",
            "not aplicable",
            "blank",
            "n/a",
            "n\\a",
            "not\\applicable",
            "not/applicable"
        };

        #endregion
    }

    /// <summary>
    /// Identifiers passed as plain strings across the interop boundary. The compiler cannot check
    /// them, so each must match its counterpart exactly, including case.
    /// </summary>
    internal sealed class NetInteropRefs
    {
        public NetInteropRefs() { }

        internal const string ToastShowMessage = "ShowMessage";
        internal const string MapPushpinAdded = "PushpinAdded";
        internal const string MapInfoTipClicked = "InfoTipClicked";
    }

    /// <summary>
    /// Each function identifier is ModuleName, a dot and a function name, concatenated at compile
    /// time. BottomToolbar is therefore "WasmUiHelper.bottomToolbar", and changing ModuleName
    /// renames all of them together.
    /// </summary>
    internal sealed class JsInteropRefs
    {
        public JsInteropRefs() { }
        internal const string ModuleName = "WasmUiHelper";
        internal const string BottomToolbar = ModuleName + ".bottomToolbar";
        internal const string ClickTab = ModuleName + ".clickTab";
        internal const string UpdateContent = ModuleName + ".updateContent";
        
        internal const string IsFullScreenDisabled = ModuleName + ".isFullScreenDisabled";
        internal const string IsFullScreenActive = ModuleName + ".isFullScreenActive";
        internal const string OpenFullScreen = ModuleName + ".openFullScreen";
        internal const string CloseFullScreen = ModuleName + ".closeFullScreen";

        internal const string PrepareMapPushpin = ModuleName + ".prepareMapPushpin";
        internal const string PrepareMapInfoTip = ModuleName + ".prepareMapInfoTip";
        internal const string PrepareMapLegend = ModuleName + ".prepareMapLegend";
        internal const string PrepareMapMessage = ModuleName + ".prepareMapMessage";

        internal const string OpenReport = ModuleName + ".openReport";
        internal const string DownloadFile = ModuleName + ".downloadFile";
        internal const string OpenLink = ModuleName + ".openLink";
        internal const string RenderRecaptcha = ModuleName + ".renderRecaptcha";
    }
}
