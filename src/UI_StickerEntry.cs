/*
 * Shows one received sticker with its sender's display name. It keeps the sender's id and the
 * owning social screen so that ViewProfile can ask that screen to open the sender's profile.
 */
using UnityEngine.UI;
using UnityEngine;

public class UI_StickerEntry : MonoBehaviour
{
  [SerializeField] Image sticker = null;
  [SerializeField] UILocLabelBase sender = null;

  string senderId;
  UI_Social parentSocialScreen;

  public void Init(UI_Social _parentSocial, PlayerWallInfo _data)
  {
    sticker.sprite = DataLoader.GlobalResources.GetStickerSprite(_data.sticker);
    sender.SetTextDirectly(_data.displayName);
    senderId = _data.playerId;
    parentSocialScreen = _parentSocial;
  }

  public void ViewProfile()
  {
    parentSocialScreen.ViewProfile(senderId);
  }
}
