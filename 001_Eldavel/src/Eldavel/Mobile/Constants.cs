/*
 * Supplies fixed values shared across the mobile app: menu and heading captions, alert, validation
 * and error texts, date format patterns, image file names, numeric codes, colours, HTTP values and
 * regular expressions. Everything sits on one static class with no methods and no mutable state,
 * so callers read members directly and nothing has to be called first. Menu captions at the top
 * are compile-time const, while the rest are static readonly fields set once by the type
 * initializer. Several texts are composite format strings whose {0} or {1} placeholders a caller
 * fills through string.Format before display.
 */
using System;

namespace Eldavel.Mobile
{
    /// <summary>
    /// Being static, the class cannot be instantiated or derived from. The runtime runs its type
    /// initializer before any static readonly field is read, and that initializer assigns the
    /// fields in declaration order. No field's initializer refers to another field, so that order
    /// never changes a value.
    /// </summary>
    public static class Constants
    {
        #region MENU_ITEMS
        /// <summary>
        /// Unlike most members here, these menu captions are const. Their text is copied into every
        /// assembly that uses them at compile time, so changing one needs those assemblies rebuilt.
        /// Because they are constants, they can be used where a constant expression is required,
        /// such as switch case labels and attribute arguments.
        /// </summary>
        public const string HEADING_APPTITLE = "Zallazo Manager";

        public const string MENU_SYNCHRONISE = "Synchronise";

        public const string MENU_SELECTCLIENT = "Select Client";

        public const string MENU_MARKNOACCESS = "Mark No Access";

        public const string MENU_TASKSIGNATURE = "Task Signature";

        public const string MENU_ASSETBARCODES = "Asset Barcodes";

        public const string MENU_SIGNOUT = "Sign Out";

        public const string MENU_BACK = "Back";

        public const string MENU_BULKTASKCOMPLETE = "Bulk Task Complete";
        #endregion MENU_ITEMS

        #region FORMATTING
        /// <summary>
        /// Custom .NET date pattern giving a four-digit year, two-digit month and two-digit day
        /// with no separators, eight characters in all. The fields run from largest to smallest
        /// with zero padding, so ordinal string order of the results matches date order.
        /// </summary>
        public static readonly string FORMAT_DATEFILE = "yyyyMMdd";

        /// <summary>
        /// In .NET custom formats '/' is replaced by the formatting culture's date separator and
        /// ':' by its time separator, so output can differ between cultures unless an invariant
        /// culture is passed. HH is the zero-padded 24-hour clock, and the spaced hyphen is copied
        /// literally.
        /// </summary>
        public static readonly string FORMAT_DATETIME = "yyyy/MM/dd - HH:mm";

        /// <summary>
        /// Day comes before month, so text parsed back with this pattern is read as day/month/year.
        /// The same '/' and ':' culture rule applies, and with single-character separators the
        /// output is sixteen characters.
        /// </summary>
        public static readonly string FORMAT_DATEDISPLAY = "dd/MM/yyyy HH:mm";

        /// <summary>
        /// Date-only form of FORMAT_DATEDISPLAY; with a single-character separator it yields ten
        /// characters.
        /// </summary>
        public static readonly string FORMAT_DATEONLYDISPLAY = "dd/MM/yyyy";

        /// <summary>
        /// Fourteen digits from year down to second with no separators, so like FORMAT_DATEFILE it
        /// sorts correctly as plain text.
        /// </summary>
        public static readonly string FORMAT_DATETIMEDEFAULT = "yyyyMMddHHmmss";

        /// <summary>
        /// 'T' is not a .NET format specifier and is copied as is, while fff writes milliseconds as
        /// three digits. The pattern has no offset or zone specifier, so the string alone does not
        /// tell which time zone a value belongs to. With single-character separators the output is
        /// 23 characters, and ':' is still the culture's time separator.
        /// </summary>
        public static readonly string FORMAT_DATETIMESYNC = "yyyy-MM-ddTHH:mm:ss.fff";

        /// <summary>
        /// Zero is not a date or time specifier, so '.000' is written literally and every result
        /// ends in .000 whatever the milliseconds are. The '/' and ':' are culture separators, as
        /// in the other patterns.
        /// </summary>
        public static readonly string FORMAT_DATESAVEFORMAT = "dd/MM/yyyy HH:mm:ss.000";

        #endregion FORMATTING

        #region NOTIFICATION
        public static readonly string NOTIFY_NEWAUDITS = "New Tasks have arrived on your device";

        public static readonly string NOTIFY_PENDINGUPLOADS = "You have Tasks waiting to be uploaded, please synchronise as soon as possible";
        #endregion NOTIFICATION

        #region ALERT MESSAGES
        /// <summary>
        /// ALERT_ texts can be shown exactly as written, except the group starting at
        /// ALERT_MAXLENGTH, which carry a {0} placeholder that must be filled first.
        /// </summary>
        public static readonly string ALERT_CHANGESSAVED = "Changes saved";

        public static readonly string ALERT_NOTHINGSAVED = "Nothing was saved";

        public static readonly string ALERT_ASSETSAVED = "Asset details saved";

        public static readonly string ALERT_DELETEPHOTO = "Delete this Photo?";

        public static readonly string ALERT_SIGNEDOUT = "You have now signed out";

        public static readonly string ALERT_ASSETDELETED = "Asset details deleted";

        public static readonly string ALERT_ASSETNOTSAVED = "Asset details not saved";

        public static readonly string ALERT_TITLE_YOUMUSTSYNC = "Sync before sign out";

        public static readonly string ALERT_PUSHSAVECHANGES = "Please save the changes";

        public static readonly string ALERT_SCHEMATICEMPTY = "Schematic table is empty";

        public static readonly string ALERT_TASKNOACCESS = "Tasks completed - No Access";

        public static readonly string ALERT_NOACCESSTOBUILDING = "No Access To Building";

