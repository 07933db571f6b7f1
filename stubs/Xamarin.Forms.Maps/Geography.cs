// Stands in for Xamarin.Forms.Maps' Position, Distance and MapSpan: a point, a length and a region of
// the earth, a region measured in degrees on a sphere of the earth's mean radius.
using System;

namespace Xamarin.Forms.Maps
{
    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            this.Latitude = latitude;
            this.Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }

    public struct Distance
    {
        private const double MetersPerMile = 1609.344;

        public Distance(double meters)
        {
            this.Meters = meters;
        }

        public double Meters { get; }

        public double Kilometers => this.Meters / 1000;

        public double Miles => this.Meters / MetersPerMile;

        public static Distance FromMiles(double miles) => new Distance(miles * MetersPerMile);

        public static Distance FromKilometers(double kilometers) => new Distance(kilometers * 1000);
    }

    public class MapSpan
    {
        // Length of one degree of latitude (or of longitude at the equator) on a sphere of radius 6371 km.
        private const double KilometersPerDegree = 6371 * Math.PI / 180;

        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            this.Center = center;
            this.LatitudeDegrees = latitudeDegrees;
            this.LongitudeDegrees = longitudeDegrees;
        }

        public Position Center { get; }

        public double LatitudeDegrees { get; }

        public double LongitudeDegrees { get; }

        /// <summary>Half the shorter side of the region.</summary>
        public Distance Radius
        {
            get
            {
                var heightKm = this.LatitudeDegrees * KilometersPerDegree;
                var widthKm = this.LongitudeDegrees * KilometersPerDegree * Math.Cos(this.Center.Latitude * Math.PI / 180);
                return Distance.FromKilometers(Math.Min(heightKm, widthKm) / 2);
            }
        }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            var latitudeDegrees = 2 * radius.Kilometers / KilometersPerDegree;
            var longitudeDegrees = latitudeDegrees / Math.Cos(center.Latitude * Math.PI / 180);
            return new MapSpan(center, latitudeDegrees, longitudeDegrees);
        }
    }
}
