/*
 * Marker class holding two version strings as internal constants.
 */
#pragma warning disable
class PriroNiaDataStorageRealmData_ProcessedByFody
{
    internal const string FodyVersion = "6.8.0.0";
    internal const string Realm = "11.0.0.0";
}
