/*
 * Holds one public, initially null map from strings to integer flags.
 */
using System;
using System.Collections.Generic;

namespace Zalrevia
{
    public class HiddenRecList
    {
        public Dictionary<String, int> stringToFlags;
    }
}
