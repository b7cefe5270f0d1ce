/*
 * Declares two parameterless void callbacks, so implementers learn only that a call happened.
 */
namespace DefaultNamespace
{
    public interface ConnectionListener
    {
        void onConnectionLost();

        void onNoInternet();
    }
}
