/// <summary>
/// Process-wide role flag: IsClient starts false, so IsServer is true until SetClient runs, and
/// IsServer always equals the negation of IsClient.
/// </summary>
public static class NetworkTypeHandler
{
    public static bool IsClient
    {
        get
        {
            return b_IsClient;
        }
    }
    public static bool IsServer
    {
        get { return !IsClient; }
    }

    private static bool b_IsClient = false;

    public static void SetServer()
    {
        b_IsClient = false;
    }
    public static void SetClient()
    {
        b_IsClient = true;
    }
}
