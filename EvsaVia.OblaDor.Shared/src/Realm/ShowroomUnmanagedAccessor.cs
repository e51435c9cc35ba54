/*
 * Holds a Showroom's values in memory until the object is managed by a realm. Each property keeps
 * its own field and raises a change notification on every assignment, including one that writes
 * the same value again. GetValue and SetValue give access by stored field name, converting between
 * string and RealmValue, and throw MissingMemberException for any other name. SetValueUnique and
 * all the collection getters throw, since the type has only four non-key string properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Realms;
using Realms.Schema;
using Realms.Serialization;
using Realms.Weaving;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using Newtonsoft.Json;

namespace EvsaVia.OblaDor.Realm
{
    public partial class Showroom
    {
        [Preserve(AllMembers = true)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private class ShowroomUnmanagedAccessor : UnmanagedAccessor, IShowroomAccessor
        {
            /// <summary>
            /// Returns the shared static schema, so the schema is available even before any realm
            /// is involved.
            /// </summary>
            public override ObjectSchema ObjectSchema => Showroom.RealmSchema;

            private string _buildingId;
            public string BuildingId
            {
                get => _buildingId;
                set
                {
                    _buildingId = value;
                    // The notification is raised after the field is stored, so a listener that
                    // reads BuildingId sees the new value.
                    RaisePropertyChanged();
                }
            }

            private string _floor;
            public string Floor
            {
                get => _floor;
                set
                {
                    _floor = value;
                    RaisePropertyChanged();
                }
            }

            private string _floorMapId;
            public string FloorMapId
            {
                get => _floorMapId;
                set
                {
                    _floorMapId = value;
                    RaisePropertyChanged();
                }
            }

            private string _roomId;
            public string RoomId
            {
                get => _roomId;
                set
                {
                    _roomId = value;
                    RaisePropertyChanged();
                }
            }

            public ShowroomUnmanagedAccessor(Type objectType) : base(objectType)
            {
            }

            /// <summary>
            /// Lookup uses stored names, so GetValue("buildingId") returns the field while
            /// GetValue("BuildingId") throws. Each string is returned through its implicit
            /// conversion to RealmValue.
            /// </summary>
            public override RealmValue GetValue(string propertyName)
            {
                switch (propertyName)
                {
                    case "buildingId":
                        return BuildingId;
                    case "floor":
                        return Floor;
                    case "floorMapId":
                        return FloorMapId;
                    case "roomId":
                        return RoomId;

                    default:
                        throw new MissingMemberException("The object does not have a gettable Realm property with name " + propertyName);
                }
            }

            public override void SetValue(string propertyName, RealmValue val)
            {
                switch (propertyName)
                {
                    case "buildingId":
                        // Assigning through the property rather than the field means a set by name
                        // also raises a change notification.
                        BuildingId = (string)val;
                        return;
                    case "floor":
                        Floor = (string)val;
                        return;
                    case "floorMapId":
                        FloorMapId = (string)val;
                        return;
                    case "roomId":
                        RoomId = (string)val;
                        return;
                    default:
                        throw new MissingMemberException("The object does not have a settable Realm property with name " + propertyName);
                }
            }

            /// <summary>
            /// Always throws, because only a primary-key property may be set this way and Showroom
            /// has none.
            /// </summary>
            public override void SetValueUnique(string propertyName, RealmValue val)
            {
                throw new InvalidOperationException("Cannot set the value of an non primary key property with SetValueUnique");
            }

            /// <summary>
            /// Showroom has no list, set or dictionary properties, so this getter and the two after
            /// it throw for every name.
            /// </summary>
            public override IList<T> GetListValue<T>(string propertyName)
            {
                throw new MissingMemberException("The object does not have a Realm list property with name " + propertyName);
            }

            public override ISet<T> GetSetValue<T>(string propertyName)
            {
                throw new MissingMemberException("The object does not have a Realm set property with name " + propertyName);
            }

            public override IDictionary<string, TValue> GetDictionaryValue<TValue>(string propertyName)
            {
                throw new MissingMemberException("The object does not have a Realm dictionary property with name " + propertyName);
            }
        }
    }
}
