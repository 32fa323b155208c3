// Stand-in for the site SDK's MinigameAPIClasses: the callback delegate types the game hands to the site API.
public class MinigameAPIClasses
{
    public delegate void apiInitDelegate(string err);
    public delegate void destroyDelegate();
    public delegate void pauseDelegate(bool isPaused);
    public delegate void volumeDelegate(float volume);
    public delegate void storeDataDelegate(string err);
    public delegate void retrieveDataDelegate(string data, string err);
    public delegate void usernameDelegate(string username);
    public delegate void userIdDelegate(string userId);
    public delegate void assetPathDelegate(string path);
}
