/*
 * Declares the public data properties of CategoryLevel2, each forwarding to whichever accessor is
 * current. MapTo gives the stored names the schema uses, and DoNotNotify keeps the PropertyChanged
 * weaver from adding its own notifications, because the accessors raise them.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Reflection;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using PropertyChanged;
using Realms;
using Realms.Schema;
using Realms.Weaving;

namespace EvsaVia.OblaDor.Shared.Realm.Category
{
    [Realms.Generated]
    [Woven(typeof(CategoryLevel2.CategoryLevel2ObjectHelper))]
    [Preserve(AllMembers = true)]
    public partial class CategoryLevel2 : IEmbeddedObject, IRealmObjectBase, ISettableManagedAccessor, INotifyPropertyChanged, IReflectableType
    {
        /// <summary>
        /// The returned list belongs to the current accessor, so once the object is managed this
        /// returns a different, database-backed list.
        /// </summary>
        [MapTo("categories")]
        public IList<CategoryLevel3> Categories => Accessor.Categories;

        [MapTo("categoryId")]
        [DoNotNotify]
        public int? CategoryId
        {
            get => Accessor.CategoryId;
            set => Accessor.CategoryId = value;
        }

        [MapTo("categoryName")]
        [DoNotNotify]
        public string CategoryName
        {
            get => Accessor.CategoryName;
            set => Accessor.CategoryName = value;
        }

        [MapTo("displayName")]
        [DoNotNotify]
        public string DisplayName
        {
            get => Accessor.DisplayName;
            set => Accessor.DisplayName = value;
        }

        [MapTo("parentId")]
        [DoNotNotify]
        public int? ParentId
        {
            get => Accessor.ParentId;
            set => Accessor.ParentId = value;
        }
    }
}
