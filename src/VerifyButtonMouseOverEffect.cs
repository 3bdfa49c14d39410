/*
 * Dims the sprite to alphaLevel while the pointer is over the object and restores full opacity on
 * exit, keeping its colour channels; Unity sends these mouse events only to objects with a
 * collider.
 */
using UnityEngine;
using UnityEngine.UI;

public class VerifyButtonMouseOverEffect : MonoBehaviour
{
    public float alphaLevel = 0.9f;
    private SpriteRenderer spriteRenderer;
    
    private void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    private void OnMouseEnter()
    {
        Color tempColor = spriteRenderer.color;
        tempColor.a = alphaLevel;
        spriteRenderer.color = tempColor;
    }

    private void OnMouseExit()
    {
        Color tempColor = spriteRenderer.color;
        tempColor.a = 1.0f;
        spriteRenderer.color = tempColor;        
    }
    
}
