/*
 * Stores four values as an embedded Realm object; each property reads and writes through Accessor
 * rather than a field of its own.
 */
using Realms;


namespace EvsaVia.OblaDor.Realm
{
    [Realms.Preserve(AllMembers = true)]
    public partial class ShowSpecialInfo : IEmbeddedObject
    {
        /// <summary>
        /// DoNotNotify keeps PropertyChanged weaving out of these members, and MapTo fixes the
        /// stored name, so renaming a property leaves the schema unchanged.
        /// </summary>
        [PropertyChanged.DoNotNotify]
        [MapTo("description")] public string Description { get => Accessor.Description; set => Accessor.Description = value; }
        [PropertyChanged.DoNotNotify]
        [MapTo("velvizaBrandId")] public int? VelvizaBrandId { get => Accessor.VelvizaBrandId; set => Accessor.VelvizaBrandId = value; }
        [PropertyChanged.DoNotNotify]
        [MapTo("lineName")] public string LineName { get => Accessor.LineName; set => Accessor.LineName = value; }
        [PropertyChanged.DoNotNotify]
        [MapTo("showSpecialsId")] public string ShowSpecialsId { get => Accessor.ShowSpecialsId; set => Accessor.ShowSpecialsId = value; }
    }
}
