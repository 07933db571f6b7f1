// Stands in for the loyalty service that src/Services/DORREVIODataService.cs calls. It answers the requests that
// client sends, on the paths it sends them ("//coupons" and the like included), from members, VIP records, stores,
// transactions and coupons loaded from seed.json and held in memory; given a data file (LOYALTY_DATA), it starts from
// that file when it exists and writes its whole state there after each change. Codes it would e-mail are printed.
using System.Globalization;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace LoyaltyApi;

/// <summary>
/// Each request, whatever its path, goes to one handler that reads the fields from a form or JSON
/// body into a Req and passes the method and raw path to Data.Answer, whose switch picks the
/// operation and returns a status with an optional JSON body. Answering and saving run under one
/// lock on the shared Data; the state is serialized after each answer and written to the data file
/// only when it differs from the text last saved, so a request that changes nothing leaves the file
/// untouched. Sign-in and registration hand out a random hash, recorded in Hashes against the
/// member's Id. The routes behind ByHash answer 401 unless that hash maps to a member whose email
/// matches the one sent, ignoring case and surrounding spaces. Verification and reset codes are six
/// random digits kept on the member and cleared once used.
/// </summary>
public static class LoyaltyService
{
    // The app's own property names (PascalCase, "coupons", "code"), read case-insensitively.
    static readonly JsonSerializerOptions Json = new() { PropertyNameCaseInsensitive = true, PropertyNamingPolicy = null };

