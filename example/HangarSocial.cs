// The hangar's social group button: the VK group for Russian players, the Facebook one for the others.
using UnityEngine;
using UnityEngine.UI;

public static partial class HangarScene
{
    static partial void BuildSocial(Transform canvas)
    {
        var social = Ui.Object("VKButton", canvas, typeof(Image), typeof(Button), typeof(VKButton)).GetComponent<VKButton>();
        social.transform.localPosition = new Vector3(580, -300, 0);
        social.GetComponent<Button>().onClick.AddListener(social.ShowVKGroup);
        Ui.Serialized(social, "iconImage", Ui.Add<Image>("Icon", social.transform));
        Ui.Serialized(social, "vkIcon", Resources.Load<Sprite>("Icons/Social/VK"));
        Ui.Serialized(social, "fbIcon", Resources.Load<Sprite>("Icons/Social/Facebook"));
    }
}
