/*
 * Holds the square object that CompleteSilabesGenericGame toggles on and off while a slot waits
 * for input.
 */
using UnityEngine;

public class BlinkingSquareController : MonoBehaviour
{
    public GameObject blinkingSquare;
}
