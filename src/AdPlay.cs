/*
 * Declares a Unity component that has no fields or behaviour.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class AdPlay : MonoBehaviour
{
}
