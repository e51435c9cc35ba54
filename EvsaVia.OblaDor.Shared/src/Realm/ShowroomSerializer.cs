/*
 * Converts Showroom to and from BSON documents. Serializing writes one document with the four
 * string fields in a fixed order. Deserializing starts from an empty Showroom, and the base class
 * passes each field name to ReadValue, which fills the matching property and skips any other
 * field. The serializer is registered from Showroom's static constructor.
 */
using System.ComponentModel;
using Realms;
using Realms.Serialization;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using Newtonsoft.Json;

namespace EvsaVia.OblaDor.Realm
{
    public partial class Showroom
    {
        [Preserve(AllMembers = true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private class ShowroomSerializer : RealmObjectSerializerBase<Showroom>
        {
            /// <summary>
            /// Must equal the name given to ObjectSchema.Builder in Showroom's static constructor.
            /// </summary>
            public override string SchemaName => "Showroom";

            protected override void SerializeValue(BsonSerializationContext context, BsonSerializationArgs args, Showroom value)
            {
                context.Writer.WriteStartDocument();

                WriteValue(context, args, "buildingId", value.BuildingId);
                WriteValue(context, args, "floor", value.Floor);
                WriteValue(context, args, "floorMapId", value.FloorMapId);
                WriteValue(context, args, "roomId", value.RoomId);

                context.Writer.WriteEndDocument();
            }

            protected override Showroom CreateInstance() => new Showroom();

            protected override void ReadValue(Showroom instance, string name, BsonDeserializationContext context)
            {
                // Matching uses the stored field names, not the C# names, so a document field
                // named BuildingId falls to default and is skipped.
                switch (name)
                {
                    case "buildingId":
                        instance.BuildingId = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "floor":
                        instance.Floor = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "floorMapId":
                        instance.FloorMapId = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    case "roomId":
                        instance.RoomId = BsonSerializer.LookupSerializer<string>().Deserialize(context);
                        break;
                    default:
                        // Skipping consumes the unknown value so the reader is positioned at the
                        // next field, and the rest of the document still loads.
                        context.Reader.SkipValue();
                        break;
                }
            }

            /// <summary>
            /// Left empty along with ReadDocumentField, because Showroom has no list or
            /// nested-document fields for these hooks to fill.
            /// </summary>
            protected override void ReadArrayElement(Showroom instance, string name, BsonDeserializationContext context)
            {
            }

            protected override void ReadDocumentField(Showroom instance, string name, string fieldName, BsonDeserializationContext context)
            {
            }
        }
    }
}
