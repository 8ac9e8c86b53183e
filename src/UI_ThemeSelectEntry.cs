/*
 * One choosable theme in a picker. Init shows the theme's wallpaper as its icon, a click reports
 * the theme to the social screen as the favourite, and SetSelected toggles its highlight.
 */
using UnityEngine.UI;
using UnityEngine;

public class UI_ThemeSelectEntry : MonoBehaviour
{
  private UI_Social socialScreen;

  public ThemeTypes Theme { get; private set; }

  [SerializeField] Image themeIcon = null;
  [SerializeField] GameObject selectedRoot = null;

  public void Init(UI_Social _socialScreen, ThemeTypes _theme)
  {
    Theme = _theme;
    socialScreen = _socialScreen;
    themeIcon.sprite = DataLoader.GlobalResources.GetThemeWallpaper(Theme);
  }

  public void SetSelected(bool _selected)
  {
    selectedRoot.SetActive(_selected);
  }

  public void Clicked()
  {
    socialScreen.SetFavoriteTheme(Theme);
  }
}
