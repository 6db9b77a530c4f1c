/// <summary>
/// Lazily built single instance owning the local storage, the server storage and the save resolver;
/// all three are created together in the constructor.
/// </summary>
public class GlobalStorageController
{
    private static GlobalStorageController _instance;

    public static GlobalStorageController Instance
    {
        get
        {
            // The first access creates the instance.
            if (_instance == null)
                _instance = new GlobalStorageController();

            return _instance;
        }
    }

    public LocalStorage LocalStorage { get; private set; }
    public ServerStorage ServerStorage { get; private set; }
    public SavesResolverNew SavesResolver { get; private set; }

    public GlobalStorageController()
    {
        this.LocalStorage = new LocalStorage();
        this.ServerStorage = new ServerStorage();
        SavesResolver = new SavesResolverNew();
    }
}
