/*
 * A UI_ButtonBase subtype that adds no members or behaviour of its own.
 */
using UnityEngine;

public class UI_CharacterSelectButton : UI_ButtonBase
{
}