        public static readonly string ALERT_CANNOTSIGNIN = "Cannot sign in at this time";

        public static readonly string ALERT_ONEMORECLICK = "App info with one more click...";

        public static readonly string ALERT_AUDITCOMPLETE = "Building Audit is now complete";

        public static readonly string ALERT_ASSETNOACCESS = "Asset has been marked [No Access]";

        public static readonly string ALERT_ERRORDURINGLOGIN = "An error occurred during sign in";

        public static readonly string ALERT_PLEASESELECTTHEBUILDING = "Please select the building";

        public static readonly string ALERT_INVALIDEMAILANDPWD = "Invalid email address or password";

        public static readonly string ALERT_BUILDINGNOACCESS = "Building has been marked [No Access]";

        public static readonly string ALERT_CONFIRMDELETENOTE = "You won't be able to recover this Note";

        public static readonly string ALERT_CONFIRMDELETEIMAGE = "You won't be able to recover this Photo";

        public static readonly string ALERT_INCOMPLETEASSETLIST = "The following audits must be completed";

        public static readonly string ALERT_SAVECHANGES = "Do you want to exit without saving your changes?";

        public static readonly string ALERT_PLEASESELECTATLEASTTHEBUILDING = "Please select atleast one task";

        public static readonly string ALERT_CHECKINTERNETCONNECTIVITY = "Please check your internet connectivity";

        public static readonly string ALERT_CLOSEAUDIT = "This will complete the Audit on this Building. Continue?";

        public static readonly string ALERT_REQUESTTOENABLEPERMISSION = "Kindly enable all required permissions.";

        public static readonly string ALERT_CLOSEASSETAUDIT = "This will complete the Audit on this Asset. Continue?";

        public static readonly string ALERT_CANNOTSYNC = "Cannot sync at this time, please check internet connection";

        public static readonly string ALERT_AUDITCOMPLETECANNOTADDNOTE = "Cannot add note when the audit is completed";

        /// <summary>
        /// Same text as ALERT_CLOSEAUDIT, but held in a separate field, so editing one leaves the
        /// other unchanged.
        /// </summary>
        public static readonly string ALERT_CLOSEAUDITMSG = "This will complete the Audit on this Building. Continue?";

        public static readonly string ALERT_AUDITCOMPLETECANNOTADDPHOTO = "Cannot add photo when the audit is completed";

        public static readonly string ALERT_UNABLETOPROCESSASSET = "Unable to process, selected asset is not available on DB";

        public static readonly string ALERT_SYNCRUNNING = "Sync already running, please wait for the current sync to complete";

        public static readonly string ALERT_TURNONWIFI = "Cannot sync at this time, please check internet connection [Turn on WIFI]";

        public static readonly string ALERT_ASSETCONFIRMSAVE = "Are you sure all Assets have been audited and Observations recorded?";

        public static readonly string ALERT_WARNUSERSYNCNOTCOMPLETEDCONFORMATION = "The sync has not completed. Do you wish to proceed?";

        public static readonly string ALERT_CLOSETASKAUDIT = "Mark all current tasks as completed?(Click No if a visit is to be rearranged)";

        public static readonly string ALERT_CANNOTSENDFORGOTTENPASS = "Cannot send password reminder at this time, please check internet connection";

        public static readonly string ALERT_SYNCREQUIREDTOLOGOUT = "You have completed Tasks waiting to be uploaded. Please synchronise before you sign out";

        public static readonly string ALERT_CLOSETASKNOACCESSAUDIT = "Mark all current Tasks for this Asset as Completed? (Click No if a visit is to be rearranged)";

        public static readonly string ALERT_MAXIMUMASSETPHOTOSREACHED = "Maximum number of photos for this asset reached. Please delete one and retake if necessary";

        public static readonly string ALERT_ASSETCONFIRMDELETE = "Are you sure? All details will be deleted including Observations and Photos associated with this Asset";

        public static readonly string ALERT_DELETEINCOMPLETEAUDITCONFORMATION = "If a Task is unfinished it's details will be Deleted. Are you sure you want to sign out?";

        public static readonly string ALERT_MAXIMUMBUILDINGPHOTOSREACHED = "Maximum number of photos for this building reached. Please delete one and retake if necessary";

        public static readonly string ALERT_PROBLEMUPLOADING = "There was a problem uploading your Task. All Tasks must be uploaded in order to Sign Out, please try again.";

        public static readonly string ALERT_COMPLETEINCIDENT = "The Incident has been saved sucessfully";

        public static readonly string ALERT_ADDBARCODE = "Do you want to include the barcode ?";

        public static readonly string ALERT_CHANGEBARCODE = "Do you want to change the barcode ?";

        public static readonly string ALERT_ASSETREQUEST = "Do you want to overide the existing AssetId for the Asset Request?";

        public static readonly string ALERT_DELETEASSETREQUEST = "Do you want to delete the Asset Request ?";

        public static readonly string ALERT_LEAVEPAGE = "Do you want to leave the Page?";

        public static readonly string ALERT_LEAVECOURSE = "Do you want to leave the course?";

        public static readonly string ALERT_COMPLETEDCOURSEEXIST = "Already you completed selected course.";

        public static readonly string ALERT_DELETESAMPLE = "Deleting the sample will delete newly created Site/Building/Asset. Are you sure you want to delete the sample?";

        public static readonly string ALERT_DELETEINCOMPLETEJOB = "If a Job is not submitted it's details will be Deleted. Are you sure you want to proceed?";

        /// <summary>
        /// Composite format string: string.Format(ALERT_MAXLENGTH, 50) returns "Maximum 50
        /// characters long". Called with no argument, string.Format throws FormatException, and
        /// text shown without formatting keeps the braces.
        /// </summary>
        public static readonly string ALERT_MAXLENGTH = "Maximum {0} characters long";

        public static readonly string ALERT_MINLENGTH = "Minimum {0} characters long";

