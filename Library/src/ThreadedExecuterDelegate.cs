/*
 * Parameterless producer signature; its return value becomes the executer's result.
 */
namespace Library
{
    public delegate T ThreadedExecuterDelegate<T>();
}
