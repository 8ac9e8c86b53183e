using UnityEngine;

/// <summary>
/// A list shown by UI_ScrollPages: it says how many items there are and fills in the button made
/// for each one.
/// </summary>
public interface IPageScroll
{
    void PopulatePagesItem(GameObject _instances, int _itemIndex);

    int GetPagesItemCount();
}
