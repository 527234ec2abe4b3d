// Stand-in for the NuGet package Xamarin.Forms.Maps (not served here): only the members the app uses.
using System;

namespace Xamarin.Forms.Maps
{
    /// <summary>A point on Earth; latitude is clamped to [-90, 90] and longitude wrapped into [-180, 180].</summary>
    public struct Position : IEquatable<Position>
    {
        public Position(double latitude, double longitude)
        {
            Latitude = Math.Min(Math.Max(latitude, -90.0), 90.0);
            Longitude = longitude;
            while (Longitude > 180.0) Longitude -= 360.0;
            while (Longitude < -180.0) Longitude += 360.0;
        }

        public double Latitude { get; }
        public double Longitude { get; }

        public bool Equals(Position other) => Latitude == other.Latitude && Longitude == other.Longitude;
        public override bool Equals(object obj) => obj is Position other && Equals(other);
        public override int GetHashCode() => (Latitude.GetHashCode() * 397) ^ Longitude.GetHashCode();
        public static bool operator ==(Position left, Position right) => left.Equals(right);
        public static bool operator !=(Position left, Position right) => !left.Equals(right);
        public override string ToString() => $"({Latitude}, {Longitude})";
    }

    public struct Distance : IEquatable<Distance>
    {
        const double MetersPerMile = 1609.344;

        public Distance(double meters) { Meters = meters; }

        public double Meters { get; }
        public double Kilometers => Meters / 1000.0;
        public double Miles => Meters / MetersPerMile;

        public static Distance FromMeters(double meters) => new Distance(meters);
        public static Distance FromKilometers(double kilometers) => new Distance(kilometers * 1000.0);
        public static Distance FromMiles(double miles) => new Distance(miles * MetersPerMile);

        public bool Equals(Distance other) => Meters == other.Meters;
        public override bool Equals(object obj) => obj is Distance other && Equals(other);
        public override int GetHashCode() => Meters.GetHashCode();
        public static bool operator ==(Distance left, Distance right) => left.Equals(right);
        public static bool operator !=(Distance left, Distance right) => !left.Equals(right);
    }

    /// <summary>The part of the map shown: a centre and how many degrees it spans each way.</summary>
    public sealed class MapSpan
    {
        // Mean length of one degree of latitude (Earth's circumference / 360).
        const double KilometersPerDegree = 40075.016 / 360.0;

        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = Math.Min(Math.Max(latitudeDegrees, 8.99e-6), 90.0);
            LongitudeDegrees = Math.Min(Math.Max(longitudeDegrees, 8.99e-6), 180.0);
        }

        public Position Center { get; }
        public double LatitudeDegrees { get; }
        public double LongitudeDegrees { get; }

        /// <summary>Half the shorter side of the span.</summary>
        public Distance Radius
        {
            get
            {
                var latKm = LatitudeDegrees * KilometersPerDegree;
                var lonKm = LongitudeDegrees * KilometersPerDegree * Math.Cos(Center.Latitude * Math.PI / 180.0);
                return Distance.FromKilometers(Math.Min(latKm, lonKm) / 2);
            }
        }

        /// <summary>A span centred on center that reaches radius in every direction.</summary>
        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            var latDegrees = 2 * radius.Kilometers / KilometersPerDegree;
            var cos = Math.Cos(center.Latitude * Math.PI / 180.0);
            var lonDegrees = cos < 1e-9 ? 360.0 : latDegrees / cos;
            return new MapSpan(center, latDegrees, lonDegrees);
        }
    }
}