        /// <summary>
        /// Fills {0} the same way as the length messages, but with a value limit. A limit of 10
        /// gives "Minimum value allowed is 10", and ALERT_INTMAXLENGTH works alike.
        /// </summary>
        public static readonly string ALERT_INTMINLENGTH = "Minimum value allowed is {0}";

        public static readonly string ALERT_INTMAXLENGTH = "Maximum value allowed is {0}";

        /// <summary>
        /// This fixed singular text sits beside ALERT_SELECTATLEASTMINIMUMOPTION, whose {0} takes
        /// the count, so a count of 3 reads "Select at least 3 options". Passing a count of 1
        /// through that format would read "1 options", while this field gives the singular wording.
        /// </summary>
        public static readonly string ALERT_SELECTATLEASTONEOPTION = "Select at least 1 option";

        public static readonly string ALERT_SELECTATLEASTMINIMUMOPTION = "Select at least {0} options";

        /// <summary>
        /// The {0} in these four messages receives whatever value a caller formats in.
        /// string.Format calls ToString on it and turns a null argument into an empty string, which
        /// would leave "Cannot include " with nothing after it.
        /// </summary>
        public static readonly string ALERT_DATACANNOTINCLUDE = "Cannot include {0}";

        public static readonly string ALERT_DATASHOULDINCLUDE = "Data Should include {0}";

        public static readonly string ALERT_DATASHOULDNOTMATCH = "Data Should not match {0}";

        public static readonly string ALERT_DATASHOULDMATCH = "Should match the following data {0}";

        public static readonly string ALERT_CANNOTCHECKMORE = "Cannot select more than {0} options";

        public static readonly string ALERT_SELECTANYORGANIZATION = "Please select any one of the organisation";

        /// <summary>
        /// Unlike ALERT_SELECTANYORGANIZATION, the kind of item named here comes from the {0}
        /// argument rather than fixed text.
        /// </summary>
        public static readonly string ALERT_SELECTANYLABORCLIENT = "Please select any one of the {0}";
        #endregion ALERT MESSAGES

        #region VALIDATIONS
        /// <summary>
        /// VALIDATION_ texts are complete sentences with no placeholders, so they can be displayed
        /// without string.Format.
        /// </summary>
        public static readonly string VALIDATION_SELECTREASON = "Please select a Reason";

        public static readonly string VALIDATION_BARCODEEXISTS = "Barcode already exists";

        public static readonly string VALIDATION_COMPLETECOMMENTS = "Please add a Comment";

        public static readonly string VALIDATION_CONFIRMSCHEMATIC = "Please select a Schematic";

        public static readonly string VALIDATION_SELECTASSETTYPE = "Please select the Asset Type";

        public static readonly string VALIDATION_SELECTASSETSPACE = "Please select the Asset Space";

        public static readonly string VALIDATION_SELECTANALYSISTYPE = "Please select the Analysis Type";

        public static readonly string VALIDATION_SELECTMATRIXTYPE = "Please select the Matrix Type";

        public static readonly string VALIDATION_SITE = "Please enter the Site";

        public static readonly string VALIDATION_BUILDING = "Please enter the Building";

        public static readonly string VALIDATION_ASSET = "Please enter the Asset";

        public static readonly string VALIDATION_ASSETAREA = "Please enter the Asset Area";

        public static readonly string VALIDATION_ASSETSPACE = "Please enter the Asset Location";

        public static readonly string VALIDATION_ADDRESS = "Please enter the Building Address";

        public static readonly string VALIDATION_TEMPERATURE = "Please enter the valid Temperature";

        public static readonly string VALIDATION_CLIENTREFERENCE = "Please enter the Client Reference";

        public static readonly string VALIDATION_CUSTOMER = "Please enter the Customer";

        public static readonly string VALIDATION_COMPLETEEMAILANDPWD = "Please enter an Email and Password";

        public static readonly string VALIDATION_TODATEGTFROMDATE = "The [To] date should be after the [From] date";

        public static readonly string VALIDATION_SELECTORG = "Please select Organisation";
        #endregion VALIDATIONS

        #region DROPDOWNS
        /// <summary>
        /// Several DROPDOWN_ captions have a VALIDATION_ counterpart starting "Please select"
        /// (reason, schematic, asset type, asset space, analysis type, matrix type, organisation).
        /// They are separate fields, so rewording one does not update its partner.
        /// </summary>
        public static readonly string DROPDOWN_SELECTREASON = "Select a Reason";

        public static readonly string DROPDOWN_CONFIRMSCHEMATIC = "Select a Schematic";

        public static readonly string DROPDOWN_SELECTASSETTYPE = "Select the Asset Type";

        public static readonly string DROPDOWN_SELECTASSETSPACE = "Select the Asset Space";

        public static readonly string DROPDOWN_SELECTSITE = "Select Site";

        public static readonly string DROPDOWN_SELECTBUILDING = "Select Building";

        public static readonly string DROPDOWN_SELECTAREA = "Select Area";

        public static readonly string DROPDOWN_SELECTANALYSISTYPE = "Select the Analysis Type";

        public static readonly string DROPDOWN_SELECTALLORG = "Select Organisation";

        public static readonly string DROPDOWN_SELECTMATRIXTYPE = "Select the Matrix Type";

        #endregion DROPDOWNS

        #region HEADING_BUTTONS
        public static readonly string HEADING_EXIT = "Exit";

        public static readonly string HEADING_NODATA = "No Data";

        public static readonly string HEADING_WARNING = "Warning";

        public static readonly string HEADING_ADDSITE = "Add Site";

        public static readonly string HEADING_ADDPHOTO = "Add Photo";

        public static readonly string HEADING_VIEWEXIT = "View/Edit";

        public static readonly string HEADING_SIGNATURE = "Signature";

        public static readonly string HEADING_ADDWITNESS = "Add Witness";

