// Stand-in for the platform sign-in plug-in (GameCenterManager): the signed-in player's id comes from the setting TANKS_PLAYER_ID.
using System;

public static class GameCenterManager
{
    // The signed-in player's id, or "" when nobody is signed in.
    public static string PlayerID { get { return Environment.GetEnvironmentVariable("TANKS_PLAYER_ID") ?? ""; } }

    public static bool Autorized { get { return !string.IsNullOrEmpty(PlayerID); } }
}
