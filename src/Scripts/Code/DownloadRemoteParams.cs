/*
 * Context-menu command that initializes bot difficulty, reads the first tank and technology entry,
 * then logs.
 */
using UnityEngine;
using UnityEngine.UI;


public class DownloadRemoteParams : MonoBehaviour {

    [ContextMenu("Download")]
	public void Download ()
    {
        BotDifficulty.Init();
        var firstTank = TankParamsList.GetTank(0);
        var firstTechnologyName = TechnologiesList.Instance.Technologies[0].Name;
        Debug.Log("downloaded");
	}
}
