using UnityEngine;
using UnityEngine.UI;


public class DownloadRemoteParams : MonoBehaviour {

    [ContextMenu("Download")]
	public void Download ()
    {
        BotDifficulty.Init();
        var tankParamsVersion = TankParamsList.GetTank(0);
        var techVersion = TechnologiesList.Instance.Technologies[0].Name;
        Debug.Log("downloaded");
	}
}
