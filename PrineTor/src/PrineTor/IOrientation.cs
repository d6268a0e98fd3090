/*
 * Defines orientation values and an interface that returns the current orientation.
 */
namespace PrineTor
{
    public enum Orientation
    {
        Undefined,
        Landscape,
        Portrait
    }

    public interface IOrientacion
    {
        Orientation getOrientation();
    }
}
