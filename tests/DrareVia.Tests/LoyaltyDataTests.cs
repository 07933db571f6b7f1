/*
 * Checks that the loyalty service keeps its state in a data file. A first instance signs in a
 * seeded member and registers a new one, then stops. A second instance on the same file must still
 * accept the account hash from the first login and sign in the new member with their password.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using LoyaltyApi;
using Xunit;

namespace DrareVia.Tests
{
    public class LoyaltyDataTests
    {
        /// <summary>
        /// One HttpClient is shared by every request. Post sends the body as JSON and parses the
        /// reply into a JsonNode without looking at the status code.
        /// </summary>
        static readonly HttpClient Client = new HttpClient();

        static async Task<JsonNode> Post(string url, object body) =>
            JsonNode.Parse(await (await Client.PostAsJsonAsync(url, body)).Content.ReadAsStringAsync());

        [Fact]
        public async Task AServiceOnADataFileKeepsItsMembersAndHashesForTheNextStart()
        {
            var file = Path.Combine(Directory.CreateTempSubdirectory("loyalty").FullName, "state", "loyalty.json");
            // Port 0 lets the server pick a free port, so the actual address is read from Urls
            // after start.
            var first = LoyaltyService.Create("http://127.0.0.1:0", file);
            await first.StartAsync();
            var url = first.Urls.First();
            var hash = (string)(await Post(url + "/v2/Mobile/Login", new { Email = "sam@example.com", Password = "password" }))["AccountHash"];
            var kim = new { EmailAddress = "kim@example.com", Password = "s3cret", FirstName = "Kim", LastName = "Park" };
            Assert.True((bool)(await Post(url + "/v2/Mobile/RegisterNV", kim))["Success"]);
            await first.StopAsync();

            var second = LoyaltyService.Create("http://127.0.0.1:0", file);
            await second.StartAsync();
            url = second.Urls.First();
            var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["EmailAddress"] = "sam@example.com", ["RequestHash"] = hash });
            // The hash issued by the first instance authenticates this request on the second one,
            // so it passes only if the hash survived the restart.
            var transactions = JsonNode.Parse(await (await Client.PostAsync(url + "//transactions", form)).Content.ReadAsStringAsync());
            Assert.Equal(5, transactions.AsArray().Count);
            Assert.True((bool)(await Post(url + "/v2/Mobile/Login", new { Email = kim.EmailAddress, kim.Password }))["Success"]);
            await second.StopAsync();
        }
    }
}
