/*
 * Wraps the item list so XmlSerializer writes it under a cache_items root with each entry as an
 * item element.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace CacheSystem
{
    [XmlRoot("cache_items")]
    public class CacheItemList
    {
        private List<CacheItem> cacheItems = new List<CacheItem>();

        /// <summary>
        /// Keeps a reference to the caller's list itself, not a copy.
        /// </summary>
        public CacheItemList(List<CacheItem> cacheItems)
        {
            this.cacheItems = cacheItems;
        }
        
        public CacheItemList()
        {
        }
        
        [XmlElement("item")]
        public List<CacheItem> CacheItems
        {
            get{return cacheItems;}
            set{cacheItems = value;}
        }

        /// <summary>
        /// Follows XmlSerializer's Specified convention: the list is written only when it has at
        /// least one item, and the empty setter ignores values during reading.
        /// </summary>
        [XmlIgnore]
        public bool CacheItemsSpecified
        {
            get
            {
                return cacheItems != null && cacheItems.Count > 0;
            }
            set{}
        }
    }
}
