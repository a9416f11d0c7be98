/*
 * Response of the albums listing: a JSON array whose items each describe a project, a surface and
 * a content file by file name, upload time and size.
 */
using System;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SELVEVIK.Services.Web.Contracts
{
    /// <summary>
    /// Deriving from List lets Newtonsoft.Json read the top-level JSON array straight into this
    /// type.
    /// </summary>
    public class ContentAlbumsGetResponseContract : List<ContentAlbumsGetResponseContract.ContentContract>
    {
        public class ContentContract
        {
            [JsonProperty("project")]
            public ContentInformation Project { get; set; }
            
            [JsonProperty("surface")]
            public ContentInformation Surface { get; set; }

            [JsonProperty("content")]
            public ContentInformation Content { get; set; }
        }

        public class ContentInformation
        {
            [JsonProperty("filename")]
            public string FileName { get; set; }

            /// <summary>
            /// The JSON key uploadedOn differs from the property name; the serializer parses its
            /// value into a DateTime.
            /// </summary>
            [JsonProperty("uploadedOn")]
            public DateTime Date { get; set; }

            [JsonProperty("size")]
            public long Size { get; set; }
        }
    }
}
