// Stand-in for the device's store-page opener plug-in and its Singleton base: records the app id asked for.
public class Singleton<T> where T : new()
{
    public static T Instance { get; } = new T();
}

public class AppstoreHandler : Singleton<AppstoreHandler>
{
    public static string lastOpened;

    public void openAppInStore(string appId)
    {
        lastOpened = appId;
        System.Console.WriteLine("Store page: " + appId);
    }
}
