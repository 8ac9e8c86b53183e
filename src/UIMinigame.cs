/*
 * Switches a minigame's UI between a start screen, an in-game overlay and an end-of-round screen
 * by turning four screen objects on and off. OnEnable goes back to the start screen, Begin moves
 * to the in-game overlay and EOR moves to the results. Subclasses can extend these virtual steps.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMinigame : MonoBehaviour
{
    [Header("Hierarchy")]
    [SerializeField] protected GameObject screenGeneric;
    [SerializeField] protected GameObject screenStart;
    [SerializeField] protected GameObject screenEOR;
    [SerializeField] protected GameObject screenGenericInGame;

    public bool IsOnStartScreen
    {
        // Uses activeInHierarchy, so it reads false when a parent is inactive, even if the start
        // screen itself is active.
        get { return screenStart.activeInHierarchy; }
    }

    protected virtual bool CanExitFromTitleScreen { get { return true; } }

    protected virtual void OnEnable()
    {
        GenericStartEOR();
    }

    public virtual void Begin()
    {
        ShowInGameUI();
    }

    public virtual void EOR(MinigameEORData _eorData)
    {
        // The start screen is left as it was. Only the generic, EOR and in-game screens are set.
        screenGeneric.SetActive(true);
        screenEOR.SetActive(true);
        screenGenericInGame.SetActive(false);
    }

    public void GenericStartEOR()
    {
        // Until that tutorial screen has been passed, all screens are left untouched.
        if (!GameMaster.FTUEManager.HasScreenBeenPassed(FTUE_Consts.ScreenLabels.WaitForMinigameSelect_Open))
        {
            return;
        }

        screenGeneric.SetActive(true);
        screenStart.SetActive(true);
        screenEOR.SetActive(false);
        screenGenericInGame.SetActive(false);
        // The select music is set only while a minigame other than None is current.
        if (MinigameManager.CurrentMinigame != MinigameTypes.None)
        {
            BGMusicManager.SetMusic(BGMusicManager.Music.MinigameSelect);
        }
    }

    public void ShowInGameUI()
    {
        screenGeneric.SetActive(false);
        screenStart.SetActive(false);
        screenEOR.SetActive(false);
        screenGenericInGame.SetActive(true);
    }

    public void Hide()
    {
        screenGeneric.SetActive(false);
        screenStart.SetActive(false);
        screenEOR.SetActive(false);
        screenGenericInGame.SetActive(false);
    }

    public void PlayMinigameAudio(MinigameSoundsUI _sounds)
    {
        if (_sounds != MinigameSoundsUI.None)
        {
            AudioController.Play(DataLoader.AudioDatabase.GetAudioMinigame(MinigameSoundsUI.None));
        }

        AudioController.Play(DataLoader.AudioDatabase.GetAudioMinigame(_sounds));
    }
}
