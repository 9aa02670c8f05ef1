// Stand-in for the lab's server (LIMS REST API): its data. Seed rows come from seed.json and
// predate every sync; uploaded rows are kept in <DataDir>/store.json with their own stamps. All state is
// read and changed under one lock, and store.json is rewritten after each change.
using System.Globalization;
using System.Text.Json;

namespace LimsServer;

public sealed class Store
{
    public const string App = "LIMS";

    readonly object gate = new();
    readonly Seed seed;
    // The seed stands for data the lab held before any phone synchronised, so a delta download never brings it again.
    readonly DateTime seededAt = DateTime.MinValue;
    readonly string storePath;
    readonly StoreState state;
    readonly Dictionary<string, string> sessions = new(StringComparer.Ordinal); // token -> email

    Store(Seed seed, string storePath, StoreState state) => (this.seed, this.storePath, this.state) = (seed, storePath, state);

    public static Store Open(string seedFile, string dataDir)
    {
        if (!File.Exists(seedFile))
            throw new FileNotFoundException($"Seed file not found: {seedFile}", seedFile);
        var seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(seedFile), Json.In) ?? new Seed();
        Directory.CreateDirectory(dataDir);
        var path = Path.Combine(dataDir, "store.json");
        var state = File.Exists(path) ? JsonSerializer.Deserialize<StoreState>(File.ReadAllText(path), Json.File) ?? new() : new StoreState();
        var store = new Store(seed, path, state);
        lock (store.gate) store.Save();
        return store;
    }

    public string StorePath => storePath;

    // ---- accounts ----

    SeedUser? FindUser(string? email) =>
        seed.Users.FirstOrDefault(u => string.Equals(u.Email, email?.Trim(), StringComparison.OrdinalIgnoreCase));

    static int StatusCode(SeedUser u) => u.Status.ToLowerInvariant() switch
    {
        "active" => ErrorCodes.None,
        "locked" => ErrorCodes.AccountLocked,
        "retired" => ErrorCodes.AccountRetired,
        "neveractivated" => ErrorCodes.AccountNeverActivated,
        _ => ErrorCodes.AccountNotFound,
    };

    /// <summary>E1: a new session token, or the refusal code.</summary>
    public (int Code, string? Token) Login(string? email, string? password, string? app)
    {
        lock (gate)
        {
            var user = FindUser(email);
            if (user is null || string.IsNullOrEmpty(password) || user.Password != password)
                return (ErrorCodes.InvalidEmailOrPassword, null);
            var code = StatusCode(user);
            if (code != ErrorCodes.None) return (code, null);
            if (!user.HasApp(app)) return (ErrorCodes.AccountNotFound, null);
            var token = Guid.NewGuid().ToString("N");
            sessions[token] = user.Email;
            return (ErrorCodes.None, token);
        }
    }

    public SeedUser? UserForSession(string? token)
    {
        if (string.IsNullOrEmpty(token)) return null;
        lock (gate)
            return sessions.TryGetValue(token, out var email) ? FindUser(email) : null;
    }

    public void EndSession(string? token)
    {
        if (string.IsNullOrEmpty(token)) return;
        lock (gate) sessions.Remove(token);
    }

    /// <summary>E4: records the request for an active LIMS user, else the refusal code.</summary>
    public int RequestPasswordReset(string? email)
    {
        lock (gate)
        {
            var user = FindUser(email);
            if (user is null || !user.HasApp(App)) return ErrorCodes.AccountNotFound;
            var code = StatusCode(user);
            if (code != ErrorCodes.None) return code;
            var request = new ResetRequest { Email = user.Email, RequestedAt = DateTime.Now };
            state.PasswordResets.Add(request);
            try { Save(); }
            catch (Exception e) when (e is IOException or UnauthorizedAccessException)
            {
                state.PasswordResets.Remove(request);
                return ErrorCodes.CouldNotSend;
            }
            return ErrorCodes.None;
        }
    }

    // ---- organisations ----

    OrgRow? Org(int id) => seed.Orgs.FirstOrDefault(o => o.OrgId == id);
    bool IsLab(int orgId) => Org(orgId) is { IsClient: false };
    bool Linked(int lab, int client) => seed.OrgLinks.Any(l => l.LabOrgId == lab && l.ClientOrgId == client);

    /// <summary>The other side: a lab's linked clients, a client's linked labs; never its own org.</summary>
    HashSet<int> Counterparts(int own) => (IsLab(own)
        ? seed.OrgLinks.Where(l => l.LabOrgId == own).Select(l => l.ClientOrgId)
        : seed.OrgLinks.Where(l => l.ClientOrgId == own).Select(l => l.LabOrgId)).Where(id => id != own).ToHashSet();

    /// <summary>The client orgs whose sites, buildings, assets and asset types a user sees and may
    /// upload to: a lab user's linked clients, a client user's own org.</summary>
    HashSet<int> ClientScope(int own) => IsLab(own) ? Counterparts(own) : [own];

    // ---- E6 GetLatest ----

    IEnumerable<(SiteRow Row, DateTime At)> AllSites() => seed.Sites.Select(r => (r, seededAt)).Concat(state.Sites.Select(r => ((SiteRow)r, r.Changed)));
    IEnumerable<(BuildingRow Row, DateTime At)> AllBuildings() => seed.Buildings.Select(r => (r, seededAt)).Concat(state.Buildings.Select(r => ((BuildingRow)r, r.Changed)));
    IEnumerable<(AssetRow Row, DateTime At)> AllAssets() => seed.Assets.Select(r => (r, seededAt)).Concat(state.Assets.Select(r => ((AssetRow)r, r.Changed)));

    /// <summary>Rows in the user's scope changed at or after <paramref name="since"/> (all when null).</summary>
    public DownloadData GetLatest(SeedUser user, DateTime? since)
    {
        lock (gate)
        {
            var now = DateTime.Now;
            bool Changed(DateTime at) => since is null || at >= since;
            var own = user.Account.OrgID;
            var others = Counterparts(own);
            var scope = ClientScope(own);
            return new DownloadData
            {
                LastSyncDate = now.ToString("dd-MM-yyyy HH:mm:ss", CultureInfo.InvariantCulture),
                Orgs = seed.Orgs.Where(o => others.Contains(o.OrgId) && Changed(seededAt)).ToList(),
                Sites = AllSites().Where(x => scope.Contains(x.Row.OrgId) && Changed(x.At))
                    .Select(x => new SiteRow { SiteId = x.Row.SiteId, SiteName = x.Row.SiteName, OrgId = x.Row.OrgId }).ToList(),
                Buildings = AllBuildings().Where(x => scope.Contains(x.Row.OrgId) && Changed(x.At))
                    .Select(x => new BuildingRow { BuildingId = x.Row.BuildingId, BuildingName = x.Row.BuildingName, SiteId = x.Row.SiteId, OrgId = x.Row.OrgId }).ToList(),
                Assets = AllAssets().Where(x => scope.Contains(x.Row.OrgId) && Changed(x.At))
                    .Select(x => new AssetRow
                    {
                        AssetId = x.Row.AssetId, AssetName = x.Row.AssetName, BuildingId = x.Row.BuildingId, AssetTypeId = x.Row.AssetTypeId,
                        AreaName = x.Row.AreaName, SpaceName = x.Row.SpaceName, OrgId = x.Row.OrgId,
                    }).ToList(),
                AssetTypes = seed.AssetTypes.Where(t => scope.Contains(t.OrgId) && Changed(seededAt)).ToList(),
                AnalysisTypes = seed.AnalysisTypes.Where(_ => Changed(seededAt)).ToList(),
                SysMatrixTypes = seed.SysMatrixTypes.Where(_ => Changed(seededAt)).ToList(),
                Alert = null,
            };
        }
    }

    // ---- E7 SendCompleted ----

    sealed class Refusal(int code, string message) : Exception(message)
    {
        public int Code { get; } = code;
    }

    static bool Same(string? a, string? b) =>
        string.Equals(a?.Trim() ?? "", b?.Trim() ?? "", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Stores an upload, all or nothing. Refused with NoPermission when a site, building or asset is
    /// for an org outside the user's client scope, when it points at an existing server row outside
    /// that scope, or when a sample's PrimaryOrgId is not a client in scope, its SecondaryOrgId is not
    /// a lab linked to that client, or neither is the user's own org. Refused with AlreadyComplete
    /// when a sample's ClientReference names a completed job of its PrimaryOrgId. Otherwise each
    /// site/building/asset of the payload gets a new server id (children follow their parent's) unless
    /// the same user stored it before (same device id, name and parent: a resend), and samples are
    /// stored once per SampleId and CocNo; those whose CocNo the server already held are skipped and
    /// returned.
    /// </summary>
    public (int Code, string? Message, List<string>? Duplicates) Upload(SeedUser user, UploadData data)
    {
        lock (gate)
        {
            try { return (ErrorCodes.None, null, Apply(user, data)); }
            catch (Refusal r) { return (r.Code, r.Message, null); }
        }
    }

    List<string>? Apply(SeedUser user, UploadData data)
    {
        var now = DateTime.Now;
        var who = user.Email;
        var own = user.Account.OrgID;
        var scope = ClientScope(own);
        var newSites = new List<StoredSite>();
        var newBuildings = new List<StoredBuilding>();
        var newAssets = new List<StoredAsset>();
        Dictionary<int, int> siteMap = [], buildingMap = [], assetMap = []; // the device's id -> server id
        var restamp = new List<IUploaded>();
        var found = new List<(UploadSample Sample, int AssetId)>();
        int nextSite = AllSites().Select(x => x.Row.SiteId).DefaultIfEmpty().Max() + 1;
        int nextBuilding = AllBuildings().Select(x => x.Row.BuildingId).DefaultIfEmpty().Max() + 1;
        int nextAsset = AllAssets().Select(x => x.Row.AssetId).DefaultIfEmpty().Max() + 1;

        void Allowed(int orgId, string what)
        {
            if (!scope.Contains(orgId))
                throw new Refusal(ErrorCodes.NoPermission, $"{who} may not upload {what} for organisation {orgId}.");
        }

        // The same row sent again by the same user (e.g. after a lost answer): the stored one, stamped anew
        // once the upload is accepted so that the next download carries it.
        T? Resent<T>(IEnumerable<T> rows) where T : class, IUploaded
        {
            var row = rows.FirstOrDefault(r => r.UploadedBy == who);
            if (row is not null) restamp.Add(row);
            return row;
        }

        // A reference to a row not made in this payload is a server id.
        int SiteRef(int id)
        {
            if (siteMap.TryGetValue(id, out var mapped)) return mapped;
            foreach (var x in AllSites().Where(x => x.Row.SiteId == id)) Allowed(x.Row.OrgId, $"to site {id}");
            return id;
        }
        int BuildingRef(int id)
        {
            if (buildingMap.TryGetValue(id, out var mapped)) return mapped;
            foreach (var x in AllBuildings().Where(x => x.Row.BuildingId == id)) Allowed(x.Row.OrgId, $"to building {id}");
            return id;
        }
        int AssetRef(int id)
        {
            if (assetMap.TryGetValue(id, out var mapped)) return mapped;
            foreach (var x in AllAssets().Where(x => x.Row.AssetId == id)) Allowed(x.Row.OrgId, $"to asset {id}");
            return id;
        }

        int Site(UploadSite s)
        {
            if (siteMap.TryGetValue(s.SiteId, out var id)) return id;
            Allowed(s.OrgId, $"site '{s.SiteName}'");
            if (Resent(state.Sites.Where(r => r.LocalId == s.SiteId && r.OrgId == s.OrgId && Same(r.SiteName, s.SiteName))) is { } again)
                return siteMap[s.SiteId] = again.SiteId;
            newSites.Add(new StoredSite
            {
                SiteId = id = nextSite++, SiteName = s.SiteName, OrgId = s.OrgId, LocalId = s.SiteId, UploadedBy = who, Changed = now,
            });
            return siteMap[s.SiteId] = id;
        }

        int Building(UploadBuilding b, int? siteId)
        {
            if (buildingMap.TryGetValue(b.BuildingId, out var id)) return id;
            Allowed(b.OrgId, $"building '{b.BuildingName}'");
            var site = siteId ?? SiteRef(b.SiteId);
            if (Resent(state.Buildings.Where(r => r.LocalId == b.BuildingId && r.SiteId == site && r.OrgId == b.OrgId && Same(r.BuildingName, b.BuildingName))) is { } again)
                return buildingMap[b.BuildingId] = again.BuildingId;
            newBuildings.Add(new StoredBuilding
            {
                BuildingId = id = nextBuilding++, BuildingName = b.BuildingName, SiteId = site, OrgId = b.OrgId,
                Address = b.Address, LocalId = b.BuildingId, UploadedBy = who, Changed = now,
            });
            return buildingMap[b.BuildingId] = id;
        }

        int Asset(UploadAsset a, int? buildingId)
        {
            if (assetMap.TryGetValue(a.AssetId, out var id)) return id;
            Allowed(a.OrgId, $"asset '{a.AssetName}'");
            var building = buildingId ?? BuildingRef(a.BuildingId);
            if (Resent(state.Assets.Where(r => r.LocalId == a.AssetId && r.BuildingId == building && r.OrgId == a.OrgId && r.AssetTypeId == a.AssetTypeId
                    && Same(r.AssetName, a.AssetName) && Same(r.AreaName, a.AreaName) && Same(r.SpaceName, a.SpaceName))) is { } again)
                return assetMap[a.AssetId] = again.AssetId;
            newAssets.Add(new StoredAsset
            {
                AssetId = id = nextAsset++, AssetName = a.AssetName, BuildingId = building,
                AssetTypeId = a.AssetTypeId, AreaName = a.AreaName, SpaceName = a.SpaceName, OrgId = a.OrgId,
                LocalId = a.AssetId, UploadedBy = who, Changed = now,
            });
            return assetMap[a.AssetId] = id;
        }

        void WalkAsset(UploadAsset a, int? buildingId)
        {
            var assetId = Asset(a, buildingId);
            foreach (var s in a.Samples ?? []) found.Add((s, assetId));
        }
        void WalkBuilding(UploadBuilding b, int? siteId)
        {
            var buildingId = Building(b, siteId);
            foreach (var a in b.Assets ?? []) WalkAsset(a, buildingId);
        }

        foreach (var s in data.Sites ?? [])
        {
            var siteId = Site(s);
            foreach (var b in s.Buildings ?? []) WalkBuilding(b, siteId);
        }
        foreach (var b in data.Buildings ?? []) WalkBuilding(b, null);
        foreach (var a in data.Assets ?? []) WalkAsset(a, null);
        foreach (var s in data.Samples ?? []) found.Add((s, AssetRef(s.AssetId)));

        // Once per SampleId and per CocNo within this payload; the first copy wins.
        var ids = new HashSet<int>();
        var cocs = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        var samples = found.Where(x => ids.Add(x.Sample.SampleId)
            && (string.IsNullOrWhiteSpace(x.Sample.CocNo) || cocs.Add(x.Sample.CocNo.Trim()))).ToList();

        foreach (var (s, _) in samples)
            if (!scope.Contains(s.PrimaryOrgId) || !Linked(s.SecondaryOrgId, s.PrimaryOrgId) || (own != s.PrimaryOrgId && own != s.SecondaryOrgId))
                throw new Refusal(ErrorCodes.NoPermission,
                    $"{who} may not upload sample {s.CocNo} for client {s.PrimaryOrgId} and lab {s.SecondaryOrgId}.");
        foreach (var (s, _) in samples)
            if (!string.IsNullOrWhiteSpace(s.ClientReference)
                && seed.CompletedJobs.Any(j => j.OrgId == s.PrimaryOrgId && Same(j.ClientReference, s.ClientReference)))
                throw new Refusal(ErrorCodes.AlreadyComplete, $"Job {s.ClientReference.Trim()} is already complete.");

        var held = seed.ServerSamples.Concat(state.Samples).Select(x => x.CocNo?.Trim())
            .Where(c => !string.IsNullOrEmpty(c)).ToHashSet(StringComparer.OrdinalIgnoreCase);
        var duplicates = new List<string>();
        int nextSample = state.Samples.Select(x => x.SampleId).DefaultIfEmpty().Max() + 1;
        var newSamples = new List<StoredSample>();
        foreach (var (s, assetId) in samples)
        {
            var coc = s.CocNo?.Trim();
            if (!string.IsNullOrEmpty(coc) && held.Contains(coc))
            {
                duplicates.Add(coc);
                continue;
            }
            newSamples.Add(new StoredSample
            {
                SampleId = nextSample++, LocalSampleId = s.SampleId, CocNo = coc, AssetId = assetId,
                AnalysisTypeId = s.AnalysisTypeId, MatrixTypeId = s.MatrixTypeId, DateOfSample = s.DateOfSample,
                PrimaryOrgId = s.PrimaryOrgId, SecondaryOrgId = s.SecondaryOrgId, Temperature = s.Temperature,
                ClientReference = s.ClientReference, Customer = s.Customer, UploadedBy = who, UploadedAt = now,
            });
        }

        foreach (var row in restamp) row.Changed = now;
        state.Sites.AddRange(newSites);
        state.Buildings.AddRange(newBuildings);
        state.Assets.AddRange(newAssets);
        state.Samples.AddRange(newSamples);
        Save();
        return duplicates.Count == 0 ? null : duplicates;
    }

    /// <summary>Writes store.json (through a temporary file, so readers never see half of it).</summary>
    void Save()
    {
        var tmp = storePath + ".tmp";
        File.WriteAllText(tmp, JsonSerializer.Serialize(state, Json.File));
        File.Move(tmp, storePath, overwrite: true);
    }
}
