/*
 * Photo kinds. Normal, the first member, is value 0 and therefore the default.
 */
namespace PriroNia.Common.Models
{
    public enum PhotoType
    {
        Normal,
        Empty,
        RegisteredInstructions,
        UnregisteredInstructions,
        AddButton
    }
}
