// Stands in for the loyalty service that src/Services/DORREVIODataService.cs calls: starts it on LOYALTY_URL, keeping
// its state in the file LOYALTY_DATA when that is set.
LoyaltyApi.LoyaltyService.Create(Environment.GetEnvironmentVariable("LOYALTY_URL") ?? "http://127.0.0.1:5080",
    Environment.GetEnvironmentVariable("LOYALTY_DATA") is string d && d.Trim() != "" ? d.Trim() : null).Run();
