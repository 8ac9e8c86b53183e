/*
 * An indoor item that targets the wall layer and falls and bounces after a drop instead of
 * popping.
 */
using UnityEngine;

public class PlacementItemIndoorWallFloor : PlacementItemIndoor {
    protected override LayerMask TargetLayerMask { get { return 1 << (int)Layers.Interior_Location_Wall; } }  
    protected override bool PlayPopAnimOnRelease { get { return false; } }
}