        public static readonly string HEADING_NOTELIST = "Building Notes";

        public static readonly string HEADING_DELETEPHOTO = "Delete Photo";

        public static readonly string HEADING_ADDEMPLOYEE = "Add Employee";

        public static readonly string HEADING_ADDINCIDENT = "Add Incident";

        public static readonly string HEADING_PHOTOLIST = "Building Photos";

        public static readonly string HEADING_ASSETNOTELIST = "Asset Notes";

        public static readonly string HEADING_LOACATION = "Incident Location";

        public static readonly string HEADING_MAINPAGETITLE = "Asset Auditor";

        public static readonly string HEADING_ASSETPHOTOLIST = "Asset Photos";

        public static readonly string HEADING_REPORTPREVIEW = "Report Preview";

        public static readonly string HEADING_DELETEINCIDENT = "Delete Incident";

        public static readonly string HEADING_OBSERVATIONSTITLE = "Observations";

        /// <summary>
        /// string.Format(HEADING_SAMPLESTAKEN, 2) gives "New Sample - (2)". The parentheses are
        /// literal; only {0} is replaced.
        /// </summary>
        public static readonly string HEADING_SAMPLESTAKEN = "New Sample - ({0})";

        public static readonly string HEADING_ASSETDETAILSTITLE = "Asset Details";

        public static readonly string HEADING_BUILDINGASSETTITLE = "Building Assets";

        public static readonly string HEADING_MAINPAGESUBTITLE = "Northwind Estates";

        public static readonly string HEADING_SYNCHRONISATIONTITLE = "Synchronisation";

        public static readonly string HEADING_ADDNEWASSETDETAILSTITLE = "Add New Asset";

        public static readonly string HEADING_BUILDINGDETAILSTITLE = "Building Details";

        public static readonly string HEADING_AUDITCOMPLETIONTITLE = "Audit Completion";

        public static readonly string HEADING_NOACCESSASSETTITLE = "No Access to Asset";

        public static readonly string HEADING_ADDWITNESSDETAILS = "Add Witness Details";

        public static readonly string HEADING_ADDNONEMPLOYEE = "Add Non-Employee Details";

        public static readonly string HEADING_ADDPERSONDETAILS = "Affected Person Details";

        public static readonly string HEADING_INJURESANDFIRSTAID = "Injuries and First Aid";

        public static readonly string HEADING_NOACCESSBUILDINGTITLE = "No Access to Building";

        public static readonly string HEADING_ADDEMPLOYEEDETAILS = "Affected Employee Details";

        public static readonly string HEADING_MARKNOACCESSTOTASKS = "Mark No Access to Tasks";

        /// <summary>
        /// Same text as MENU_ASSETBARCODES, but this one is static readonly while that one is
        /// const.
        /// </summary>
        public static readonly string HEADING_ASSETBARCODES = "Asset Barcodes";
        #endregion HEADING_BUTTONS

        #region USER_MSG
        public static readonly string MSG_SINGULARNOTE = "Note";

        public static readonly string MSG_BUILDINGNOTE = "Notes";

        public static readonly string MSG_SINGULARPHOTO = "Photo";

        public static readonly string MSG_NOACCESSPHOTO = "Photos";

        /// <summary>
        /// MSG_NOACCESSPHOTO and MSG_BUILDINGPHOTO hold identical plural text. The singular forms
        /// are MSG_SINGULARNOTE and MSG_SINGULARPHOTO.
        /// </summary>
        public static readonly string MSG_BUILDINGPHOTO = "Photos";

        public static readonly string MSG_SELECTANYOPTION = "Select";

        public static readonly string MSG_NEWTASKS = "New Tasks";

        public static readonly string MSG_EMPTYNOTE = "Please enter a Note";

        /// <summary>
        /// Same text as LABEL_NORECOMMENDATION in the labels region; editing one leaves the other
        /// as it was.
        /// </summary>
        public static readonly string NORECOMMENDATION = "No Recommendations";

        public static readonly string MSG_SEARCHINGFORTASKS = "Searching for Tasks";

        public static readonly string MSG_EMPTYINTENT = "Intent is a required field";

        public static readonly string MSG_TASKSAWAITINGUPLOAD = "Tasks Awaiting Upload";

        public static readonly string MSG_PAGECONSTRUCTING = "Page under construction";

        public static readonly string MSG_DATAISNOTAVAILABLE = "Data is not available";

        public static readonly string MSG_AUDITREQUIRED = "A Building Audit is Required";

        public static readonly string MSG_SELECTDATERANGE = "Please select a date range";

        public static readonly string MSG_CAMERANOTAVAILABLE = "Camera is not available";

        public static readonly string MSG_SELECTSITEFROMABOVE = "Select a site from above";

        public static readonly string MSG_DATERANGECANCELLED = "Custom date range cancelled";

        public static readonly string MSG_SELECTITEMS = "Please complete the mandatory items";

        public static readonly string MSG_DUPLICATECONTACTNUMBER = "Duplicate Contact Number";

        public static readonly string MSG_IMAGENOTSAVED = "Captured Image has not been saved";

        public static readonly string MSG_TAKEPHOTO = "Please take a Building Photo to proceed";

        public static readonly string MSG_ENTEREMAILADDRESS = "Please enter your email address";

        public static readonly string MSG_IMAGENOTAVAILABLE = "Selected Image is not available";

        /// <summary>
        /// Identical to MSG_SELECTDATERANGE. Because these are two fields, both must be edited if
        /// they are to stay alike.
        /// </summary>
        public static readonly string MSG_SELECTANYONEDATERANGE = "Please select a date range";

        public static readonly string MSG_INVALIDEMAILADDRESS = "The email entered is not a valid email address";

        public static readonly string MSG_TODATEISNOTLESSERTHANFROMDATE = "To date is not lesser than from date";

        public static readonly string MSG_FROMDATEISNOTGREATERTHANTODATE = "From date is not greater than to date";

