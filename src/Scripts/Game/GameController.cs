using UnityEngine;

//Ход боя: игра идёт с загрузки сцены боя до GameOver
public class GameController : MonoBehaviour
{
    public static GameController instance;

    public static bool isGame { get; private set; }

    void Awake()
    {
        instance = this;
        isGame = true;
    }

    void OnDestroy()
    {
        isGame = false;
    }

    public void GameOver(string message)
    {
        isGame = false;
        Debug.Log("GameOver " + message);
    }
}
