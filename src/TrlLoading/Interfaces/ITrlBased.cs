/*
 * A contract for objects that carry a settable base location string.
 */
namespace Quest.Toad.TrlLoading.Interfaces
{
    public interface ITrlBased
    {
        string BaseLocation { get; set; }
    }
}
