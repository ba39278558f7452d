/*
 * Holds string key/value pairs as a serializable array of items.
 */
using System;

namespace Sellaren.Dragon
{
    [Serializable]
    public class DictionaryData
    {
        public DictionaryItem[] items;
    }

    [Serializable]
    public class DictionaryItem
    {
        public string key;
        public string value;
    }
}
