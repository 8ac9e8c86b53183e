/*
 * A ceiling item whose position keeps the hit's X and Z but is always set to the room's ceiling
 * height.
 */
using UnityEngine;

public class PlacementItemIndoorCeiling : PlacementItemIndoor {
    protected override void SetPosition(RaycastHit _hitData)
    {
        Vector3 newPos = _hitData.point;        
        newPos.y = this.parentManager.ceilingHeight;       
        this.myTrans.position = newPos;
    }
}