    public static WebApplication Create(string url, string dataFile = null)
    {
        var start = dataFile != null && File.Exists(dataFile) ? dataFile : Path.Combine(AppContext.BaseDirectory, "seed.json");
        var data = JsonSerializer.Deserialize<Data>(File.ReadAllText(start), Json);
        var saved = dataFile == null ? null : JsonSerializer.Serialize(data, Json);
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseUrls(url);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var app = builder.Build();
        // One terminal handler matching the raw path, since routing would not see "//coupons" as sent.
        app.Run(async ctx =>
        {
            var req = new Req();
            if (ctx.Request.HasFormContentType)
            {
                var form = await ctx.Request.ReadFormAsync();
                req.EmailAddress = form["EmailAddress"];
                req.RequestHash = form["RequestHash"];
                req.CustomerId = form["customerId"];
            }
            else if (ctx.Request.HasJsonContentType())
                req = await JsonSerializer.DeserializeAsync<Req>(ctx.Request.Body, Json) ?? req;
            (int status, object body) answer;
            lock (data)
            {
                answer = data.Answer(ctx.Request.Method + " " + ctx.Request.Path.Value, req, ctx.Request.Query);
                var state = dataFile == null ? null : JsonSerializer.Serialize(data, Json);
                if (state != saved)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(dataFile)));
                    File.WriteAllText(dataFile, saved = state);
                }
            }
            ctx.Response.StatusCode = answer.status;
            if (answer.body != null)
                await ctx.Response.WriteAsJsonAsync(answer.body, Json);
        });
        app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine("[loyalty] listening on " + string.Join(", ", app.Urls)));
        return app;
    }

    // Every field the client sends, in JSON or form bodies.
    class Req
    {
        public string Email { get; set; }
        public string EmailAddress { get; set; }
        public string Password { get; set; }
        public string NewPassword { get; set; }
        public string VerificationCode { get; set; }
        public string MaskedEmailAddress { get; set; }
        public string RequestHash { get; set; }
        public string VipNumber { get; set; }
        public string FavouriteStore { get; set; }
        public string CustomerId { get; set; }
        public bool IsSocial { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string CouponCode { get; set; }
        public string AccessToken { get; set; }
    }

    class Member
    {
        public string Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string AccountNumber { get; set; }
        public bool Verified { get; set; }
        public bool Locked { get; set; }
        public string FavStore { get; set; }
        public List<JsonObject> Transactions { get; set; } = new();
        public List<JsonObject> Coupons { get; set; } = new();
        public string SocialToken { get; set; }
        public string Code { get; set; }
        public string ResetCode { get; set; }
    }

    class Vip
    {
        public string Number { get; set; }
        public string Email { get; set; }
        public string Plan { get; set; }
        public string Expiry { get; set; }
        public double Wallet { get; set; }
    }

    class Data
    {
        public List<Member> Members { get; set; }
        public List<Vip> Vips { get; set; }
        public List<JsonObject> Stores { get; set; }
        public Dictionary<string, JsonObject> SignupCodes { get; set; }
        // The account hashes handed out, each with its member's Id.
        public Dictionary<string, string> Hashes { get; set; } = new();

        public (int, object) Answer(string route, Req r, IQueryCollection q) => route switch
        {
            "POST /v2/Mobile/Login" => Login(r),
            "POST /v2/Mobile/RegisterNV" => Register(r),
            "POST /v2/Mobile/Verify" => Verify(r),
            "POST /v2/Mobile/MaskedVerify" => MaskedVerify(r),
            "POST /v2/Mobile/ResendVerify" => ResendVerify(r),
            "POST /v2/Mobile/SendForgotPasswordCode" => SendResetCode(r),
            "POST /v2/Mobile/ForgotPassword" => ResetPassword(r),
            "POST /v2/Mobile/SetFavouriteStore" => ByHash(r.Email, r.RequestHash, m => SetFavourite(m, r.FavouriteStore)),
            "POST /v2/Mobile/VIPRefresh" => ByHash(r.EmailAddress, r.RequestHash, m => Ok(Model(m, r.RequestHash, "Success"))),
            "POST //coupons" => ByHash(r.EmailAddress, r.RequestHash, m => Ok(new { coupons = m.Coupons })),
            "POST //transactions" => ByHash(r.EmailAddress, r.RequestHash, m => Ok(m.Transactions)),
            "POST //balance" => ByHash(r.EmailAddress, r.RequestHash, m => Ok(Balance(m))),
            "POST /portal/handoff" => Handoff(r),
            "GET /stores/info/GetStores" => GetStores(q),
            _ => (404, null)
        };

        static (int, object) Ok(object body) => (200, body);
        static (int, object) Fail(string message) => (200, new { Success = false, Message = message });
        static bool Same(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);
        Member Find(string email) => Members.Find(m => Same(m.Email, email));
        Vip VipOf(Member m) => Vips.Find(v => Same(v.Email, m.Email));
        static double Points(Member m) => m.Transactions.Sum(t => (double)t["Points"]);
        static string Digits(int n) => string.Concat(Enumerable.Range(0, n).Select(_ => RandomNumberGenerator.GetInt32(10)));

        Member OfHash(string hash) => hash != null && Hashes.TryGetValue(hash, out var id) ? Members.Find(m => m.Id == id) : null;

        (int, object) ByHash(string email, string hash, Func<Member, (int, object)> then) =>
            OfHash(hash) is Member m && Same(m.Email, email) ? then(m) : (401, null);

        string NewHash(Member m)
        {
            var hash = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
            Hashes[hash] = m.Id;
            return hash;
        }

        static void SendCode(Member m)
        {
            m.Code = Digits(6);
            Console.WriteLine($"[mail] verification code {m.Code} for {m.Email}");
        }

        // A successful LoginModel: every string filled, empty where the member has no such value.
        object Model(Member m, string hash, string message)
        {
            var v = VipOf(m);
            return new
            {
                Success = true, Message = message, m.FirstName, m.LastName, EmailAddress = m.Email, m.AccountNumber,
                AccountHash = hash, CurrentPointsBalance = Points(m), WalletBalance = v?.Wallet ?? 0, VIP = v != null,
                VIPNumber = v?.Number ?? "", VerificationNeeded = false, MaskedEmail = "", AccessToken = m.SocialToken ?? "",
                MemberPlan = v?.Plan ?? "", ExpireDate = v?.Expiry ?? "", m.Id, FavStore = m.FavStore ?? "", Locked = false
            };
        }

        (int, object) SignIn(Member m)
        {
            if (m.Locked)
                return Ok(new { Success = false, Locked = true, Message = "This account is locked", EmailAddress = m.Email });
            if (!m.Verified)
                return Ok(new { Success = false, VerificationNeeded = true, Message = "Please verify your email address", EmailAddress = m.Email });
            return Ok(Model(m, NewHash(m), "Success"));
        }

        (int, object) Login(Req r)
        {
            var m = Find(r.Email);
            if (m == null || m.Password == null || m.Password != r.Password)
                return Fail("The email or password is not right, please try again");
            return SignIn(m);
        }

        (int, object) Register(Req r)
        {
            if (string.IsNullOrWhiteSpace(r.EmailAddress))
                return Fail("Please enter your email address");
            var m = Find(r.EmailAddress);
            if (r.IsSocial)
            {
                if (string.IsNullOrEmpty(r.AccessToken))
                    return Fail("The sign-in was not completed, please try again");
                if (m == null)
                    Members.Add(m = NewMember(r));
                m.SocialToken = r.AccessToken;
                m.Verified = true;
                return SignIn(m);
            }
            if (m != null)
                return Fail("There is already an account with this email, please sign in");
            if (string.IsNullOrEmpty(r.Password))
                return Fail("Please enter a password");
            JsonObject offer = null;
            if (!string.IsNullOrWhiteSpace(r.CouponCode) && !SignupCodes.TryGetValue(r.CouponCode.Trim().ToUpperInvariant(), out offer))
                return Fail("That sign-up code is not valid");
            Vip v = null;
            if (!string.IsNullOrWhiteSpace(r.VipNumber) && (v = Vips.Find(x => Same(x.Number, r.VipNumber))) == null)
                return Fail($"We could not find the VIP membership {r.VipNumber}");
            Members.Add(m = NewMember(r));
            m.Password = r.Password;
            if (offer != null)
            {
                var coupon = (JsonObject)offer.DeepClone();
                coupon["SerialNumber"] = Digits(10);
                coupon["ValidFromDate"] = DateTime.UtcNow;
                coupon["ValidUntilDate"] = DateTime.UtcNow.AddDays(30);
                coupon["Redeemed"] = false;
                m.Coupons.Add(coupon);
            }
            if (v == null || Same(v.Email, m.Email))
            {
                m.Verified = true;
                return SignIn(m);
            }
            // The VIP record has another email: the member waits for a code, and may move the record (MaskedVerify).
            SendCode(m);
            return Ok(new
            {
                Success = false, Message = "Your VIP membership has another email address", EmailAddress = m.Email,
                AccountHash = NewHash(m), VIPNumber = v.Number, MaskedEmail = v.Email[0] + new string('*', v.Email.IndexOf('@') - 1) + v.Email[v.Email.IndexOf('@')..]
            });
        }

        Member NewMember(Req r) => new()
        {
            Id = (Members.Max(x => int.Parse(x.Id)) + 1).ToString(), FirstName = r.FirstName ?? "", LastName = r.LastName ?? "",
            Email = r.EmailAddress.Trim(), AccountNumber = "6001" + Digits(9), FavStore = ""
        };

        (int, object) Verify(Req r)
        {
            var m = Find(r.EmailAddress);
            if (m == null || m.Code == null || m.Code != r.VerificationCode?.Trim())
                return Fail("That code is not right, please check your email and try again");
            m.Code = null;
            m.Verified = true;
            return SignIn(m);
        }

        (int, object) ResendVerify(Req r)
        {
            var m = Find(r.EmailAddress);
            if (m == null || m.Verified)
                return Fail("No account with this email is waiting for verification");
            SendCode(m);
            return Ok(new { Success = true, Message = "We have sent you a new code", EmailAddress = m.Email });
        }

        (int, object) MaskedVerify(Req r) => ByHash(r.EmailAddress, r.RequestHash, m =>
        {
            var v = Vips.Find(x => Same(x.Number, r.VipNumber));
            if (v == null || !Same(v.Email, r.MaskedEmailAddress))
                return Fail("The email does not match this VIP membership");
            v.Email = m.Email;
            if (!m.Verified)
                SendCode(m);
            return Ok(Model(m, r.RequestHash, "Your VIP membership now uses this email"));
        });

        (int, object) SendResetCode(Req r)
        {
            var m = Find(r.EmailAddress);
            if (m == null)
                return (404, null);
            m.ResetCode = Digits(6);
            Console.WriteLine($"[mail] password reset code {m.ResetCode} for {m.Email}");
            return Ok(true);
        }

        (int, object) ResetPassword(Req r)
        {
            var m = Find(r.EmailAddress);
            if (m == null || m.ResetCode == null || m.ResetCode != r.VerificationCode?.Trim() || string.IsNullOrEmpty(r.NewPassword))
                return (400, null);
            m.Password = r.NewPassword;
            m.ResetCode = null;
            return Ok(true);
        }

        (int, object) SetFavourite(Member m, string storeNumber)
        {
            if (!Stores.Any(s => (string)s["StoreNumber"] == storeNumber))
                return (404, null);
            m.FavStore = storeNumber;
            return Ok(true);
        }

        (int, object) Handoff(Req r) => OfHash(r.RequestHash) is Member m && m.Id == r.CustomerId
            ? Ok(new { code = Convert.ToHexString(RandomNumberGenerator.GetBytes(12)) })
            : (401, null);

        object Balance(Member m)
        {
            var v = VipOf(m);
            return new { Balance = Points(m), VIP = v != null, Plan = v?.Plan ?? "", Expiry = v?.Expiry ?? "", Wallet = v?.Wallet ?? 0 };
        }

        (int, object) GetStores(IQueryCollection q)
        {
            var inv = CultureInfo.InvariantCulture;
            if (!int.TryParse(q["radius"], NumberStyles.Integer, inv, out var radius)
                || !double.TryParse(q["lat"], NumberStyles.Float, inv, out var lat) || !double.TryParse(q["lng"], NumberStyles.Float, inv, out var lng))
                return (400, null);
            return Ok(Stores.Select(s => (s, km: Km(lat, lng, (double)s["Latitude"], (double)s["Longitude"])))
                .Where(x => x.km <= radius).OrderBy(x => x.km).Select(x => WithHours(x.s)).ToList());
        }

        static double Km(double lat1, double lng1, double lat2, double lng2)
        {
            double Rad(double d) => d * Math.PI / 180;
            var a = Math.Pow(Math.Sin(Rad(lat2 - lat1) / 2), 2) + Math.Cos(Rad(lat1)) * Math.Cos(Rad(lat2)) * Math.Pow(Math.Sin(Rad(lng2 - lng1) / 2), 2);
            return 6371 * 2 * Math.Asin(Math.Sqrt(a));
        }

        // The store as StorePublic reads it: the seed's "Hours" (Sunday first, "HH:mm-HH:mm" or "" when closed) become
        // this week's OpeningHours (DayNumber Monday 1 to Sunday 7), TodaysHours and Open, in the store's time zone.
        static JsonObject WithHours(JsonObject seed)
        {
            var store = (JsonObject)seed.DeepClone();
            var hours = store["Hours"].AsArray();
            store.Remove("Hours");
            var zone = TimeZoneInfo.FindSystemTimeZoneById((string)store["TimeZone"]);
            var now = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, zone);
            var monday = now.Date.AddDays(-(((int)now.DayOfWeek + 6) % 7));
            var week = new JsonArray();
            var open = false;
            for (var i = 0; i < 7; i++)
            {
                var date = monday.AddDays(i);
                var text = (string)hours[(int)date.DayOfWeek];
                var day = new JsonObject
                {
                    ["DayNumber"] = i + 1, ["DayName"] = date.DayOfWeek.ToString(), ["Closed"] = string.IsNullOrEmpty(text),
                    ["DisplayHours"] = "Closed"
                };
                if (!string.IsNullOrEmpty(text))
                {
                    var from = date + TimeSpan.Parse(text.Split('-')[0], CultureInfo.InvariantCulture);
                    var to = date + TimeSpan.Parse(text.Split('-')[1], CultureInfo.InvariantCulture);
                    if (to <= from)
                        to = to.AddDays(1);
                    day["OpeningLocal"] = from;
                    day["ClosingLocal"] = to;
                    day["OpeningUtc"] = TimeZoneInfo.ConvertTimeToUtc(from, zone);
                    day["ClosingUtc"] = TimeZoneInfo.ConvertTimeToUtc(to, zone);
                    day["DisplayHours"] = (from.ToString("h:mmtt", CultureInfo.InvariantCulture) + " - " + to.ToString("h:mmtt", CultureInfo.InvariantCulture)).ToLowerInvariant();
                    open |= from <= now && now < to;
                }
                if (date == now.Date)
                    store["TodaysHours"] = day.DeepClone();
                week.Add(day);
            }
            store["OpeningHours"] = week;
            store["Open"] = open;
            return store;
        }
    }
}
