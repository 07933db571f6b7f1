// Stands in for the loyalty service that src/Services/DORREVIODataService.cs calls: starts it on LOYALTY_URL.
LoyaltyApi.LoyaltyService.Create(Environment.GetEnvironmentVariable("LOYALTY_URL") ?? "http://127.0.0.1:5080").Run();
