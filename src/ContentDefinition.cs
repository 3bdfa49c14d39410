/*
 * Wires a list of buttons so each reports a page number offset from _pageStartFrom, with
 * consecutive buttons two pages apart.
 */
using UnityEngine;
using UnityEngine.UI;
using EduUtils.Events;
using EduUtils.Interface.VirtualRevista;
using UnityEngine.Events;

[System.Serializable]
public class ContentDefinition
{
    public string name;

    public int _pageStartFrom;

    public event UnityAction<int> OnItemClickDelegate;

    public Button[] _expandedListItems;
    public void Init()
    {
        int pageIndex = 0;
        for (int index = 0; index < _expandedListItems.Length; index++)
        {
            // pageIndex is declared outside the loop, so each lambda needs its own copy. With
            // _pageStartFrom 10 the buttons report 10, 12 and 14.
            int fakeIndex = pageIndex;
            _expandedListItems[index].onClick.AddListener(() => OnItemClick(fakeIndex));
            pageIndex += 2;
        }
    }

   private void OnItemClick(int index)
   {
        Debug.Log("Index: " + index.ToString());
        OnItemClickDelegate?.Invoke(_pageStartFrom + index);
   }
}
