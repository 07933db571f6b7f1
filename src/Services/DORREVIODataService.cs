/*
 * Wraps the loyalty service's HTTP endpoints. The account calls (login, register, verify, resend,
 * password reset, favourite store, VIP refresh) post JSON to the v2 Mobile routes. Coupons,
 * transactions, balance and portal handoff post form fields to the root, and stores is a GET with
 * a query string. Each call creates its own HttpClient, treats only a 200 reply as success, and
 * deserializes the body with Newtonsoft.Json. Coupons and balance are cached in MonkeyCache's
 * Barrel under keys that include the email, and balance also copies plan and expiry into
 * SecureStorage.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using MonkeyCache.FileStore;
using Newtonsoft.Json;
using DrareVia.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DrareVia.Services
{
    public class DORREVIODataService : IMDKLDataService
    {
        /// <summary>
        /// Static, so it is shared by every instance. Coupons holds it around each cache read and
        /// write, and GetStores holds it around its console write and its return. Balance uses the
        /// cache without taking it.
        /// </summary>
        private static readonly object padlock = new object();

        public DORREVIODataService()
        {
        }

        /// <summary>
        /// The loyalty service's address: the DORREVIO_API setting, else the production service.
        /// </summary>
        static readonly string ApiRoot = (Environment.GetEnvironmentVariable("DORREVIO_API") ?? "https://prod.api.loyalty.example").TrimEnd('/');
        /// <summary>
        /// ApiRoot is trimmed, so ApiBase ends in exactly one slash. For example, a setting of "X/"
        /// or "X" both give "X/" here and "X/v2/" for ApiBaseUrl. The form-field routes build on
        /// ApiBase and the JSON Mobile routes build on ApiBaseUrl.
        /// </summary>
        static readonly string ApiBase = ApiRoot + "/";
        static readonly string ApiBaseUrl = ApiRoot + "/v2/";
        /// <summary>
        /// Performs Login to api
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns>LoginModel, or null on failure</returns>
        public async Task<LoginModel> Login(string username, string password)
        {
            // The catch turns any failure, such as a network error, a timeout or malformed JSON,
            // into null. That is the same result as a non-200 reply, so callers cannot tell
            // rejected credentials from an unreachable service.
            try
            {
                var client = new HttpClient();
                var url = ApiBaseUrl + "Mobile/Login";
                var login = new AppLogin();
                login.Email = username;
                login.Password = password;
                var content = new StringContent(JsonConvert.SerializeObject(login), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(url, content);
                // Only status 200 counts. A 201, a 204 or any error status leaves responseString
                // null, and the body is then never read.
                var responseString = response.StatusCode == HttpStatusCode.OK ? response.Content.ReadAsStringAsync().GetAwaiter().GetResult() : null;
                return responseString != null ? JsonConvert.DeserializeObject<LoginModel>(responseString) : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Performs Register to api
        /// </summary>
        /// <param name="model"></param>
        /// <returns>LoginModel, or null on failure</returns>
        public async Task<LoginModel> Register(RegisterModel model)
        {
            // Register has no try/catch, so network errors reach the caller as exceptions, while a
            // non-200 status returns null. The RegisterModel is serialized with Newtonsoft's
            // default settings, so its property names become the JSON field names.
            var client = new HttpClient();
            var url = ApiBaseUrl + "Mobile/RegisterNV";
            var content = new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");
            var response = await client.PostAsync(url, content);
            var responseString = response.StatusCode == HttpStatusCode.OK ? response.Content.ReadAsStringAsync().GetAwaiter().GetResult() : null;
            return responseString != null ? JsonConvert.DeserializeObject<LoginModel>(responseString) : null;
        }

        /// <summary>
        /// Performs Verify to api
        /// </summary>
        /// <param name="emailAddress"></param>
        /// <param name="code"></param>
        /// <returns>LoginModel always returns either fail with message or success</returns>
        public async Task<LoginModel> Verify(string emailAddress, string code)
        {
            var client = new HttpClient();
            var url = ApiBaseUrl + "Mobile/Verify";
            // The anonymous type's property names become the JSON field names the service
            // receives, so renaming them changes the request.
            var login = new { EmailAddress = emailAddress, VerificationCode = code };
            var content = new StringContent(JsonConvert.SerializeObject(login), Encoding.UTF8, "application/json");
            var response = await client.PostAsync(url, content);
            var responseString = response.StatusCode == HttpStatusCode.OK ? response.Content.ReadAsStringAsync().GetAwaiter().GetResult() : null;
            // A non-200 reply becomes a failed LoginModel. Exceptions from the request itself,
            // such as network errors, still propagate because nothing catches them.
            return responseString != null ? JsonConvert.DeserializeObject<LoginModel>(responseString) : new LoginModel { Success = false, Message= "Failure" };
        }

        /// <summary>
        /// Performs MaskedVerify to api
        /// </summary>
        /// <param name="emailAddress"></param>
        /// <param name="maskedEmailAddress"></param>
        /// <param name="accountHash"></param>
        /// <param name="vipNumber"></param>
        /// <returns>LoginModel always returns either fail with message or success</returns>
        public async Task<LoginModel> MaskedVerify(string emailAddress, string maskedEmailAddress, string accountHash, string vipNumber)
        {
            var client = new HttpClient();
            var url = ApiBaseUrl + "Mobile/MaskedVerify";
            // The account hash goes out under the field name RequestHash, as it does in every
            // other call here that carries a hash.
            var login = new { EmailAddress = emailAddress, MaskedEmailAddress= maskedEmailAddress, RequestHash=accountHash, VipNumber=vipNumber };
            var content = new StringContent(JsonConvert.SerializeObject(login), Encoding.UTF8, "application/json");
            var response = await client.PostAsync(url, content);
            var responseString = response.StatusCode == HttpStatusCode.OK ? response.Content.ReadAsStringAsync().GetAwaiter().GetResult() : null;
            return responseString != null ? JsonConvert.DeserializeObject<LoginModel>(responseString) : new LoginModel { Success = false, Message = "Failure" };
        }

        /// <summary>
        /// Performs Verify resend to api
        /// </summary>
        /// <param name="emailAddress"></param>
        /// <returns>LoginModel always returns either fail with message or success</returns>
        public async Task<LoginModel> ResendVerify(string emailAddress)
        {
            var client = new HttpClient();
            var url = ApiBaseUrl + "Mobile/ResendVerify";
            var login = new { EmailAddress = emailAddress };
            var content = new StringContent(JsonConvert.SerializeObject(login), Encoding.UTF8, "application/json");
            var response = await client.PostAsync(url, content);
            var responseString = response.StatusCode == HttpStatusCode.OK ? response.Content.ReadAsStringAsync().GetAwaiter().GetResult() : null;
            return responseString != null ? JsonConvert.DeserializeObject<LoginModel>(responseString) : new LoginModel { Success = false, Message = "Failure" };
        }

        /// <summary>
        /// Performs Coupons
        /// </summary>
        /// <param name="emailAddress"></param>
        /// <param name="accountHash"></param>
        /// <param name="invalidate"></param>
        /// <returns>List of CouponModel, or null on failure</returns>
        public async Task<List<CouponModel>> Coupons(string emailAddress, string accountHash, bool invalidate)
        {
            var client = new HttpClient();
            // The base already ends in a slash, so this URL has a double slash; with the email it is
            // also the cache key, so any change makes existing entries unreachable.
            var url = ApiBase + "/coupons";
            try
            {
                lock (padlock)
                {
                    // The cached list is returned only when the entry is unexpired and invalidate
                    // is false. With invalidate true the method always asks the service, and a
                    // successful reply then replaces the cached entry. Any exception while reading
                    // the cache is swallowed, and the method falls through to the network request.
                    if (!Barrel.Current.IsExpired(key: url + emailAddress) && !invalidate)
                        return Barrel.Current.Get<List<CouponModel>>(key: url + emailAddress);
                }
            }
            catch (Exception)
            {
            }

            // Unlike the Mobile routes, these credentials are sent as form fields, not as a JSON
            // body.
            var parms = new List<KeyValuePair<string, string>>();
            parms.Add(new KeyValuePair<string, string>("EmailAddress", emailAddress));
            parms.Add(new KeyValuePair<string, string>("RequestHash", accountHash));
            var content = new FormUrlEncodedContent(parms);
            var response = await client.PostAsync(url, content);
            // A non-200 reply returns null below and leaves any existing cache entry untouched.
            var responseString = response.StatusCode == HttpStatusCode.OK ? response.Content.ReadAsStringAsync().GetAwaiter().GetResult() : null;
            if (responseString != null)
            {
                // Only the coupons member of the wrapper object is returned and cached.
                var ret = JsonConvert.DeserializeObject<CouponRoot>(responseString).coupons;
                try
                {
                    lock (padlock)
                    {
                        // Kept for one minute under a key that includes the email, so a different
                        // account inside that minute asks the service for its own coupons.
                        Barrel.Current.Add<List<CouponModel>>(key: url + emailAddress, data: ret, expireIn: TimeSpan.FromMinutes(1));
                    }
                }
                catch (Exception)
                {
                }

                return ret;
            }
            return null;
        }

        /// <summary>
        /// Performs portalHandOff
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="hash"></param>
        /// <returns>HandoffModel</returns>
        public async Task<HandoffModel> PortalHandOff(string userId, string hash)
        {
            var client = new HttpClient();
            // The user id is sent as customerId together with the hash. A non-200 reply gives
            // null, and request exceptions propagate.
            var url = ApiBase + "portal/handoff";
            var parms = new List<KeyValuePair<string, string>>();
            parms.Add(new KeyValuePair<string, string>("customerId", userId));
            parms.Add(new KeyValuePair<string, string>("RequestHash", hash));
            var content = new FormUrlEncodedContent(parms);
            var response = await client.PostAsync(url, content);
            var responseString = response.StatusCode == HttpStatusCode.OK ? response.Content.ReadAsStringAsync().GetAwaiter().GetResult() : null;
            return responseString != null ? JsonConvert.DeserializeObject<HandoffModel>(responseString) : null;
        }
        /// <summary>
        /// Performs SendPasswordResetLink
        /// </summary>
        /// <param name="emailAddress"></param>
        /// <returns>bool</returns>
        public async Task<bool> SendPasswordResetLink(string emailAddress)
        {
            var client = new HttpClient();
            var url = ApiBaseUrl + "Mobile/SendForgotPasswordCode";
            var login = new { EmailAddress = emailAddress };
            var content = new StringContent(JsonConvert.SerializeObject(login), Encoding.UTF8, "application/json");
            var response = await client.PostAsync(url, content);
            var responseString = response.StatusCode == HttpStatusCode.OK ? response.Content.ReadAsStringAsync().GetAwaiter().GetResult() : null;
            // Success needs a 200 reply whose lowercased body is exactly "true". "True" passes,
            // but a JSON-quoted "\"true\"" or "true" followed by a newline does not.
            return (responseString != null && responseString.ToLower() == "true");
        }
        /// <summary>
        /// Performs SetFavouriteStore
        /// </summary>
        /// <param name="emailAddress"></param>
        /// <param name="hash"></param>
        /// <param name="storeNumber"></param>
        /// <returns>bool</returns>
        public async Task<bool> SetFavouriteStore(string emailAddress, string hash, string storeNumber)
        {
            var client = new HttpClient();
            var url = ApiBaseUrl + "Mobile/SetFavouriteStore";
            var login = new { email = emailAddress, requestHash = hash, favouriteStore = storeNumber };
            var content = new StringContent(JsonConvert.SerializeObject(login), Encoding.UTF8, "application/json");
            var response = await client.PostAsync(url, content);
            var responseString = response.StatusCode == HttpStatusCode.OK ? response.Content.ReadAsStringAsync().GetAwaiter().GetResult() : null;
            // Any 200 reply counts as success, whatever its body says.
            return (responseString != null);
        }
        /// <summary>
        /// Performs ResetPassword
        /// </summary>
        /// <param name="emailAddress"></param>
        /// <param name="code"></param>
        /// <param name="password"></param>
        /// <returns>bool</returns>
        public async Task<bool> ResetPassword(string emailAddress, string code, string password)
        {
            var client = new HttpClient();
            var url = ApiBaseUrl + "Mobile/ForgotPassword";
            var login = new { VerificationCode = code, NewPassword = password,  EmailAddress = emailAddress };
            var content = new StringContent(JsonConvert.SerializeObject(login), Encoding.UTF8, "application/json");
            var response = await client.PostAsync(url, content);
            var responseString = response.StatusCode == HttpStatusCode.OK ? response.Content.ReadAsStringAsync().GetAwaiter().GetResult() : null;
            // Uses the same exact "true" body check as SendPasswordResetLink.
            return (responseString != null && responseString.ToLower() == "true");
        }

        /// <summary>
        /// Performs Stores
        /// </summary>
        /// <returns>List of StorePublic</returns>
        public async Task<List<StorePublic>> GetStores(int radius, double lat, double lng)
        {
            var client = new HttpClient();
            // Coordinates are rounded to three decimals before the query is built. For example,
            // 51.50735 becomes 51.507, so nearby positions produce identical URLs.
            lat = Math.Round(lat, 3);
            lng = Math.Round(lng, 3);
            // The numbers are formatted with the invariant culture, so the query string keeps a
            // decimal point whatever the device's locale.
            var url = ApiBase + "stores/info/GetStores" + FormattableString.Invariant($"?radius={radius}&lat={lat}&lng={lng}");
            // The lock serializes only this console write with the other holders of padlock; the
            // request runs outside it.
            lock (padlock)
                Console.WriteLine("Stores");
            var response = await client.GetAsync(url);
            var responseString = response.StatusCode == HttpStatusCode.OK ? response.Content.ReadAsStringAsync().GetAwaiter().GetResult() : null;
            // A non-200 reply gives null, and store results are never cached.
            if (responseString == null)
                return null;
            var s = JsonConvert.DeserializeObject<List<StorePublic>>(responseString);
            lock (padlock)
                return s;
        }

        /// <summary>
        /// Performs Transactions
        /// </summary>
        /// <param name="emailAddress"></param>
        /// <param name="hash"></param>
        /// <returns>List of TransactionModel, or null on failure</returns>
        public async Task<List<TransactionModel>> Transactions(string emailAddress, string hash)
        {
            var client = new HttpClient();
            // Transactions are not cached, so every call posts again. A non-200 reply gives null.
            var url = ApiBase + "/transactions";
            var parms = new List<KeyValuePair<string, string>>();
            parms.Add(new KeyValuePair<string, string>("EmailAddress", emailAddress));
            parms.Add(new KeyValuePair<string, string>("RequestHash", hash));
            var content = new FormUrlEncodedContent(parms);
            var response = await client.PostAsync(url, content);
            var responseString = response.StatusCode == HttpStatusCode.OK ? response.Content.ReadAsStringAsync().GetAwaiter().GetResult() : null;
            return responseString != null ? JsonConvert.DeserializeObject<List<TransactionModel>>(responseString) : null;
        }

        /// <summary>
        /// Performs VIPRefresh to api
        /// </summary>
        /// <param name="emailAddress"></param>
        /// <param name="hash"></param>
        /// <returns>LoginModel always returns either fail with message or success</returns>
        public async Task<LoginModel> VIPAuth(string emailAddress, string hash)
        {
            var client = new HttpClient();
            // This method posts the email and hash as JSON to the VIPRefresh route.
            var url = ApiBaseUrl + "Mobile/VIPRefresh";
            var parms = new { EmailAddress = emailAddress, RequestHash = hash };
            var content = new StringContent(JsonConvert.SerializeObject(parms), Encoding.UTF8, "application/json");
            var response = await client.PostAsync(url, content);
            var responseString = response.StatusCode == HttpStatusCode.OK ? response.Content.ReadAsStringAsync().GetAwaiter().GetResult() : null;
            return responseString != null ? JsonConvert.DeserializeObject<LoginModel>(responseString) : new LoginModel { Success = false, Message = "Failure" };
        }
        /// <summary>
        /// Performs Balance
        /// </summary>
        /// <param name="emailAddress"></param>
        /// <param name="hash"></param>
        /// <returns>BalanceModel</returns>
        public async Task<BalanceModel> Balance(string emailAddress, string hash)
        {
            var client = new HttpClient();
            // Balance is cached under this URL plus "m" and the email, a key separate from the request URL.
            var url = ApiBase + "/balance";
            // Unlike coupons, this cache has no invalidate flag and no try/catch.
            if (!Barrel.Current.IsExpired(key: url + "m" + emailAddress)) { 
                return Barrel.Current.Get<BalanceModel>(key: url+ "m" + emailAddress);
            }
            var parms = new List<KeyValuePair<string, string>>();
            parms.Add(new KeyValuePair<string, string>("EmailAddress", emailAddress));
            parms.Add(new KeyValuePair<string, string>("RequestHash", hash));
            var content = new FormUrlEncodedContent(parms);
            var response = await client.PostAsync(url, content);
            var responseString = response.StatusCode == HttpStatusCode.OK ? response.Content.ReadAsStringAsync().GetAwaiter().GetResult() : null;
            // A non-200 reply throws NullReferenceException instead of returning null, so callers
            // must catch it. Nothing is cached in that case.
            if (responseString == null)
                throw new NullReferenceException();
            var balanceModel = JsonConvert.DeserializeObject<BalanceModel>(responseString);
            // Expiry and Plan are written to SecureStorage only when they are non-empty, so a
            // reply without them leaves the values stored earlier in place.
            if (!string.IsNullOrEmpty(balanceModel.Expiry))
            {
                await SecureStorage.SetAsync("ExpireDate", balanceModel.Expiry);
            }
            if (!string.IsNullOrEmpty(balanceModel.Plan))
            {
                await SecureStorage.SetAsync("MemberPlan", balanceModel.Plan);
            }
            // The balance is cached for three minutes, and only after the SecureStorage writes
            // finish. If one of those writes throws, the balance is neither cached nor returned.
            Barrel.Current.Add<BalanceModel>(key: url+ "m" + emailAddress, data: balanceModel, expireIn: TimeSpan.FromMinutes(3));
            return balanceModel;
        }
	}
}
