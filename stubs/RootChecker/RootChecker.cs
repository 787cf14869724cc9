// Stand-in for the device's root check (the RootChecker plug-in): the device counts as rooted when the game runs with superuser rights.
using System;

public static class RootChecker
{
    public static bool IsRootedDevice()
    {
        return Environment.IsPrivilegedProcess;
    }
}
