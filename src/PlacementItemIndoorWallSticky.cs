/*
 * An indoor item whose placement raycast targets only the wall layer.
 */
using UnityEngine;

public class PlacementItemIndoorWallSticky : PlacementItemIndoor
{
    protected override LayerMask TargetLayerMask { get { return 1 << (int)Layers.Interior_Location_Wall; } }
}       
