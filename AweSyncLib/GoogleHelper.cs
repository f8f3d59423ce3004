using System;
using Google.Apis.Util;

namespace AweSyncLib
{
    public static class GoogleHelper
    {
        /// <summary>
        /// The API string of an enum value, from its StringValue attribute.
        /// </summary>
        public static string GetEnumAttribute(Enum value)
        {
            return Utilities.GetEnumStringValue(value);
        }
    }
}
