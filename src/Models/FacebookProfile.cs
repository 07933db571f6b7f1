/*
 * Maps a Facebook profile response with Json.NET. Snake_case fields such as first_name bind
 * through JsonProperty, and the nested Picture.Data holds the image URL, size and silhouette flag.
 */
using Newtonsoft.Json;

namespace DrareVia.Models
{
    public class Data
    {
        /// <summary>
        /// Needs an explicit mapping because the underscore keeps is_silhouette from matching
        /// IsSilhouette.
        /// </summary>
        [JsonProperty("is_silhouette")]
        public bool IsSilhouette { get; set; }
        public int Height { get; set; }
        public string Url { get; set; }
        public int Width { get; set; }
    }

    public class Picture
    {
        public Data Data { get; set; }
    }

    public class FacebookProfile
    {
        public string Email { get; set; }
        public string Id { get; set; }
        public Picture Picture { get; set; }

        [JsonProperty("last_name")]
        public string LastName { get; set; }

        [JsonProperty("first_name")]
        public string FirstName { get; set; }
    }
}