        public static readonly string MSG_ASSETBARCODEDOESNOTMATCH = "Barcode scanned does not match the Asset barcode";

        public static readonly string MSG_ENABLEGPS = "Please enable the GPS and Location Services to access your current location";

        public static readonly string MSG_ENABLEPERMISSIONFORGPS = "Please grant permission for this application to access your current location";

        public static readonly string MSG_RESETMAILADDRESS = "Please check your email for instructions on how to reset your password. If the email doesn't arrive soon, please check your spam folder";

        public static readonly string MSG_FILESAVED = "The file has been exported successfully";

        public static readonly string MSG_NOTIFICATIONPERMISSIONISSUE = "You do not have the permission to get this notification";

        public static readonly string MSG_NOTIFICATIONAPIACCESSISSUE = "Unable to fetch the notification from server";

        /// <summary>
        /// Holds HTML markup, an anchor element followed by a br line break. Its attribute value
        /// uses single quotes, so the C# literal needs no escaped double quotes. It reads as
        /// intended only in a view that renders HTML; elsewhere the tags show as plain text.
        /// </summary>
        public static readonly string HELPCENTERLINK = "To help you with this process please <a href='https://help.example/kb/user-guide'>click here</a> for the User Guide<br>";

        public static readonly string MSG_NOTAVAILABLE = "Not Available";

        public static readonly string MSG_SIGNATURETITLE = "Add Signature";

        public static readonly string MSG_INVALIDPOSTCODE = "Invalid Postcode";

        public static readonly string MSG_CANNOTADDPHOTOS = "You cannot add photos";

        /// <summary>
        /// Same text as ALERT_LEAVECOURSE, held in a separate field.
        /// </summary>
        public static readonly string MSG_EXIT = "Do you want to leave the course?";

        public static readonly string MSG_NOEMPLOYEES = "No employees are available";

        public static readonly string MSG_DELETEPHOTO = "Do you want delete the photo?";

        public static readonly string MSG_CANNOTDELETEPHOTO = "Cannot delete the photo.";

        public static readonly string MSG_CANNOTADDSIGNATURE = "You cannot add signature";

        public static readonly string MSG_FILLTOWN = "Please enter the town and continue.";

        public static readonly string MSG_FIELDVERIFICATION = "Please fill all the fields.";

        public static readonly string MSG_EMPLOYEEVERIFIATION = "Please select the employee.";

        public static readonly string MSG_POSTCODE = "Please enter the postcode and continue.";

        public static readonly string MSG_FILLSTREET = "Please enter the street and continue.";

        public static readonly string MSG_CHECKEXISTINGWITNESS = "This witness already exists";

        public static readonly string MSG_DELETEINCIDENT = "Do you want to delete the incident?";

        public static readonly string MSG_FILLLOCATION = "Please enter the location and continue.";

        public static readonly string MSG_CLEARSITE = "Do you want to clear the site information?";

        public static readonly string MSG_EDITINCIDENT = "Do you want to view/edit this incident?";

        public static readonly string MSG_CHOOSECOUNTRY = "Please choose the country and continue.";

        public static readonly string MSG_CHECKEXISTINGEMPLOYEE = "This non-employee already exists";

        public static readonly string MSG_CHECKTIME = "Please select the incident time and continue.";

        public static readonly string MSG_WITNESSFIELDVERIFICATION = "Please select any one Witness.";

        public static readonly string MSG_CHECKSEVERITY = "Please select the severity type and continue.";

        public static readonly string MSG_CHECKINCIDENT = "Please choose the incident type and continue.";

        /// <summary>
        /// Same text as ALERT_SAVECHANGES, held in a separate field.
        /// </summary>
        public static readonly string MSG_BACKCONFIRMATION = "Do you want to exit without saving your changes?";

        public static readonly string MSG_FILLFIRSTAID = "Please enter the first aid/treatment field and continue.";

        public static readonly string MSG_INCIDENTDESCRIPTION = "Please enter the incident description and continue.";

        public static readonly string MSG_CHECKVALIDTIME = "Time of incident should be lesser than the current time.";

        public static readonly string MSG_REUQESTRESTARTAPPLICATION = "Kindly restart the application to proceed furthure";

        public static readonly string MSG_FILLINJURIESSUSTAINED = "Please enter the injuries sustained field and continue.";

        public static readonly string MSG_NODATAAVAILABLE = "No Data available. Please sync the app for downloading the data.";

        public static readonly string MSG_SYNCINPROGRESS = "Sync in - progress, Please try after the sync process is completed";

        public static readonly string MSG_CHECKEMPLOYE = "Please add the information of affected employee/non-employee and continue.";

        public static readonly string MSG_PHOTOCOUNTREACHED = "Maximum number of photos for this incident reached. Please delete one and retake if necessary";

        public static readonly string MSG_RECORDSAVED = "Record has been saved";

        public static readonly string MSG_RECORDDELETED = "Record has been deleted";

        public static readonly string MSG_ANALYSISTYPESAVE = "Analysis Type Saved Successfully.";

        public static readonly string MSG_ASSETALREADYEXIST = "Asset Already exist.";
        #endregion

        #region FILE_CONSTANTS
        /// <summary>
        /// Begins with an underscore and already includes the .jpg extension, so a name built from
        /// it needs no further extension. The capital S here differs from the lower-case t in
        /// IMG_THUMBFORMAT, which matters on case-sensitive file systems.
        /// </summary>
        public static readonly string IMG_SIGNFORMAT = "_Sign.jpg";

        public static readonly string IMG_THUMBFORMAT = "_thumb.jpg";

        /// <summary>
        /// IMG_RBCHECKED and IMG_RBUNCHECKED form a checked/unchecked pair, as IMG_PROPERTYCOMPLETE
        /// and IMG_PROPERTYINPROGRESS form a complete/in-progress pair. None of these names
        /// includes a folder.
        /// </summary>
        public static readonly string IMG_RBCHECKED = "rb_checked.png";

