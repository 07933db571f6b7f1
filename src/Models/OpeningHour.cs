/*
 * Describes one day's opening hours in UTC and local forms with display text, and picks a
 * background colour by day number.
 */
using System;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace DrareVia.Models
{
    public class OpeningHour
    {
        public OpeningHour()
        {
            // Each instance gets a fresh Guid. Because Id is JsonIgnore, a deserialized object
            // keeps the Guid this constructor made.
            Id = Guid.NewGuid();
        }

        [JsonIgnore]
        public Guid Id { get; set; }
        public int DayNumber { get; set; }
        public string DayName { get; set; }
        public bool Closed { get; set; }
        public DateTime? OpeningUtc { get; set; }
        public DateTime? ClosingUtc { get; set; }
        public DateTime? OpeningLocal { get; set; }
        public DateTime? ClosingLocal { get; set; }
        public string DisplayHours { get; set; }
        public Color BGCol
        {            
            get
            {
                // Days 6 and 7 get the first colour and every other number gets the second. With
                // Monday as 1, as StorePublic.OpenNowText counts, these are Saturday and Sunday.
                if (DayNumber == 6 || DayNumber == 7)
                {
                    return Color.FromHex("#EDE6DB");
                }
                else
                {
                    return Color.FromHex("#D4ECE6");
                }
            }
        }
    }
}
