/*
 * Per item, wordOrdes[i] is the child index shown by word slot i.
 */
using UnityEngine;

public class WordsOrder : MonoBehaviour
{
    public int[] wordOrdes;
}