        public static readonly string IMG_RBUNCHECKED = "rb_unchecked.png";

        public static readonly string IMG_PROPERTYCOMPLETE = "property_complete.png";

        public static readonly string IMG_PROPERTYINPROGRESS = "property_inprogress.png";
        #endregion FILE_CONSTANTS

        #region ERROR_MESSAGE

        /// <summary>
        /// None of the ERR_ texts contains a placeholder, so each is shown as written;
        /// ERR_EMPTYTEXT is the only one that spans several lines.
        /// </summary>
        public static readonly string ERR_NORECORDSFOUND = "No Records Found";

        public static readonly string ERR_IMAGENOTDELETED = "Image has not been deleted";

        public static readonly string ERR_IMAGENOTLOADED = "Selected Image has not been loaded";

        public static readonly string ERR_ACCNOTFOUND = "Sorry but that Email address is not recognised";

        public static readonly string ERR_ACCLOCKED = "Password cannot be reset as the account is locked";

        public static readonly string ERR_ACCRETIRED = "Password cannot be reset as the account is retired";

        public static readonly string ERR_CONTROLNOTAVAILABLE = "There are no observations for this asset type";

        public static readonly string ERR_ACCCOULDNOTSEND = "Could not send password reminder, please try again";

        public static readonly string ERR_ACCNEVERBEENSIGNEDIN = "Password cannot be reset as the account has not been activated";

        /// <summary>
        /// The two embedded \r\n pairs split this message over three lines, with " or " on the
        /// middle one. The spaces next to each break stay part of the text.
        /// </summary>
        public static readonly string ERR_EMPTYTEXT = "Scan an Asset Barcode \r\n or \r\n enter search text";

        public static readonly string ERR_UPLOADCOMPLETECOURSE = "Error while uploading data, Kindly close and open the training page";

        public static readonly string ERR_GENERALMSG = "Unable to proceed, please try again";

        public static readonly string ERR_SAMPLEEXIST = "A sample for this Analysis Type and Date has already been recorded.";

        public static readonly string ERR_FUTUREDATE = "You cannot select a future date and time";

        public static readonly string ERR_ANALYSISTYPEDUPLICATE = "Analysis Type already got selected.Please select any other analysis type.";

        public static readonly string ERR_ASSETMISMATCH = "Asset is already matched";

        public static readonly string ERR_DUPLICATEDATETIME = "Duplicate Date & Time.Please set some other Date & Time";

        public static readonly string ERR_JOBREFEMPTY = "Job Ref is empty";

        public static readonly string ERR_NOSAMPLES = "This Job doesn't have samples";

        public static readonly string ERR_JOBREF = "Job Ref already exists";
        #endregion ERROR_MESSAGE

        #region LABELS
        public static readonly string LABEL_NONE = "NONE";

        public static readonly string LABEL_INFO = "App Info";

        public static readonly string LABEL_VERSION = "Version {0}";

        /// <summary>
        /// OK, CANCEL and DELETE are upper case in the strings themselves, so they read that way
        /// regardless of how a button styles its text.
        /// </summary>
        public static readonly string LABEL_BTN_OK = "OK";

        public static readonly string LABEL_CANCEL = "CANCEL";

        public static readonly string LABEL_DELETE = "DELETE";

        public static readonly string LABEL_NOAUDITS = "No Tasks at this time";

        public static readonly string LABEL_STATUS_SYNCCOMPLETE = "Up to date";

        public static readonly string LABEL_STATUS_RESTARTAPPLICATION = "Restart Application";

        public static readonly string LABEL_RECOMMENDATION = "Recommendations";

        public static readonly string LABEL_STATUS_SYNCREQUIRED = "Sync required";

        public static readonly string LABEL_NORECOMMENDATION = "No Recommendations";

        public static readonly string LABEL_STATUS_SYNCINPROGRESS = "Synchronising...";

        public static readonly string LABEL_STATUS_SYNCREQUIREDDOWNLOADS = "Sync required (new Tasks available)";
        #endregion LABELS

        #region TASK_LABEL
        public static readonly string AUDIT_INCOMPLETE = "AUDIT INCOMPLETE";

        public static readonly string AUDIT_COMPLETED = "AUDIT COMPLETED";

        /// <summary>
        /// This is the text "NO ACCESS". It is unrelated to the int field NOACCESS in the numbers
        /// region, which holds 3.
        /// </summary>
        public static readonly string NO_ACCESS = "NO ACCESS";

        public static readonly string RESERVED = "RESERVED";
        #endregion TASK_LABEL

        #region LVM_NEW_MENU_ITEMS
        /// <summary>
        /// These menu captions are static readonly, unlike the const MENU_ entries at the top.
        /// Unlike those, they cannot be used as switch case labels or attribute arguments.
        /// </summary>
        public static readonly string MENU_MANAGELOCATIONS = "Manage Locations";

        public static readonly string MENU_RISKASSESSMENTS = "Risk Assessments";

        public static readonly string MENU_ASSETREGISTER = "Asset Register";

        public static readonly string MENU_SETTINGS = "Settings";

        public static readonly string MENU_FOOTER = "Footer";

        public static readonly string MENU_HEADER = "Header";
        #endregion LVM_NEW_MENU_ITEMS

        #region HTTP_HEADER
        /// <summary>
        /// Standard HTTP request header name. HTTP treats header names case-insensitively, so this
        /// spelling identifies the same header as "authorization".
        /// </summary>
        public static readonly string HTTP_HEADER_AUTHORIZATION = "Authorization";

        #endregion HTTP_HEADER

        #region COUNTS
        /// <summary>
        /// The building and asset photo limits are separate fields that both hold 6, so either can
        /// change without affecting the other.
        /// </summary>
        public static readonly int COUNT_BUILDINGMAXPHOTO = 6;

