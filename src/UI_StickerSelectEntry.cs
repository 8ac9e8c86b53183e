/*
 * One choosable sticker in a picker. Init sets its sprite and owner screen, a click reports the
 * sticker to the social screen as pending, and SetSelected toggles its highlight object.
 */
using UnityEngine.UI;
using UnityEngine;

public class UI_StickerSelectEntry : MonoBehaviour
{
  [SerializeField] Image sprite = null;
  [SerializeField] GameObject selectedRoot = null;

  public StickerTypes sticker { get; private set; }

  UI_Social socialScreen;

  public void Init(UI_Social _socialScreen, StickerTypes _sticker)
  {
    sticker = _sticker;
    sprite.sprite = DataLoader.GlobalResources.GetStickerSprite(_sticker);
    socialScreen = _socialScreen;
  }

  public void Clicked()
  {
    socialScreen.SetPendingSticker(sticker);
  }

  public void SetSelected(bool _selected)
  {
    selectedRoot.SetActive(_selected);
  }
}
