/*
 * Creates one persistent object that asks the database every 10 seconds how many player rows match
 * this player's ID. It sets IsOnline when any data comes back and IsVerifiedUser when the count is
 * not 0. Repeated calls to Init do nothing.
 */
using System.Collections;
using UnityEngine;

public class DataBasePing : MonoBehaviour
{
    private const float pingDelay = 10f;

    public static bool IsOnline { get; private set; }
    public static bool IsVerifiedUser { get; private set; }

    private static DataBasePing instance;

    public static void Init()
    {
        if (instance != null)
            return;
        instance = new GameObject("DataBasePing").AddComponent<DataBasePing>();
        DontDestroyOnLoad(instance.gameObject);
        instance.StartCoroutine(instance.Ping());
        DataBaseManager.CompleteRequests();
    }

    //Проверка связи с базой и наличия игрока в ней
    private IEnumerator Ping()
    {
        while (true)
        {
            // Single quotes in the ID are doubled before the ID is placed inside the quoted SQL
            // literal.
            string query = string.Format("select count(*) from players where id = '{0}';", (GameCenterManager.PlayerID ?? string.Empty).Replace("'", "''"));
            DataBaseManager.ExecuteSQLCommand(new SQLCommandGetValues(query, (columns, data) =>
            {
                // A null result reads as offline, which also leaves the user unverified.
                IsOnline = data != null;
                IsVerifiedUser = IsOnline && data.Count > 0 && data[0][0] != "0";
            }, false, 2f, "ping"));
            yield return new WaitForSeconds(pingDelay);
        }
    }
}
