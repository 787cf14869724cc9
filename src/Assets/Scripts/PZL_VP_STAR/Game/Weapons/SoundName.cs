using System;

//Имя звука для SoundManager.Play
[Serializable]
public class SoundName
{
    public string Name;
}
