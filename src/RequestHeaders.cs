/*
 * Typed accessors for four header names, stored under keys spelled exactly as the property names.
 */
using System.Collections.Generic;

namespace Evritra.XR.Core
{
    public class RequestHeaders : Dictionary<string, string>
    {
        public string Accept
        {
            // Returns string.Empty for a missing key instead of throwing. Keys are case-sensitive,
            // so an entry stored as "accept" is not found here.
            get => GetHeader("Accept");
            set => this["Accept"] = value;
        }

        public string Authorization
        {
            get => GetHeader("Authorization");
            set => this["Authorization"] = value;
        }

        public string ContentType
        {
            get => GetHeader("ContentType");
            set => this["ContentType"] = value;
        }

        public string XHttpMethod
        {
            get => GetHeader("XHttpMethod");
            set => this["XHttpMethod"] = value;
        }

        private string GetHeader(string name)
        {
            return ContainsKey(name) ? this[name] : string.Empty;
        }
    }
}
