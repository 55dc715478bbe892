/*
 * Declares a delegate type that maps one double value to another.
 */
namespace Interfaces
{
    public delegate double Normalizer(double value);
}
