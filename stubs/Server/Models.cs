// Stand-in for the lab's server (LIMS REST API): the shapes it reads and writes. Download rows use
// the client's names (Models/LIMS/Sync/DownloadData.cs), upload rows those of UploadData.cs.
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace LimsServer;

/// <summary>Codes the server and the app's Login/ForgotPassword view models agree on, plus the
/// sync codes LIMSSync knows (2922, 2924) and HTTP-like codes for transport refusals.</summary>
public static class ErrorCodes
{
    public const int None = 0;
    public const int InvalidEmailOrPassword = 1001;
    public const int AccountLocked = 1002;
    public const int AccountRetired = 1003;
    public const int AccountNeverActivated = 1004;
    public const int AccountNotFound = 1005;
    public const int CouldNotSend = 1006;
    public const int AlreadyComplete = 2922;
    public const int NoPermission = 2924;
    public const int BadRequest = 400;
    public const int NotSignedIn = 401;
    public const int InvalidApiKey = 403;
    public const int NotFound = 404;
    public const int ServerError = 500;

    public static string Describe(int code) => code switch
    {
        InvalidEmailOrPassword => "Invalid email or password.",
        AccountLocked => "This account is locked.",
        AccountRetired => "This account has been retired.",
        AccountNeverActivated => "This account has never been activated.",
        AccountNotFound => "No LIMS account was found for this email.",
        CouldNotSend => "The password reset could not be sent.",
        AlreadyComplete => "The job is already complete.",
        NoPermission => "No permission for this organisation.",
        NotSignedIn => "Not signed in.",
        InvalidApiKey => "Missing or unknown X-ACL-Key.",
        NotFound => "No such resource.",
        _ => $"Error {code}.",
    };
}

/// <summary>The answer of every call. There is deliberately no Error member: the client types it
/// as System.Exception.</summary>
public sealed record Envelope(bool Success, int ErrorCode, string? Message, object? Result)
{
    public static Envelope Ok(object? result) => new(true, ErrorCodes.None, null, result);
    public static Envelope Fail(int code, string? message = null) => new(false, code, message ?? ErrorCodes.Describe(code), null);
}

