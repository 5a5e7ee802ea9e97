/*
 * Maps the JSON in the Dropbox info file: top-level personal and business objects, each with a
 * path and account fields. Only the personal path is read by the lookup; the lower-case property
 * names match the JSON keys as written.
 */
using System.Text.Json.Serialization;

namespace CloudProviderHelper.Models.Dropbox
{
    public class DropBoxInfo
    {
        [JsonPropertyName("personal")]
        public personal Personal { get; set; }
        [JsonPropertyName("business")]
        public business Business { get; set; }
    }
    public class personal
    {
        public string path { get; set; }
        public long host { get; set; }
        public bool is_team { get; set; }
        public string subscription_type { get; set; }
    }

    public class business
    {
        public string path { get; set; }
        public long host { get; set; }
        public bool is_team { get; set; }
        public string subscription_type { get; set; }
    }
}
