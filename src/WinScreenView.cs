/*
 * Waits for the race manager's end event, then slides in a panel with win or loss text.
 */
using UnityEngine;
using Zenject;
using TMPro;

public class WinScreenView : MonoBehaviour
{
    private TextMeshProUGUI text;
    [Inject] private RaceManager raceManager;
    
    private void Awake()
    {
        text = GetComponentInChildren<TextMeshProUGUI>();
    }

    private void Start()
    {
        raceManager.RaceEnded.AddListener(ShowWinScreen);
    }

    public void ShowWinScreen(bool isWin)
    {
        // The Animator is looked up on every call, so this object must have one attached.
        GetComponent<Animator>().SetTrigger("Slide");
        text.text = isWin ? "You Won!!!!" : "You Lost :(";
    }
}
