/*
 * Declares an empty MonoBehaviour component with no fields or Unity messages.
 */
using UnityEngine;

public class ShareManager : MonoBehaviour
{
}
