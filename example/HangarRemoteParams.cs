// The hangar's DownloadRemoteParams object. Its Download is a command of the inspector's context menu; the button
// stands for it: it loads the bot coefficients, the tank parameters and the technologies from the published sheets.
using UnityEngine;

public static partial class HangarScene
{
    static partial void BuildRemoteParams(Transform canvas)
    {
        var button = Ui.Button("DownloadRemoteParams", canvas, "Download", null);
        button.onClick.AddListener(button.gameObject.AddComponent<DownloadRemoteParams>().Download);
    }
}
