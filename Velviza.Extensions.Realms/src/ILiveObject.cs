namespace Velviza.Extensions.Realms
{
    /// <summary>
    /// Marks the result type of a live collection (ILiveCollection, the Join operator); it asks for no
    /// members.
    /// </summary>
    public interface ILiveObject
    {
    }
}
