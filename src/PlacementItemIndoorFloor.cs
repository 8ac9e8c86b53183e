/*
 * A floor item that falls and bounces after a drop instead of popping. It can carry stacked items
 * unless the serialized flag is off.
 */
using UnityEngine;

public class PlacementItemIndoorFloor : PlacementItemIndoor {

    protected override bool PlayPopAnimOnRelease { get { return false; } }
    public override bool CanStackOtherItems { get { return canStackOtherItems; } }

    [Header("Indoor-Floor Specific")]
    [SerializeField] private bool canStackOtherItems = true;
}
