using UnityEngine;

/// <summary>
/// The world's light: sets the global tint that the shaders multiply by (_GlobalTint_Mult) to the
/// current theme's colour. Indoors the lights can swap the tint for their own until the theme is
/// refreshed.
/// </summary>
public class ClimateManager : MonoBehaviour
{
    public static ClimateManager instance;

    [SerializeField] private Color themeTint = Color.white;

    void Awake()
    {
        instance = this;
    }

    public void Init()
    {
        RefreshCurrentTheme();
    }

    public void RefreshCurrentTheme()
    {
        Shader.SetGlobalColor("_GlobalTint_Mult", themeTint);
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
}
