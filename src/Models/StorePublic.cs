/*
 * Describes a store's public details and derives display values from them. Address joins the
 * non-blank address parts with commas. CurrentTimeLocal converts the current UTC time into the
 * store's zone, and OpenNowText uses that time with the OpeningHours list to say whether the store
 * is open. Json.NET skips properties marked JsonIgnore. TodaysHours is a plain stored value, not
 * computed from OpeningHours.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DrareVia.Models
{
    public class StorePublic
    {
        /// <summary>
        /// Backing fields for Open, TodaysHours and OpeningHours, whose accessors add no logic.
        /// </summary>
        bool _isOpen;
        OpeningHour _todayHours;
        List<OpeningHour> _openingHours;

        public string StoreId { get; set; }
        public string StoreNumber { get; set; }
        public string StoreName { get; set; }
        public string OtherName { get; set; }
        public string DisplayName { get; set; }
        public bool Open { get { return _isOpen; } set { _isOpen = value; } }
        public string TimeZone { get; set; }
        public string Brand { get; set; }
        public string Currency { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Country { get; set; }
        public string PostCode { get; set; }

        /// <summary>
        /// Each part after the first gets a ", " prefix. For example, AddressLine1 "1 Main St",
        /// blank AddressLine2, City "Perth", State "WA" and PostCode "6000" give "1 Main St, Perth,
        /// WA, 6000".
        /// </summary>
        public string Address
        {
            get
            {
                string address = string.Empty;
                if (!string.IsNullOrWhiteSpace(AddressLine1)) { address = address + AddressLine1; }
                if (!string.IsNullOrWhiteSpace(AddressLine2)) { address = address + ", " + AddressLine2; }
                // City and State share one leading separator, and the comma between them is added
                // only when both are present.
                if (!string.IsNullOrWhiteSpace(City) || !string.IsNullOrWhiteSpace(State))
                {
                    address = address + ", ";
                    if (!string.IsNullOrWhiteSpace(City))
                    {
                        address = address + City;
                        if (!string.IsNullOrWhiteSpace(State)) { address = address + ", "; }
                    }
                    if (!string.IsNullOrWhiteSpace(State)) { address = address + State; }
                }
                if (!string.IsNullOrWhiteSpace(PostCode)) { address = address + ", " + PostCode; }
                return address;
            }
        }

        public string EmailAddress { get; set; }
        [JsonIgnore]
        public string Licensed { get; set; }
        /// <summary>
        /// True only for the exact, case-sensitive text "Licensed"; null or any other value gives
        /// false.
        /// </summary>
        public bool LicensedVenue { get { return Licensed == "Licensed"; } }
        public string PhoneNumber { get; set; }
        [JsonIgnore]
        public DateTime? OpeningDate { get; set; }
        [JsonIgnore]
        public DateTime? ClosingDate { get; set; }
        public decimal? Latitude { get; set; }
        public decimal? Longitude { get; set; }
        public string DeliveryLinkUber { get; set; }
        public string DeliveryLinkDeliveroo { get; set; }
        public DateTime? CurrentTimeLocal
        {
            get
            {
                // Gives null when no zone id is set. Any exception from finding or converting the
                // zone, such as an id unknown to this device, also gives null.
                if (string.IsNullOrEmpty(TimeZone)) { return null; }
                try
                {
                    return TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, TimeZoneInfo.FindSystemTimeZoneById(TimeZone));
                }
                catch
                {
                    return null;
                }
            }
        }



        public OpeningHour TodaysHours { get { return _todayHours; } set { _todayHours = value; } }
        public List<OpeningHour> OpeningHours { get { return _openingHours; } set { _openingHours = value; } }
        /// <summary>
        /// Takes the first entry whose DayNumber equals today's day in the store's time zone (the
        /// device's when it has none), Monday 1 to Sunday 7. Entries lacking either time are
        /// skipped, and no usable match gives an empty string. Only the time of day is compared.
        /// </summary>
        public string OpenNowText
        {
            get
            {
                if (OpeningHours != null)
                {
                    DateTime now = CurrentTimeLocal ?? DateTime.Now;
                    // DayOfWeek counts Sunday as 0, so Sunday is remapped to 7, while Monday stays
                    // 1 and Saturday 6.
                    int weekday = now.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)now.DayOfWeek;
                    foreach (OpeningHour oh in OpeningHours)
                    {
                        if (oh.DayNumber == weekday)
                        {
                            if (oh.OpeningLocal != null && oh.ClosingLocal != null)
                            {
                                // Both ends are inclusive. For hours 09:00–17:00, 16:30 and 17:00
                                // both give "Open Now", and 17:01 gives "Closed".
                                if (TimeBetween(now, oh.OpeningLocal.Value.TimeOfDay, oh.ClosingLocal.Value.TimeOfDay))
                                {
                                    return "Open Now";
                                }
                                else
                                {
                                    return "Closed";
                                }
                            }
                        }
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Compares times of day only. When start is not before end, the window wraps past
        /// midnight: start 22:00 and end 02:00 count 23:30 and 01:00 as inside and 12:00 as
        /// outside. When start equals end, every time counts as inside.
        /// </summary>
        bool TimeBetween(DateTime datetime, TimeSpan start, TimeSpan end)
        {
            // convert datetime to a TimeSpan
            TimeSpan now = datetime.TimeOfDay;
            // see if start comes before end
            if (start < end)
            {
                return start <= now && now <= end;
            }
            // start is after (or =) end if we get here
            return !(end < now && now < start);
        }

        


    }

}