public static class Json
{
    /// <summary>Answers: PascalCase as named, nulls written.</summary>
    public static readonly JsonSerializerOptions Out = new() { PropertyNamingPolicy = null, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    /// <summary>Requests and the seed file: any case, numbers also as strings.</summary>
    public static readonly JsonSerializerOptions In = new()
    {
        PropertyNameCaseInsensitive = true,
        NumberHandling = JsonNumberHandling.AllowReadingFromString,
        ReadCommentHandling = JsonCommentHandling.Skip,
        AllowTrailingCommas = true,
    };
    /// <summary>store.json: readable, indented.</summary>
    public static readonly JsonSerializerOptions File = new(In) { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
}

// ---- seed (seed.json) ----

public sealed class Seed
{
    public List<SeedUser> Users { get; set; } = [];
    public List<OrgRow> Orgs { get; set; } = [];
    public List<OrgLink> OrgLinks { get; set; } = [];
    public List<SiteRow> Sites { get; set; } = [];
    public List<BuildingRow> Buildings { get; set; } = [];
    public List<AssetTypeRow> AssetTypes { get; set; } = [];
    public List<AssetRow> Assets { get; set; } = [];
    public List<AnalysisTypeRow> AnalysisTypes { get; set; } = [];
    public List<MatrixTypeRow> SysMatrixTypes { get; set; } = [];
    /// <summary>Samples the server already holds (their CocNos are duplicates on upload).</summary>
    public List<StoredSample> ServerSamples { get; set; } = [];
    /// <summary>Jobs the lab has closed: samples for them are refused with AlreadyComplete.</summary>
    public List<CompletedJob> CompletedJobs { get; set; } = [];
}

public sealed class SeedUser
{
    public string Email { get; set; } = "";
    public string Password { get; set; } = "";
    /// <summary>Active, Locked, Retired or NeverActivated.</summary>
    public string Status { get; set; } = "";
    public List<string> Apps { get; set; } = [];
    public UserAccount Account { get; set; } = new();

    public bool HasApp(string? app) => Apps.Any(a => string.Equals(a, app?.Trim(), StringComparison.OrdinalIgnoreCase));
}

/// <summary>Result of getloggedinusermobile.</summary>
public sealed class UserAccount
{
    public int PersonID { get; set; }
    public int OrgID { get; set; }
    public string FullName { get; set; } = "";
    public string Username { get; set; } = "";
    public string Email { get; set; } = "";
}

public sealed class OrgLink
{
    public int LabOrgId { get; set; }
    public int ClientOrgId { get; set; }
}

public sealed class CompletedJob
{
    public string ClientReference { get; set; } = "";
    /// <summary>The client organisation the job belongs to (a sample's PrimaryOrgId).</summary>
    public int OrgId { get; set; }
    public DateTime? CompletedOn { get; set; }
}

// ---- download rows (GetLatest) ----

public sealed class OrgRow
{
    public int OrgId { get; set; }
    public string? CompanyName { get; set; }
    public bool IsClient { get; set; }
}

public class SiteRow
{
    public int SiteId { get; set; }
    public string? SiteName { get; set; }
    public int OrgId { get; set; }
}

public class BuildingRow
{
    public int BuildingId { get; set; }
    public string? BuildingName { get; set; }
    public int SiteId { get; set; }
    public int OrgId { get; set; }
}

public class AssetRow
{
    public int AssetId { get; set; }
    public string? AssetName { get; set; }
    public int BuildingId { get; set; }
    public int AssetTypeId { get; set; }
    public string? AreaName { get; set; }
    public string? SpaceName { get; set; }
    public int OrgId { get; set; }
}

public sealed class AssetTypeRow
{
    public int AssetTypeId { get; set; }
    public string? AssetTypeName { get; set; }
    public int OrgId { get; set; }
}

public sealed class AnalysisTypeRow
{
    public int AnalysisTypeId { get; set; }
    public string? AnalysisTypeName { get; set; }
}

public sealed class MatrixTypeRow
{
    public int MatrixTypeId { get; set; }
    public string? MatrixType { get; set; }
}

/// <summary>Result of GetLatest (the client's LIMSDownloadData); every list is present.</summary>
public sealed class DownloadData
{
    public string LastSyncDate { get; set; } = "";
    public List<OrgRow> Orgs { get; set; } = [];
    public List<SiteRow> Sites { get; set; } = [];
    public List<BuildingRow> Buildings { get; set; } = [];
    public List<AssetRow> Assets { get; set; } = [];
    public List<AssetTypeRow> AssetTypes { get; set; } = [];
    public List<AnalysisTypeRow> AnalysisTypes { get; set; } = [];
    public List<MatrixTypeRow> SysMatrixTypes { get; set; } = [];
    public object? Alert { get; set; }
}

// ---- stored state (<DataDir>/store.json) ----

/// <summary>A site, building or asset made from an upload.</summary>
public interface IUploaded
{
    /// <summary>The id the uploading device used for it.</summary>
    int LocalId { get; }
    string? UploadedBy { get; }
    /// <summary>Change stamp: GetLatest with a LastSyncDate returns rows changed at or after it.</summary>
    DateTime Changed { get; set; }
}

public sealed class StoredSite : SiteRow, IUploaded
{
    public int LocalId { get; set; }
    public string? UploadedBy { get; set; }
    public DateTime Changed { get; set; }
}

public sealed class StoredBuilding : BuildingRow, IUploaded
{
    public string? Address { get; set; }
    public int LocalId { get; set; }
    public string? UploadedBy { get; set; }
    public DateTime Changed { get; set; }
}

public sealed class StoredAsset : AssetRow, IUploaded
{
    public int LocalId { get; set; }
    public string? UploadedBy { get; set; }
    public DateTime Changed { get; set; }
}

public sealed class StoredSample
{
    /// <summary>Server id (0 for seed samples).</summary>
    public int SampleId { get; set; }
    /// <summary>The SampleId the uploading device sent.</summary>
    public int LocalSampleId { get; set; }
    public string? CocNo { get; set; }
    public int AssetId { get; set; }
    public int AnalysisTypeId { get; set; }
    public int MatrixTypeId { get; set; }
    public string? DateOfSample { get; set; }
    public int PrimaryOrgId { get; set; }
    public int SecondaryOrgId { get; set; }
    public decimal Temperature { get; set; }
    public string? ClientReference { get; set; }
    public string? Customer { get; set; }
    public string? UploadedBy { get; set; }
    public DateTime? UploadedAt { get; set; }
}

public sealed class ResetRequest
{
    public string Email { get; set; } = "";
    public DateTime RequestedAt { get; set; }
}

public sealed class StoreState
{
    public List<StoredSite> Sites { get; set; } = [];
    public List<StoredBuilding> Buildings { get; set; } = [];
    public List<StoredAsset> Assets { get; set; } = [];
    public List<StoredSample> Samples { get; set; } = [];
    public List<ResetRequest> PasswordResets { get; set; } = [];
}

// ---- upload (SendCompleted, the client's LIMSUploadData) ----
// AssetAreas and AssetSpaces (always null) and CocNos (every CoC on the device) are not read.

public sealed class UploadData
{
    public List<UploadSite>? Sites { get; set; }
    public List<UploadBuilding>? Buildings { get; set; }
    public List<UploadAsset>? Assets { get; set; }
    public List<UploadSample>? Samples { get; set; }
}

public sealed class UploadSite
{
    public int SiteId { get; set; }
    public string? SiteName { get; set; }
    public int OrgId { get; set; }
    public List<UploadBuilding>? Buildings { get; set; }
}

public sealed class UploadBuilding
{
    public int BuildingId { get; set; }
    public string? BuildingName { get; set; }
    public int SiteId { get; set; }
    public int OrgId { get; set; }
    public string? Address { get; set; }
    public List<UploadAsset>? Assets { get; set; }
}

public sealed class UploadAsset
{
    public int AssetId { get; set; }
    public string? AssetName { get; set; }
    public int BuildingId { get; set; }
    public int AssetTypeId { get; set; }
    public string? AreaName { get; set; }
    public string? SpaceName { get; set; }
    public int OrgId { get; set; }
    public List<UploadSample>? Samples { get; set; }
}

public sealed class UploadSample
{
    public int SampleId { get; set; }
    public int AssetId { get; set; }
    public int AnalysisTypeId { get; set; }
    public string? DateOfSample { get; set; }
    public int MatrixTypeId { get; set; }
    public int PrimaryOrgId { get; set; }
    public int SecondaryOrgId { get; set; }
    public string? CocNo { get; set; }
    public decimal Temperature { get; set; }
    public string? ClientReference { get; set; }
    public string? Customer { get; set; }
}
