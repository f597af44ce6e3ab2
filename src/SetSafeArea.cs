/*
 * Declares an empty MonoBehaviour with no fields or behaviour.
 */
using UniRx;
using UnityEngine;

public class SetSafeArea : MonoBehaviour
{
}
