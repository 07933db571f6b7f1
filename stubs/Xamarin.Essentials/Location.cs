// Stand-in for Xamarin.Essentials' Location, Geolocation and Geocoding: the last known location is
// DEVICE_LOCATION ("lat,lng"), and addresses are looked up in a small list of Brisbane suburbs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum DistanceUnits
    {
        Kilometers
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double? Altitude { get; set; }

        // Great-circle distance (haversine) on a sphere of the Earth's mean radius.
        public static double CalculateDistance(double latitudeStart, double longitudeStart, double latitudeEnd, double longitudeEnd, DistanceUnits units)
        {
            double Rad(double degrees) => degrees * Math.PI / 180;
            var a = Math.Pow(Math.Sin(Rad(latitudeEnd - latitudeStart) / 2), 2) +
                    Math.Cos(Rad(latitudeStart)) * Math.Cos(Rad(latitudeEnd)) * Math.Pow(Math.Sin(Rad(longitudeEnd - longitudeStart) / 2), 2);
            return 6371.0 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }
    }

    public static class Geolocation
    {
        public static Task<Location> GetLastKnownLocationAsync()
        {
            if (Permissions.LocationWhenInUse.Status != PermissionStatus.Granted)
                throw new PermissionException("LocationWhenInUse permission was not granted: " + Permissions.LocationWhenInUse.Status);

            var parts = PhoneSettings.Get("DEVICE_LOCATION")?.Split(',');
            return Task.FromResult(parts == null ? null : new Location(
                double.Parse(parts[0], CultureInfo.InvariantCulture),
                double.Parse(parts[1], CultureInfo.InvariantCulture)));
        }
    }

    public static class Geocoding
    {
        // Suburbs and postcodes around Brisbane with the coordinates of their centres.
        static readonly (string Name, string Postcode, double Latitude, double Longitude)[] places =
        {
            ("Brisbane City", "4000", -27.4689, 153.0235),
            ("Spring Hill", "4000", -27.4597, 153.0233),
            ("New Farm", "4005", -27.4672, 153.0510),
            ("Fortitude Valley", "4006", -27.4570, 153.0340),
            ("Chermside", "4032", -27.3853, 153.0311),
            ("Paddington", "4064", -27.4597, 152.9996),
            ("Toowong", "4066", -27.4847, 152.9923),
            ("Indooroopilly", "4068", -27.4994, 152.9736),
            ("South Brisbane", "4101", -27.4806, 153.0196),
            ("Woolloongabba", "4102", -27.4889, 153.0364),
            ("Sunnybank", "4109", -27.5783, 153.0594),
            ("Carindale", "4152", -27.5033, 153.1017),
        };

        // A place matches when the address holds its name or its postcode as whole words, in any case.
        public static Task<IEnumerable<Location>> GetLocationsAsync(string address)
        {
            var words = " " + string.Join(" ", (address ?? "").ToLowerInvariant().Split(new[] { ' ', ',', '\t' }, StringSplitOptions.RemoveEmptyEntries)) + " ";
            return Task.FromResult<IEnumerable<Location>>(places
                .Where(p => words.Contains(" " + p.Name.ToLowerInvariant() + " ") || words.Contains(" " + p.Postcode + " "))
                .Select(p => new Location(p.Latitude, p.Longitude))
                .ToList());
        }
    }
}