        public static readonly int COUNT_ASSETMAXPHOTO = 6;

        /// <summary>
        /// NOBARCODE is a string, even though it sits among the int counts.
        /// </summary>
        public static readonly string NOBARCODE = "No Barcode";
        #endregion COUNTS

        #region ACTIVITIES
        /// <summary>
        /// ACT_ codes fall in runs: 1001 to 1008, 2001 to 2009 with 2007 unused, 20061 on its own,
        /// and 3001 to 3009. Every ACT_ value is distinct and none equals a SYS_ value, so a new
        /// code keeps that property only if it takes an unused number.
        /// </summary>
        public static readonly int ACT_LOGINACTIVITY = 1001;

        public static readonly int ACT_PHOTOLISTACTIVITY = 1002;

        public static readonly int ACT_PHOTOVIEWACTIVITY = 1003;

        public static readonly int ACT_NOTESLISTACTIVITY = 1004;

        public static readonly int ACT_NOTEACTIVITY = 1005;

        public static readonly int ACT_BARCODEACTIVITY = 1006;

        public static readonly int ACT_SIGNATUREACTIVITY = 1007;

        public static readonly int ACT_ASSETBARCODESACTIVITY = 1008;

        public static readonly int ACT_MAINACTIVITY = 2001;

        public static readonly int ACT_BUILDINGDETAILSACTIVITY = 2002;

        public static readonly int ACT_BUILDINGASSETSLISTACTIVITY = 2003;

        public static readonly int ACT_BUILDINGAUDITCOMPLETIONACTIVITY = 2004;

        public static readonly int ACT_NOACCESSBUILDINGACTIVITY = 2005;

        public static readonly int ACT_ASSETDETAILSACTIVITY = 2006;

        /// <summary>
        /// At 20061 this value has five digits and lies outside the 2001 to 2009 run of the other
        /// 200x codes.
        /// </summary>
        public static readonly int ACT_ASSETDETAILSACTIVITY_ADDNEW = 20061;

        public static readonly int ACT_OBSERVATIONACTIVITY = 2008;

        public static readonly int ACT_NOACCESSASSETACTIVITY = 2009;

        public static readonly int ACT_LVMASSETCOMPLETIONACTIVITY = 3001;

        public static readonly int ACT_LVMASSETDETAILSACTIVITY = 3002;

        public static readonly int ACT_LVMNOACCESSASSETACTIVITY = 3003;

        public static readonly int ACT_LVMASSETLISTACTIVITY = 3004;

        public static readonly int ACT_LVMBARCODEACTIVITY = 3005;

        public static readonly int ACT_LVMTASKNOACCESSACTIVITY = 3006;

        public static readonly int ACT_LVMASSETREQUESTLISTACTIVITY = 3007;

        public static readonly int ACT_LVMASSETSAMPLELISTACTIVITY = 3008;

        public static readonly int ACT_LVMBULKTASKCOMPLETION = 3009;
        #endregion ACTIVITIES

        #region SYSTEM_ACTIONS
        /// <summary>
        /// SYS_ codes run from 100 to 104 and overlap no ACT_ code. MAGICNUMBER_HUNDRED also holds
        /// 100, but it is a separate field.
        /// </summary>
        public static readonly int SYS_GPSSETTINGS = 100;

        public static readonly int SYS_REQUESTPERMISSION = 101;

        public static readonly int SYS_ACTIONAPPLICATIONDETAILSSETTINGS = 102;

        public static readonly int SYS_ACTIONIMAGECAPTURE = 103;

        public static readonly int SYS_OPENFILEDIALOG = 104;
        #endregion SYSTEM_ACTIONS

        #region ASCII_CHARACTERS
        /// <summary>
        /// Always a carriage return plus line feed, whatever the platform. Environment.NewLine
        /// differs from this, being a single line feed on Unix-based systems.
        /// </summary>
        public static readonly string SYS_NEWLINE = "\r\n";

        /// <summary>
        /// Two CRLF breaks with a single space between them, so the line they enclose holds one
        /// space rather than being empty.
        /// </summary>
        public static readonly string SYS_NEWLINES = "\r\n \r\n";
        #endregion ASCII_CHARACTERS

        #region RAG_COLORCODE
        /// <summary>
        /// Six-digit hex colours in #RRGGBB form with no alpha part. #00AE3F is red 0, green 174,
        /// blue 63.
        /// </summary>
        public static readonly string RAG_GREENCOLOR = "#00AE3F";

        /// <summary>
        /// #FFB800 is red 255, green 184, blue 0.
        /// </summary>
        public static readonly string RAG_AMBERCOLOR = "#FFB800";

        /// <summary>
        /// #FF2635 is red 255, green 38, blue 53.
        /// </summary>
        public static readonly string RAG_REDCOLOR = "#FF2635";
        #endregion RAG_COLORCODE

        #region WEBREQUEST
        /// <summary>
        /// WEB_REPORTMETHOD and WEB_REPORTCONTENTTYPE go together. A form-urlencoded POST body is
        /// key=value pairs joined by '&amp;', with each key and value percent-encoded.
        /// </summary>
        public static readonly string WEB_REPORTMETHOD = "POST";

        public static readonly string WEB_REPORTCONTENTTYPE = "application/x-www-form-urlencoded";

        /// <summary>
        /// JSON media type with no charset parameter attached.
        /// </summary>
        public static readonly string WEB_CONTENTTYPE_JSON = "application/json";

        /// <summary>
        /// The casing differs between these parameter names, such as lower-case "data" beside
        /// "Mandatory" and camel-case "getName". Each must be used exactly as written wherever
        /// names are compared case-sensitively.
        /// </summary>
        public static readonly string PARAM_MIMETYPE = "mimetype";

        public static readonly string PARAM_MANDATORY = "Mandatory";

        public static readonly string PARAM_ISNAMESHOWN = "IsNameShown";

