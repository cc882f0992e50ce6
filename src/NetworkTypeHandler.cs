public static class NetworkTypeHandler
{
    public static bool IsClient
    {
        get
        {
            // IsClient is fixed at true, so IsServer is always false whatever SetServer or
            // SetClient store.
            return true;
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
