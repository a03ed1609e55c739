/*
 * Requires one parameterless GetHeight method that returns an int.
 */
namespace DortaTec.Interfaces
{
    public interface IStatusBar
    {
        int GetHeight();

    }
}
