/*
 * Orders string keys ordinally and treats keys that differ only in case as one key.
 */
using System;
using System.Collections.Generic;

namespace Evritra.XR.Core
{
    [Serializable]
    public class SortedIgnoreCaseDictionary<T> : SortedDictionary<string, T>
    {
        public SortedIgnoreCaseDictionary() : base(StringComparer.OrdinalIgnoreCase) { }
    }
}
