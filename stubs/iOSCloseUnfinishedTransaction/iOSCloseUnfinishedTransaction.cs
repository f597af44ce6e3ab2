// Stand-in for the native iOS store bridge (iOSCloseUnfinishedTransaction) that finishes the
// purchase transactions the device's store still holds open. The stand-in device's store holds
// none, so there is nothing to finish.
public static class iOSCloseUnfinishedTransaction
{
    public static void Run() { }
}
