/*
 * Converts embedded CategoryLevel1 objects to and from BSON for the MongoDB driver, using the same
 * field names as the Realm schema ("categories", "categoryId", "categoryName", "displayName").
 * Writing emits one document with the list first and then the three scalars. Reading starts from a
 * fresh CategoryLevel1 and routes each field by name: scalars are set directly, and the categories
 * array is filled one element at a time. The static constructor of CategoryLevel1 registers an
 * instance of this serializer.
 */
using PropertyChanged;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Realms;
using MongoDB.Bson.Serialization;
using Realms.Schema;
using Realms.Weaving;
using Realms.Serialization;
using Newtonsoft.Json;
using MongoDB.Bson;
using Realms.Sync;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using EvsaVia.OblaDor.Shared.Realm;
using EvsaVia.OblaDor.Shared.Realm.Category;

namespace EvsaVia.OblaDor.Shared.Realm.Category
{
    public partial class CategoryLevel1
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Preserve(AllMembers = true)]
        private class CategoryLevel1Serializer : RealmObjectSerializerBase<CategoryLevel1>
        {
            public override string SchemaName => "CategoryLevel1";

            /// <summary>
            /// Each value goes through the base class's WriteList/WriteValue under its schema name,
            /// so a document written here can be read back by ReadValue below.
            /// </summary>
            protected override void SerializeValue(BsonSerializationContext context, BsonSerializationArgs args, CategoryLevel1 value)
            {
                context.Writer.WriteStartDocument();
                WriteList<CategoryLevel2>(context, args, "categories", value.Categories);
                WriteValue<int?>(context, args, "categoryId", value.CategoryId);
                WriteValue<string>(context, args, "categoryName", value.CategoryName);
                WriteValue<string>(context, args, "displayName", value.DisplayName);
                context.Writer.WriteEndDocument();
            }

            protected override CategoryLevel1 CreateInstance() => new CategoryLevel1();

            /// <summary>
            /// Called once per field name in the incoming document; the instance is the unmanaged
            /// object from CreateInstance, so the assignments go to its in-memory accessor.
            /// </summary>
            protected override void ReadValue(CategoryLevel1 instance, string name, BsonDeserializationContext context)
            {
                switch (name)
                {
                    case "categoryId":
                        instance.CategoryId = BsonSerializer.LookupSerializer<int?>().Deserialize(context);
                        break;
                    case "categoryName":
                        instance.CategoryName = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "displayName":
                        instance.DisplayName = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "categories":
                        // The array's elements arrive through ReadArrayElement under the same
                        // name, which appends each one to Categories.
                        ReadArray(instance, name, context);
                        break;
                    default:
                        // Unknown fields are consumed and dropped so that extra keys in stored
                        // documents do not break deserialization.
                        context.Reader.SkipValue();
                        break;
                }
            }

            /// <summary>
            /// Only "categories" is a list; elements under any other name are ignored.
            /// </summary>
            protected override void ReadArrayElement(CategoryLevel1 instance, string name, BsonDeserializationContext context)
            {
                switch (name)
                {
                    case "categories":
                        instance.Categories.Add(BsonSerializer.LookupSerializer<CategoryLevel2>().Deserialize(context));
                        break;
                }
            }

            /// <summary>
            /// The type has no dictionary or nested-document fields, so there is nothing to read
            /// here.
            /// </summary>
            protected override void ReadDocumentField(CategoryLevel1 instance, string name, string fieldName, BsonDeserializationContext context)
            {
            }
        }
    }
}
