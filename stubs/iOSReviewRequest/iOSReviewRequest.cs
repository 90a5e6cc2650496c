// Stand-in for the iOS review-request plugin (store service, plain stand-in): prints and counts each request.
public static class iOSReviewRequest
{
    public static int Count { get; private set; }

    public static void Request()
    {
        Count++;
        UnityEngine.Debug.Log("[iOSReviewRequest] Request");
    }

    internal static void Clear() => Count = 0;
}
