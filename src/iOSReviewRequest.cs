/*
 * Offers a static Request method that callers invoke without needing an instance.
 */
using UnityEngine;

public class iOSReviewRequest : MonoBehaviour
{
    public static void Request()
    {
    }
}
