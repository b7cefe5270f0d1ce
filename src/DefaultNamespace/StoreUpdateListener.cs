/*
 * Declares a single parameterless void callback, the only method an implementer must define.
 */
namespace DefaultNamespace
{
    public interface StoreUpdateListener
    {
        void doNotRequireUpdate();
    }
}
