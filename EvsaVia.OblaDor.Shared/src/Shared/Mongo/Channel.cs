/*
 * Maps channel documents, each with a fixed three-level category tree. Channel.Categories holds
 * CategoryLevel1 nodes, their Categories hold CategoryLevel2 nodes, and those hold leaf
 * CategoryLevel3 nodes. Every level shares the id, name and display name fields of CategoryBase
 * and declares its own parentId.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System.Collections.Generic;
using System.Linq;

namespace EvsaVia.OblaDor.Shared.Mongo
{
    public class CategoryBase
    {
        /// <summary>
        /// Protected, so CategoryBase exists only as one of the level subclasses, which keep the
        /// public default constructors the driver needs when reading.
        /// </summary>
        protected CategoryBase()
        {
            
        }

        /// <summary>
        /// Nullable, so a category stored without an id, or with a null id, reads as null rather
        /// than 0.
        /// </summary>
        [BsonElement("categoryId")]
        public int? CategoryId { get; set; }

        [BsonElement("categoryName")]
        public string CategoryName { get; set; }

        [BsonElement("displayName")]
        public string DisplayName { get; set; }
    }

    public class CategoryLevel1 : CategoryBase
    {
        [BsonElement("parentId")]
        public int? ParentId { get; set; }

        [BsonElement("categories")]
        public IEnumerable<CategoryLevel2> Categories { get; set; } = Enumerable.Empty<CategoryLevel2>();
    }

    public class CategoryLevel2 : CategoryBase
    {
        [BsonElement("parentId")]
        public int? ParentId { get; set; }

        [BsonElement("categories")]
        public IEnumerable<CategoryLevel3> Categories { get; set; } = Enumerable.Empty<CategoryLevel3>();
    }

    /// <summary>
    /// Leaf level with no categories member. A categories element on a third-level node has nothing
    /// to map to, and without BsonIgnoreExtraElements the driver rejects it when reading.
    /// </summary>
    public class CategoryLevel3 : CategoryBase
    {
        [BsonElement("parentId")]
        public int? ParentId { get; set; }
    }

    public class Channel
    {
        [BsonId, BsonRepresentation(BsonType.ObjectId), BsonIgnoreIfNull]
        public string Id { get; set; }

        [BsonElement("_partition")]
        public string Partition { get; set; } = "Everyone";

        [BsonElement("channelCode")]
        public string ChannelCode { get; set; }

        [BsonElement("channelId")]
        public int ChannelId { get; set; }

        [BsonElement("channelName")]
        public string ChannelName { get; set; }

        [BsonElement("channelUrl")]
        public string ChannelUrl { get; set; }

        [BsonElement("marketId")]
        public long MarketId { get; set; }

        [BsonElement("siteCode")]
        public string SiteCode { get; set; }

        [BsonElement("categories")]
        public IEnumerable<CategoryLevel1> Categories { get; set; } = Enumerable.Empty<CategoryLevel1>();
    }
}