        public static readonly string PARAM_DATA = "data";

        public static readonly string PARAM_GETNAME = "getName";
        #endregion WEBREQUEST

        #region REGEX
        /// <summary>
        /// Accepts one or more ASCII digits and nothing else, so an empty string, a sign, spaces or
        /// a decimal point all fail. A match says nothing about whether the digits fit in an int.
        /// </summary>
        public static readonly string REGEX_NUMBER = @"^[0-9]+$";

        /// <summary>
        /// Before the @ come word characters, dots and hyphens. The first domain label allows word
        /// characters and hyphens but no dot. It must be followed by one or more labels, each a dot
        /// plus two or three word characters. So every label after the first dot in the domain is
        /// limited to two or three characters, and a final label of four or more fails.
        /// </summary>
        public static readonly string REGEX_EMAIL = @"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,3})+)$";

        /// <summary>
        /// Two alternatives joined by |. The first takes upper-case letters only: a letter from a
        /// restricted set, a digit, a digit or W, an optional space or hyphen, then four digits or
        /// letters from that set. The second takes either case: GIR 0AA with optional spaces, or an
        /// outward part (letter, optional letter, one or two digits; or letter-digit-letter; or
        /// letter-letter-digit-letter), any number of spaces, then a digit and two letters from a
        /// restricted set.
        /// </summary>
        public static readonly string REGEX_POSTCODE = @"^([AC-FHKNPRTV-Y]{1}[0-9]{1}[0-9W]{1}[ \-]?[0-9AC-FHKNPRTV-Y]{4})|((([gG][iI][rR] {0,}0[aA]{2})|((([a-pr-uwyzA-PR-UWYZ][a-hk-yA-HK-Y]?[0-9][0-9]?)|(([a-pr-uwyzA-PR-UWYZ][0-9][a-hjkstuwA-HJKSTUW])|([a-pr-uwyzA-PR-UWYZ][a-hk-yA-HK-Y][0-9][abehmnprv-yABEHMNPRV-Y]))) {0,}[0-9][abd-hjlnp-uw-zABD-HJLNP-UW-Z]{2})))$";
        #endregion REGEX

        #region MAGICNUMBERS
        public static readonly int CLEANINGBACKUPDATA_DAYS = 30;

        /// <summary>
        /// The compiler folds this to 1440 (24 × 60).
        /// </summary>
        public static readonly int ONEDAYMINUTES = 24 * 60;

        public static readonly int ONEMINUTE = 60;

        /// <summary>
        /// Relative path with a query string. string.Format inserts {0} and {1} without URL
        /// escaping, so a value holding '&amp;', '+' or '#' must be escaped first or it alters the
        /// query. Being relative, it forms a full address only when combined with a base address.
        /// </summary>
        public static readonly string WEB_ELEARNINGURL = @"Account/TakeCourseByUserID/?courseID={0}&userEmail={1}&isFromMobile=true";

        public static readonly int API_ERRCODE_NOTIFICATIONPERMISSION = 2831;

        public static readonly int COMPLETEAUDIT = 2;

        public static readonly int NOACCESS = 3;

        public static readonly int MINIMUMYEAR = 1970;

        /// <summary>
        /// 200 is the HTTP status code for OK, the same value as HttpStatusCode.OK in System.Net.
        /// </summary>
        public static readonly int HTTPSTATUSCODE_OK = 200;

        public static readonly int DELAY_FOURHUNDRED = 400;

        public static readonly int DELAY_FOURTHOUSANDFIFTY = 4050;

        /// <summary>
        /// 0.2 and 0.3 have no exact binary floating-point form, so results computed from them are
        /// best compared with a tolerance rather than ==.
        /// </summary>
        public static readonly double MAGICNUMBER_ZEROPOINTTWO = 0.2;

        public static readonly double MAGICNUMBER_ZEROPOINTTHREE = 0.3;

        /// <summary>
        /// Each MAGICNUMBER_ name spells its own value, so changing a value would leave its name
        /// stating a different number; a new value fits a new member instead.
        /// </summary>
        public static readonly int MAGICNUMBER_TWO = 2;

        public static readonly int MAGICNUMBER_THREE = 3;

        public static readonly int MAGICNUMBER_FOUR = 4;

        public static readonly int MAGICNUMBER_FIVE = 5;

        public static readonly int MAGICNUMBER_SIX = 6;

        public static readonly int MAGICNUMBER_EIGHT = 8;

        public static readonly int MAGICNUMBER_TEN = 10;

        public static readonly int MAGICNUMBER_TWELVE = 12;

        public static readonly int MAGICNUMBER_THIRTEEN = 13;

        public static readonly int MAGICNUMBER_SIXTEEN = 16;

        public static readonly int MAGICNUMBER_FIFTEEN = 15;

        public static readonly int MAGICNUMBER_THIRTY = 30;

        public static readonly int MAGICNUMBER_THIRTYFIVE = 35;

        public static readonly int MAGICNUMBER_FIFTY = 50;

        public static readonly int MAGICNUMBER_SIXTY = 60;

        public static readonly int MAGICNUMBER_NINETY = 90;

        public static readonly int MAGICNUMBER_HUNDRED = 100;

        public static readonly int MAGICNUMBER_ONEFIFTY = 150;

        public static readonly int MAGICNUMBER_ONEEIGHTY = 180;

        public static readonly int MAGICNUMBER_TWOFIFTY = 250;

        /// <summary>
        /// 255 equals byte.MaxValue, which is also the FF channel value in RAG_AMBERCOLOR and
        /// RAG_REDCOLOR.
        /// </summary>
        public static readonly int MAGICNUMBER_TWOFIFTYFIVE = 255;

        public static readonly int MAGICNUMBER_THOUSAND = 1000;

        public static readonly int MAGICNUMBER_NINETHOUSAND = 9000;
        #endregion MAGICNUMBERS
    }
}
