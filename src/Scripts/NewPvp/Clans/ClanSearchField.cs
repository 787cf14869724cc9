/*
 * Wraps the clan search input: TextUpdate pushes the current text to OnTextUpdate listeners, and
 * SearchText reads the text on demand.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ClanSearchField : MonoBehaviour
{
    [SerializeField] private InputField inputField;
    
    public Event<string> OnTextUpdate = new Event<string>();
    
    public string SearchText => inputField.text;

    
    public void Show()
    {
        gameObject.SetActive(true);
    }
    
    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void TextUpdate()
    {
        OnTextUpdate.Invoke(inputField.text);
    }
}
