/*
 * Contract for an object pool that hands out and takes back instances of a reference type.
 */
namespace Libs.Unity
{
    public interface IPool<T> where T : class
    {
        T Get();
        void Remove(T obj);
    }
}
